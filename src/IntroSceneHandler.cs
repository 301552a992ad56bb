/*
 * Drives the title screen. Menu buttons change scene with a half-second transition, or open the
 * store search or the achievement UI. A wallet item-change callback removes the banner ad once the
 * player counts as rich. OnEnterScene adds that callback and OnLeaveScene removes it, so the two
 * must come in pairs. A date-window check can grant hints through a system alert.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Store;
using System;

public class IntroSceneHandler : MonoBehaviour , IHandlerBase , IGameScene {
	//Auto generated code section, all changes will be discarded!
	//Control definitions ===>
	[HideInInspector]
	[SerializeField]
	private  tk2dTextMesh Form_btn_TimeAttack; 
	[HideInInspector]
	[SerializeField]
	private  tk2dTextMesh Form_btn_Setting; 
	[SerializeField]
	[HideInInspector]
	private  tk2dTextMesh Form_btn_PlayGame; 
	[SerializeField]
	[HideInInspector]
	private  tk2dTextMesh Form_btn_MoreGames; 
	[SerializeField]
	[HideInInspector]
	private  tk2dTextMesh Form_btn_About; 
	[HideInInspector]
	[SerializeField]
	private  tk2dSprite Form_achievement_icon; 
	//<=== End of auto-generated code section.

#region Utility
	public void DoDataExchange() 
	{
		//Auto generated code section, all changes will be discarded!
		//DoDataExchange mappings ==>
		//<== End of DoDataExchange section
	}
#endregion

	/// <summary>
	/// On Enter Handler
	/// </summary>
	public void OnEnterScene(GameObject lastScene) 
	{
		PriveLio.Wallet.itemChangedCallback += OnMsgItemChange;
		Scene.ClearHistory();
	}
	
	public void OnLeaveScene()
	{
		// Removing the handler here keeps a scene that has been left from still reacting to wallet
		// changes; each enter adds it once more, so skipping this would stack duplicate calls.
		PriveLio.Wallet.itemChangedCallback -= OnMsgItemChange;
	}
	
    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
    }

	private void askEvent ()
	{
		DateTime today = System.DateTime.Today;

		DateTime start = new DateTime(2013, 5, 1);
		DateTime end = new DateTime(2013, 7, 1);
		bool isDayEvent = false;
		
		int startResult = DateTime.Compare(start, today);
		int endResult = DateTime.Compare(today, end);
		// Both comparisons are strict, so the window excludes its first and last day: on the start
		// day startResult is 0 and isDayEvent stays false.
		isDayEvent = ((startResult == -1) && (endResult == -1)) ? true : false ;
		
		Debug.Log("yy//mm//dd:" + string.Format("Today:{0} - Start:{1} - End:{2} - isDayEvent :{3}", today, start, end, isDayEvent) );
		
		//create alertview
		if(isDayEvent)
		{
			Platform.SystemAlert(
				Locale.GetString("IDM_EVENTTITLE"),Locale.GetString("IDM_EVENTMSG"),Locale.GetString("IDM_OK"),null,
				new Action<bool>(
					delegate(bool isOK) {
						// The bool passed to the callback is not checked, so the reward is granted
						// whatever value the alert reports.
						this.getEventReward();
					})
				);
		}
		
	}
	private void getEventReward ()
	{
		Wallet.Gain("Hint", 30);
		Wallet.Gain("askEventKT",1);
	}

	
	void OnClick_Form_btn_TimeAttack()
	{
		Scene.ChangeTo("TimeAttackScene" , 0.5f);
	}
	
	void OnClick_Form_btn_Setting()
	{
		Scene.ChangeTo("SettingScene" , 0.5f);
	}
	
	void OnClick_Form_btn_PlayGame()
	{
		Scene.ChangeTo("PackageScene" , 0.5f);
	}

	void OnClick_Form_btn_MoreGames()
	{
		// With no network the button does nothing, so the store search is never attempted offline.
		if ( Application.internetReachability == NetworkReachability.NotReachable ) {
			return;
		}
		PriveLio.Store.UncleBill.SearchStore("privelio");
	}
	
	void OnClick_Form_btn_About()
	{
		Scene.ChangeTo("AboutScene" , 0.5f);
	}

	void OnClick_Form_achievement()
	{
		if( Social.localUser.authenticated == true ) {
			// The banner is destroyed right after the achievement UI is requested; the callback
			// handed to ShowAchievementUI recreates it unless the player counts as rich.
			Platform.ShowAchievementUI(()=>{
				Debug.Log("createBanner");
				if( UncleBill.IsRich == false )
					AdlibHelper.createBanner();
			});
			Debug.Log("destroyBanner");
			AdlibHelper.destroyBanner();
		}
	}

	void OnMsgItemChange(InventoryItem item , int count)
	{
		// Hint changes are ignored, which also covers the hints granted by getEventReward; any
		// other item change removes the banner once IsRich is true.
		if( item.name.ToString().Contains("Hint") == true )
			return;

		if( PriveLio.Store.UncleBill.IsRich == true )
		{
			AdlibHelper.destroyBanner();
		}
	}
}
