// Stand-in for Unity's immediate-mode GUI used from OnGUI (the engine is not available here; nothing is drawn, the host presses buttons by label).
namespace UnityEngine
{
	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void Label(Rect position, Texture image, GUIStyle style) { }
	}

	public static class GUILayout
	{
		internal static string pending, pressed;

		// true once, for the first button with the label the host pressed for this frame
		public static bool Button(string text) {
			if (pressed == null || pressed != text) return false;
			pressed = null;
			return true;
		}
	}
}
