/*
 * Runs the about screen. OnEnterScene subscribes to wallet item changes, shows the TopMenu overlay
 * and writes the English app name and bundle version into the title. OnLeaveScene undoes both, so
 * the two calls must stay paired or the callback is added twice. The click handlers go back to
 * IntroScene, ask for a review, open the tutorial popup, show achievements or open a support mail
 * link.
 */
using UnityEngine;
using System;
using System.Text;
using PriveLio;
using PriveLio.Store;

public class AboutSceneHandler : MonoBehaviour, IHandlerBase, IGameScene {
    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_text_gameTitle;
    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_btn_MailToUs;
    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_btn_Achievement;
    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_btn_ReviewApp;
    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_btn_HowToPlay;

	public void DoDataExchange(){
	}
	public void OnEnterScene( GameObject lastScene ){
		
		Wallet.itemChangedCallback += this.OnMsgItemChange;
		Scene.ShowOverlay("TopMenu", true);

		Form_text_gameTitle.text = string.Format("{0} v{1}", PlatformInfo.Instance.appName.EN, NativeInterface.GetBundleVersion());
        // Commit makes the tk2d mesh rebuild with the new text; the title reads like "AppName
        // v1.2".
        Form_text_gameTitle.Commit();
    }
	public void OnLeaveScene(){
		Wallet.itemChangedCallback -= this.OnMsgItemChange;
		Scene.ShowOverlay("TopMenu", false);
	}
	
	private void OnClick_Form_btn_back() {
        Scene.ChangeTo("IntroScene");
    }
    
    
    private void OnClick_Form_btn_ReviewApp() {
        // The helper is initialised with this object on every click, before the review prompt.
        EtceteraHelper.Instance.InitAskForReview(this.gameObject);
        EtceteraHelper.Instance.AskForReview( Locale.GetString("IDM_USER"), Locale.GetString("IDM_USER_DEAR"));

        
    }

    private void OnClick_Form_btn_HowToPlay() {
        Scene.ShowPopup("TutorialPopup");
    }

    private void OnClick_Form_btn_Achievement() {
        if (Social.localUser.authenticated) {
            // The banner is destroyed right after the achievement UI is requested and is only
            // recreated in this callback.
            PriveLio.Platform.ShowAchievementUI(()=>{
                Debug.Log("createBanner");
                AdlibHelper.createBanner();
            });
            Debug.Log("destroyBanner");
            AdlibHelper.destroyBanner();
        }
    }

    private void OnClick_Form_btn_MailToUs() {
        string openUrl = string.Empty;

        string osName = string.Empty;

        // The OS label is fixed to "Android" whatever the device.
        osName = "Android";

        string appNameParam = PlatformInfo.Instance.appName.EN.Replace(" ", string.Empty);
        openUrl = string.Format("mailto:support@puzzlegame.example?subject={0} v{1} {2} Support", appNameParam, NativeInterface.GetBundleVersion(), osName);
        // Spaces are removed from the app name first, and any left in the formatted link become
        // underscores. For example, "My Game" 1.0 gives the subject "MyGame_v1.0_Android_Support".
        openUrl = openUrl.Replace(" ", "_");
        Application.OpenURL(openUrl);

        Debug.Log(openUrl);
    }

	private void OnMsgItemChange( InventoryItem item, int count ){
		// The banner goes away when the changed item is named "AdFree" or when IsRich is true;
		// count is ignored.
		if( "AdFree" == item.name || UncleBill.IsRich ){
			AdlibHelper.destroyBanner();
		}
	}


}
