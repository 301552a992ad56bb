/*
 * Draws a full-screen tinted overlay whose colour is tweened by the static FadeIn and FadeOut
 * calls, which create the singleton first if none exists. OnGUI draws only while the alpha is
 * above zero, at GUI depth -1000.
 */
using UnityEngine;
using PriveLio;
using Holoville.HOTween;

/// <summary>
/// GuiSceneFader.
/// '씬에 독립적인 Fade' 개체를 제공합니다.
/// Auto Load 되기 때문에 별도로 설정 할 필요는 없습니다.
/// </summary>
public class GUISceneFader : SingletonMonoBehaviour<GUISceneFader>
{
    private GUIStyle backgroundStyle;

    public Color fadeColor = new Color(0, 0, 0, 0.3f);

	private void Start()
	{
		backgroundStyle = new GUIStyle();
        backgroundStyle.normal.background = BMTool.CreateDummyTexture(32, 32, Color.black);
	}

    private static void ValidateInstance()
    {
        if (SingletonMonoBehaviour<GUISceneFader>.Instance == null)
        {
            GameObjectExt.CreateTemporaryGameObjectWithComponent<GUISceneFader>();
        }
    }

    public static void FadeIn(float sec)
    {
        ValidateInstance();
        // HOTween finds fadeColor by its field name, so renaming the field breaks the tween.
        // FadeIn ends at alpha 0, which stops the drawing.
        HOTween.To(SingletonMonoBehaviour<GUISceneFader>.Instance, sec, "fadeColor", new Color(0, 0, 0, 0));
    }

    public static void FadeOut(float sec, float alpha)
    {
        ValidateInstance();
        HOTween.To(SingletonMonoBehaviour<GUISceneFader>.Instance, sec, "fadeColor", new Color(0, 0, 0, alpha));
    }

	private void OnGUI()
	{
		if (fadeColor.a > 0)
		{
			GUI.color = fadeColor;
			GUI.depth = -1000;
			GUI.Label(new Rect(-10,-10,Screen.width+10, Screen.height+10), null as Texture, backgroundStyle);
		}
	}
}
