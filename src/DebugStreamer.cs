/// <summary>
/// The latest log line, kept for an on-device view without a console.
/// </summary>
public static class DebugStreamer {
	public static string message;
}
