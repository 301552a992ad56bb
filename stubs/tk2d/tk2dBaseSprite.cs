// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite): they keep a sprite name, colour and scale; nothing is drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour {
	public Color color = Color.white;
	public string spriteName;
	public Vector3 scale = Vector3.one;
}

public class tk2dSprite : tk2dBaseSprite {
}
