/*
 * Debug panel that initialises the social platform in Awake and passes every log message on to
 * DebugStreamer. It draws a column of buttons in the rightmost 150 pixels of the screen. Most
 * buttons call a single platform feature: leaderboards, achievements, store, wallet changes,
 * offers, banner and interstitial ads, link sharing, analytics events and a status flag. The
 * remaining buttons raise specific exceptions and a failed assertion, either directly or inside
 * coroutines.
 */
using UnityEngine;
using System;
using PriveLio;
using System.Collections;
using System.Collections.Generic;
using PriveLio.SocialAPI;
using PriveLio.Store;

public class PlatformTest : MonoBehaviour {

	void Awake(){ Debug.Log ("PlatformTest.Awake");
		Platform.InitSocialPlatform( false, success => {
			Debug.Log("Authentication Success:" + success);
		});
		// Each message is assigned to DebugStreamer.message as time:type] text, for example
		// 12.5:Log] hello.
		Application.RegisterLogCallback(logHandler);
	}

	void Start(){
	}

	void Update(){
	}

	void logHandler( string logString, string stackTrace, LogType type )
	{	
		DebugStreamer.message = Time.time+":"+type.ToString()+"] " + logString + "\n";
	}

	void OnGUI(){
		// The group starts 800 pixels above the bottom edge, so on screens shorter than 800 pixels
		// its top lies off screen.
		GUI.BeginGroup( new Rect(Screen.width-150,Screen.height-800,150,800));
		if (GUILayout.Button ("Leaderboard")) {
			Platform.ShowLeaderboardUI(null);
		}
		if (GUILayout.Button ("PopupLeaderboard")) {
			Platform.ShowPopupLeaderboardUI(true);
            // This button also updates the battery display to 4.
            PlatformUI.Instance.UpdateBattery(4);
		}
		if (GUILayout.Button ("Close PopupLeaderboard")) {
			Platform.ShowPopupLeaderboardUI(false);
		}
		if (GUILayout.Button ("Achievement")) {
			Platform.ShowAchievementUI(null);
		}

		if (GUILayout.Button ("Store")) {
			Platform.ShowStoreUI(null, ShopItem.Category.Item);
		}

		if (GUILayout.Button ("Get GameMoney 1000")) {
			// Adds 1000 game money; the next button uses one life item.
			Wallet.GainGameMoney( 1000 );
		}

		if (GUILayout.Button ("Use Life Item")) {
			Wallet.Use( "life", 1 );
		}

		if (GUILayout.Button ("Show Offers")) {
			TapjoyPlugin.ShowOffers();
		}

		if (GUILayout.Button ("Create Banner")) {
			AdlibHelper.createBanner();
		}

		if (GUILayout.Button ("Destroy Banner")) {
			AdlibHelper.destroyBanner();
		}

		if (GUILayout.Button ("Interstitial Banner")) {
			// The interstitial is shown only when loading reports success, and its close callback
			// only logs.
			AdlibHelper.LoadAdMobInterstitial(success => {
				if( success ){
					AdlibHelper.ShowAdMobInterstitial(() => { Debug.Log("interstital ad closed"); });
				}
			});
		}

		if( GUILayout.Button ("KakaoAvail?")) {
			Debug.Log("KakaoAvail:" + Kakao.IsAvailable() );
		}

		if( GUILayout.Button ("KakaoLink")) {
			Kakao.SendURL("http://www.studio.example", "Try This");

		}

		if( GUILayout.Button ("KakaoApp")) {
			Kakao.SendAppLink("http://www.studio.example", "Try This");
		}

		if(GUILayout.Button ("Flurry LogEvent")) {
			string eventName ="Test_Event" ;
			Dictionary<string, string> logParamMap = new Dictionary<string, string>() ;
			logParamMap.Add("param1","value1") ;
			logParamMap.Add("param2","value2") ;

			// The third argument is false for this plain event; the second call passes true for
			// the event named as timed.
			FlurryHelper.logEvent(eventName, logParamMap, false);

			string timedEventName ="Test_Event_Timed" ;
			logParamMap = new Dictionary<string, string>() ;
			logParamMap.Add("param3","value3") ;
			logParamMap.Add("param4","value4") ;
			FlurryHelper.logEvent(timedEventName, logParamMap, true);
		}

		if (GUILayout.Button ("JavaClass Not Found Exception")) {
			// Calls a static method on a Java class name that does not exist, so an exception is
			// raised when this runs on Android.
			var pluginClass1 = new AndroidJavaClass("com.dddd.player.udi");
			pluginClass1.CallStatic("dfasd", true);
		}

		if (GUILayout.Button ("Null Reference")) {
			NullRef();
		}

		if (GUILayout.Button ("Divide By Zero")) {
			DivByZero();
		}

		if (GUILayout.Button ("Index Out Of Range")) {
			IndexOutOfRange();
		}

		if (GUILayout.Button ("Custom Exception")) {
			CustomException();
		}

		if (GUILayout.Button ("Coroutine Custom Exception")) {
			StartCoroutine(MonoCoroutineCrash());
		}

		if (GUILayout.Button ("Coroutine Null Exception")) {
			StartCoroutine(MonoCoroutineNullCrash());
		}

		if (GUILayout.Button ("Assert Fail")) {
			AssertFail();
		}

		if (GUILayout.Button ("IsRich?")) {
			Debug.Log("UncleBill.IsRich? " + UncleBill.IsRich);
		}
		
		if (GUILayout.Button ("Facebook PublishInstall?")) {
			Debug.Log("FacebookAccess.init");
			FacebookAndroid.init(true);
		}
		GUI.EndGroup();
	}

	void NullRef(){
		string test = null;
		// Calling ToLower on a null string throws NullReferenceException.
		test = test.ToLower();
	}

	void DivByZero(){
		int test = 0;
		// Integer division by zero throws DivideByZeroException.
		test = 2 / test;
	}

	void IndexOutOfRange(){
		string [] test = new string [1];
		// Index 2 on a one-element array throws IndexOutOfRangeException.
		test[2] = "Crash";
	}

	void CustomException(){
		throw new Exception("Custom Exception");
	}

	void AssertFail(){
		Dbg.Assert( false, "Assertion Test" );
	}

	/// <summary>
	/// Reports true to the callback straight after requesting the offers, without waiting for them
	/// to close.
	/// </summary>
	void OnShowOffers(Action<bool> callback)
	{
		TapjoyPlugin.ShowOffers();
		callback(true);
	}

	IEnumerator MonoCoroutineNullCrash ()
	{
		string crash = null;
		crash = crash.ToLower();
		yield break;
	}

	/// <summary>
	/// The yield break makes this an iterator, so the exception is thrown when the coroutine first
	/// steps inside StartCoroutine, not when the method is called.
	/// </summary>
	IEnumerator MonoCoroutineCrash ()
	{
		throw new Exception("Custom Coroutine Exception");
		yield break;
	}
}
