// Stand-in for the ad-mediation Android plugin com.privelio.AdlibBind (no ad network here): it keeps the keys, logs the banner it would show, and answers interstitial loads and closes.
using UnityEngine;
using com.unity3d.player;

namespace com.privelio
{
	public class AdlibBind
	{
		// the object that holds AdlibHelper, which takes the answers
		const string Receiver = "AdlibHelper";
		static AdlibBind bind;
		string key;
		bool interstitial;

		public static AdlibBind instance() {
			return bind ?? (bind = new AdlibBind());
		}

		public void Init(string adlibKey, string appIds, bool logging) {
			key = adlibKey;
			Debug.Log("[AdlibBind] Init key " + key + " app ids " + appIds + (logging ? " (test agency)" : ""));
		}

		bool Ready(string call) {
			if (key == null) Debug.LogWarning("[AdlibBind] " + call + " refused: not initialised");
			return key != null;
		}

		public void CreateBanner(bool bottom) {
			if (Ready("CreateBanner")) Debug.Log("[AdlibBind] banner shown at the " + (bottom ? "bottom" : "top"));
		}

		public void DestroyBanner() {
			if (Ready("DestroyBanner")) Debug.Log("[AdlibBind] banner removed");
		}

		public void LoadAdMobInterstitial(string unitId) {
			interstitial = key != null && !string.IsNullOrEmpty(unitId);
			Debug.Log("[AdlibBind] interstitial " + unitId + (interstitial ? " loaded" : " not loaded"));
			UnityPlayer.UnitySendMessage(Receiver, "adlibInterstitialLoaded", interstitial ? "true" : "false");
		}

		public void ShowAdMobInterstitial() {
			if (!interstitial) { Debug.LogWarning("[AdlibBind] no interstitial loaded"); return; }
			interstitial = false;
			Debug.Log("[AdlibBind] interstitial shown");
			UnityPlayer.UnitySendMessage(Receiver, "adlibInterstitialClosed", "");
		}
	}
}
