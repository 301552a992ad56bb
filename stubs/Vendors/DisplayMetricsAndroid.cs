// Stand-in for the Android DisplayMetrics plugin: density from the stand-in screen's dpi (160 dpi = 1).
public static class DisplayMetricsAndroid {
	public static float Density { get { return UnityEngine.Screen.dpi / 160f; } }
}
