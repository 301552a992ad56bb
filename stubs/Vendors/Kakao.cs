// Stand-in for the KakaoTalk link plugin; the Kakao app is never installed here, links are only logged.
public static class Kakao {
	public static bool IsAvailable(){ return false; }
	public static void SendURL(string url, string message){ UnityEngine.Debug.Log("[Kakao] SendURL " + url + " | " + message); }
	public static void SendAppLink(string url, string message){ UnityEngine.Debug.Log("[Kakao] SendAppLink " + url + " | " + message); }
}
