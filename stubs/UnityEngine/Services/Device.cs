// Stand-in for Unity's Screen, ScreenOrientation and SystemInfo (the engine is not available here).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		// the host may set the size; a 480x800 portrait phone by default
		public static int width { get; set; } = 480;
		public static int height { get; set; } = 800;
		public static float dpi { get; set; } = 240;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public static class SystemInfo
	{
		static string id, idPath;

		// made once and kept in the data folder, so it stays the same across runs
		public static string deviceUniqueIdentifier {
			get {
				string path = Path.Combine(Application.persistentDataPath, "device_id");
				if (id == null || path != idPath) {
					idPath = path;
					id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
					if (id.Length == 0) File.WriteAllText(path, id = Guid.NewGuid().ToString("N"));
				}
				return id;
			}
		}

		public static string operatingSystem => RuntimeInformation.OSDescription.Trim();
		public static string deviceName => Environment.MachineName;
	}
}
