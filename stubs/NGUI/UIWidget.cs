// Stand-in for NGUI 2.x widgets (UIWidget, sprites, UITexture, UILabel) and the UIAtlas/UIFont assets: they keep their settings; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public enum Pivot { Left, Center, Right }

	public Color color = Color.white;
	public int depth;
	public Pivot pivot = Pivot.Center;

	/// <summary>
	/// Does nothing in this stub; NGUI's version rescales the widget to its pixel size.
	/// </summary>
	public virtual void MakePixelPerfect(){
	}
}

public class UISprite : UIWidget {
	public UIAtlas atlas;
	public string spriteName;
}

public class UISlicedSprite : UISprite {
	public bool fillCenter = true;
}

public class UITiledSprite : UISlicedSprite {
}

public class UIFilledSprite : UISprite {
	public enum FillDirection { Vertical = 1 }

	public FillDirection fillDirection;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget {
	public Shader shader;
	public Texture mainTexture;
}

public class UILabel : UIWidget {
	public enum Effect { Shadow = 1, Outline }

	public UIFont font;
	public string text = "";
	public Effect effectStyle;
	public Color effectColor = Color.black;
}

public class UIAtlas : MonoBehaviour {
}

public class UIFont : MonoBehaviour {
}
