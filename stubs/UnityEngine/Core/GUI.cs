// Stand-in for Unity's immediate-mode GUI used from OnGUI (the engine is not available here; nothing is drawn, the host presses buttons by label).
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public GUIStyle() { }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) => GUILayout.Button(text);
	}

	public static class GUILayout
	{
		internal static string pending, pressed;

		// true once, for the first button with the label the host pressed for this frame
		public static bool Button(string text, params GUILayoutOption[] options) {
			if (pressed == null || pressed != text) return false;
			pressed = null;
			return true;
		}
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption Height(float height) => new GUILayoutOption();
	}
}
