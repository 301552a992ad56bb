// Stand-in for the Facebook Android plugin; init (with install publishing) is only logged.
public static class FacebookAndroid {
	public static void init(bool publishInstall){ UnityEngine.Debug.Log("[Facebook] init publishInstall=" + publishInstall); }
}
