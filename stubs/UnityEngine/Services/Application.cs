// Stand-in for Unity's Application, RuntimePlatform and NetworkReachability (the engine is not available here).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		// Unity keeps one log callback at a time
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		// the scripts are the game's Android build
		public static RuntimePlatform platform => RuntimePlatform.Android;

		public static bool isEditor => false;

		// PRIVELIO_DATA, else a folder under the user's local application data; created on use
		public static string persistentDataPath {
			get {
				string p = Environment.GetEnvironmentVariable("PRIVELIO_DATA");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PriveLio");
				p = Path.GetFullPath(p);
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static NetworkReachability internetReachability =>
			Environment.GetEnvironmentVariable("PRIVELIO_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

		// the device would open the browser; here the URL is logged
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit() { EngineHost.QuitRequested = true; }
	}
}
