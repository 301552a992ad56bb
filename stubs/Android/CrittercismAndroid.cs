// Stand-in for the crash-report service's Android plugin com.crittercism.unity.CrittercismAndroid (the service is not reachable here): each report is printed as the service receives it.
using System;
using UnityEngine;
using com.unity3d.player;

namespace com.crittercism.unity
{
	public class CrittercismAndroid
	{
		public static void SetConfig(bool optOut, bool collectLogcat, string versionName) { }

		public static void Init(object activity, string appID, string objectName, string methodName) {
			Debug.Log("[Crittercism] Init app " + appID);
			UnityPlayer.UnitySendMessage(objectName, methodName, Guid.NewGuid().ToString("N"));
		}

		public static void EnableDebugLog(bool enable) { }

		public static void LogHandledException(string source, string message, string stack) { Report("handled exception", source, message, stack); }

		public static void LogUnhandledException(string source, string message, string stack) { Report("unhandled exception", source, message, stack); }

		// the stack's first line ends at a line break, sent plain or escaped
		static void Report(string kind, string source, string message, string stack) {
			string first = (stack ?? "").Split(new[] { "\n", "%0A", "%0a" }, 2, StringSplitOptions.None)[0];
			Debug.Log("[Crittercism] " + kind + " | " + source + " | " + message + " | " + first.Trim());
		}
	}
}
