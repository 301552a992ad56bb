// Stand-in for Unity's Debug and LogType (the engine is not available here).
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static readonly object sync = new object();
		[ThreadStatic] static bool inCallback;
		/// <summary>
		/// Always true here; Unity gives true only in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => true;

		public static void Log(object message) => Write(LogType.Log, Text(message), null);
		/// <summary>
		/// Context is ignored; Unity uses it to highlight that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write(LogType.Warning, Text(message), null);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write(LogType.Error, Text(message), null);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "");

		static string Text(object m) => m == null ? "Null" : m.ToString();

		static void Write(LogType type, string msg, string stack) {
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
			lock (sync) Console.WriteLine(prefix + msg);
			var cb = Application.logCallback;
			// as in Unity, a log made inside the callback does not reach the callback again
			if (cb == null || inCallback) return;
			inCallback = true;
			try { cb(msg, stack ?? new System.Diagnostics.StackTrace(2, false).ToString(), type); }
			catch (Exception e) { lock (sync) Console.WriteLine("Exception: " + e.GetType().FullName + ": " + e.Message); }
			finally { inCallback = false; }
		}
	}
}
