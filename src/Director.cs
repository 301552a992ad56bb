/*
 * Bootstraps the game. Awake picks the social platform from the store type: Game Center for Apple,
 * GameCircle for Amazon, otherwise PlayerPrefs. It then initialises that platform and logs the
 * login result. Start hooks the escape key, loads LoadingScene, gives every tk2dButton a press
 * sound, sets the effects volume from saved options and schedules the ad banner.
 */
using Holoville.HOTween;
using System;
using UnityEngine;

public class Director : MonoBehaviour {
	public AudioClip buttonPressSound;

	void Awake(){
		// init social platform.
		if( PlatformInfo.StoreType.AppleStore == PriveLio.Platform.Info.storeType ){
			PriveLio.Platform.Info.socialPlatform = PriveLio.SocialPlatforms.PlatformID.AppleGameCenter;
		}else if( PriveLio.Platform.Info.storeType == PlatformInfo.StoreType.AmazonStore ){
			PriveLio.Platform.Info.socialPlatform = PriveLio.SocialPlatforms.PlatformID.AmazonGameCircle;
		} else {
			// default - tstore, olleh, google.
			PriveLio.Platform.Info.socialPlatform = PriveLio.SocialPlatforms.PlatformID.PlayerPrefs;
		}
		PriveLio.Platform.InitSocialPlatform(true, delegate(bool loginSuccess) {
			Debug.Log("!!!!!!!!!!!!!!!!!   SocialPlatform authenticated : " + loginSuccess);
		});
	}

	// Use this for initialization
	void Start () {
		InputManager.onEscape += OnMsgEscape;
		Scene.ChangeTo("LoadingScene");
		// FindObjectsOfTypeAll also returns inactive objects, but only buttons existing at this
		// moment get the sound.
		UnityEngine.Object[] allButtons = Resources.FindObjectsOfTypeAll(typeof(tk2dButton));
		foreach (tk2dButton btn in allButtons) {
			tk2dButtonExtensionsForAudioObserver.RegisterAudioObserver(btn, buttonPressSound);
		}

		// The sfx option is on/off, so the volume is either full or muted.
		float volume = DataContainer<Data.Root>.Data.options.record.sfx ? 1.0f : 0.0f;
		AudioObserver.SetVolume(volume);

		Debug.Log("createBanner");
		float showTimeGap = 0.1f;
		
		// Tstore and Olleh builds wait 5 seconds before the banner; others wait 0.1 seconds.
		if( PriveLio.Platform.Info.storeType == PlatformInfo.StoreType.Tstore || PriveLio.Platform.Info.storeType == PlatformInfo.StoreType.OllehStore){
			showTimeGap = 5.0f;
		}
		
		Invoke("ShowBanner", showTimeGap);
	}

	void ShowBanner(){
		if (!PriveLio.Store.UncleBill.IsRich) {
			// Any existing banner is destroyed before a new one is created.
			AdlibHelper.destroyBanner();
			AdlibHelper.createBanner();
		}
	}

	void OnMsgEscape(){
		// Escape is ignored while the store's message block is active.
		if(StoreProcessHandler.Instance.MessageBlock.active)
			return;

		// Escape handling goes in priority order: close the platform UI (except on IntroScene),
		// then a popup, then step back a scene.
		if(null != PlatformUI.Instance && PlatformUI.Instance.IsActive() && "IntroScene" != Scene.CurrentSceneName()){
			PlatformUI.Instance.gameObject.SendMessage("OnClose", this.gameObject);
			return;
		}else if(Scene.IsPopupOpen()){
			Scene.ClosePopup();
			return;
		}

		// Only back scene.
		if(Scene.Back()){
			return;
		}

		// Only when nothing else used the key is the quit confirmation shown; the app quits only
		// on yes.
		PriveLio.Platform.SystemAlert("IDM_QUIT", "IDM_QUIT_CONFIRM", "IDM_YES", "IDM_NO", delegate(bool isOK) {
			if (!isOK)
				return;

			Application.Quit();
		});
	}
}
