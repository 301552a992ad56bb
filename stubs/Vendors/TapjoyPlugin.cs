// Stand-in for the Tapjoy plugin (offer wall); no offer service here, the call is only logged.
public static class TapjoyPlugin {
	public static void ShowOffers(){ UnityEngine.Debug.Log("[Tapjoy] ShowOffers"); }
}
