// Stand-in for the Flurry analytics SDK that the game's FlurryHelper hands events to; events are only logged.
using System.Collections.Generic;
using System.Linq;

public static class FlurryAgent {
	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool timed){
		UnityEngine.Debug.Log("[Flurry] " + eventName + (timed ? " (timed)" : "") + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray())));
	}
}
