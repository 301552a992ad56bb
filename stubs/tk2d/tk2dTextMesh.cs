// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text, colour, scale and line spacing; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public float LineSpacing;

	public void Commit(){
	}
}
