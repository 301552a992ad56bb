// Stand-in for the phone's native alert/prompt dialog (answered by the host's `answer` command).
using System;
using System.Collections.Generic;

public static class DeviceDialog {
	class Box { public string text; public Action<string> answer; }
	static readonly Queue<Box> queue = new Queue<Box>();

	public static bool IsOpen { get { return queue.Count > 0; } }
	public static string Current { get { return queue.Count > 0 ? queue.Peek().text : null; } }

	public static void Alert(string title, string message, string okLabel, string cancelLabel, Action<bool> onClose){
		Open("[Alert] " + title + " | " + message + " | " + okLabel + (cancelLabel != null ? "/" + cancelLabel : ""),
			a => { if (onClose != null) onClose(a == "yes"); });
	}

	public static void Prompt(string title, string message, string defaultText, Action<string> onClose){
		Open("[Prompt] " + title + " | " + message + " | " + defaultText,
			a => { if (onClose != null) onClose(a == "yes" ? defaultText : a == "no" ? null : a); });
	}

	static void Open(string text, Action<string> answer){
		queue.Enqueue(new Box { text = text, answer = answer });
		UnityEngine.Debug.Log(queue.Count == 1 ? text : text + " (queued)");
	}

	public static bool Answer(string text){
		if (queue.Count == 0) return false;
		var box = queue.Dequeue();
		// the answer reaches the game as a message: an exception in it is logged, as Unity does
		try { box.answer(text); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
		if (queue.Count > 0) UnityEngine.Debug.Log(queue.Peek().text);
		return true;
	}
}
