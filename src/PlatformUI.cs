/**
 * @file
 * 
 * @brief 플랫폼UI 구현.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Store;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Scoreoid;

/// <summary>
/// Singleton panel that hosts the leaderboard list, score list, achievement list and store views,
/// plus a separate popup leaderboard held in popupLBcntx. NGUI buttons reach its private handlers
/// by SendMessage on their method names, so renaming a handler breaks the button wired to it.
/// </summary>
public class PlatformUI : SingletonMonoBehaviour<PlatformUI> {
	[System.Serializable]
	public class LeaderboardCntx {
	}

	/// <summary>
	/// Inspector-wired group for the popup leaderboard. Its two ScoreLists are built lazily on the
	/// first Show(true): SCgrid holds the board rows and MySCgrid holds the local user's own row,
	/// which is rebuilt after every SCgrid load.
	/// </summary>
	[System.Serializable]
	public class PopupLBContext {
		//For popup view
		public GameObject popupLBroot;
		public GameObject scrollRoot;
		public GameObject myScoreRoot;
		
		public GameObject batteryRoot;
		public UILabel batteryTime;
		public UILabel batteryExtCount;
		
		public UIFont digitFont;
		
		public UISysFontLabel lb_today;
		public UISysFontLabel lb_thisWeek;
		public UISysFontLabel lb_allTime;
		
		public UISysFontLabel localUserName;
		public Texture2D profilePlaceholder;
		
		/// <summary>
		/// Null until Initialize runs, so UpdateTimeScope and LoadNextPage may only be called after
		/// Show(true) has run at least once.
		/// </summary>
		private ScoreList SCgrid;
		private ScoreList MySCgrid;
		
		/**
		 * 
		 * @param bShow 보여줄지여부
		 */
		public void Show(bool bShow) {			
			// The hierarchy is activated before the grids are built. Every show then calls
			// Refresh, so reopening the popup always goes back to the first leaderboard and the
			// Today scope.
			popupLBroot.SetActiveRecursively(bShow);
			if (bShow) {
				if (SCgrid == null) Initialize();
				
				Refresh();
			}
		}
		
		/// <summary>
		/// The popup pages 10 rows at a time, while the main panel pages 25.
		/// </summary>
		public void UpdateTimeScope(TimeScope newScope) {
			SCgrid.SetTimeScope(newScope, 10);
			updateTimeScope();					
		}
		
		public void LoadNextPage() {
			SCgrid.LoadNextPage(10);
		}
		
		/// <summary>
		/// Children named "1" to "5" under batteryRoot each light up when bat reaches their index.
		/// For example, bat=3 lights 1–3 and turns 4–5 off; bat=7 lights all five and shows "+2";
		/// bat of 0 or less turns all off and hides the extra count.
		/// </summary>
		public void updateBattery(int bat) {
			//1
			batteryRoot.transform.Find( "1" ).GetComponent<UISprite>().spriteName = (bat>=1)? "rank_battery_on": "rank_battery_off";
			//2
			batteryRoot.transform.Find( "2" ).GetComponent<UISprite>().spriteName = (bat>=2)? "rank_battery_on": "rank_battery_off";
			//3
			batteryRoot.transform.Find( "3" ).GetComponent<UISprite>().spriteName = (bat>=3)? "rank_battery_on": "rank_battery_off";
			//4
			batteryRoot.transform.Find( "4" ).GetComponent<UISprite>().spriteName = (bat>=4)? "rank_battery_on": "rank_battery_off";
			//5
			batteryRoot.transform.Find( "5" ).GetComponent<UISprite>().spriteName = (bat>=5)? "rank_battery_on": "rank_battery_off";
			
			if( bat>5 ){
				batteryExtCount.gameObject.SetActiveRecursively(true);
				batteryExtCount.text = "+"+(bat-5);
			} else {
				batteryExtCount.gameObject.SetActiveRecursively(false);
			}
		}
		
		public void updateBatteryTime(string timeStr) {
			batteryTime.text = timeStr;
		}
		

		/**
		 * for scorelist Grid 
		 */
		private void Layout(IScore   score, GameObject item, out bool clickable) {
			// The object name is the rank padded to five digits, so rank 42 becomes "00042".
			item.name = string.Format("{0:00000}", score.rank);
			
			// "__stringEntry__"는 리더보드가 없을때의 처리입니다.
			if( score.leaderboardID == "__stringEntry__") {
				UISysFontLabel lblMessage = AddSysLabel(item, score.userID, 25, UIWidget.Pivot.Center);	//userID에 메세지가 들어가있슴
				lblMessage.color = Color.black;
				lblMessage.gameObject.name = "__stringEntry__";
				
				//클릭시 처리할 부분
				if( score.formattedValue != null ){
					UIButtonMessage btnm = item.AddComponent<UIButtonMessage>();
						btnm.target = PlatformUI.Instance.gameObject;
						btnm.functionName = score.formattedValue;//formattValue에 처리함수를 넣는다.
				}
				
				clickable = false;
				return;
			}
			
			// The row background is two sliced sprites: a left piece at x=-240, 88 by 88, and a
			// right piece at x=30, 455 (537-82) wide by 88 high.
			UISlicedSprite imb_bg = NGUITools.AddWidget<UISlicedSprite>(item);
				imb_bg.atlas = PlatformUI.Instance.platformAtlas;	
				imb_bg.spriteName = "round_left";
				imb_bg.gameObject.name = "bg_l";
				imb_bg.transform.SetLocalPositionXY( -240, 0 );	//임의
				imb_bg.transform.SetLocalScaleXY(88, 88);
				imb_bg.MakePixelPerfect();

			UISlicedSprite imb_bg2 = NGUITools.AddWidget<UISlicedSprite>(item);
				imb_bg2.atlas = PlatformUI.Instance.platformAtlas;	
				imb_bg2.spriteName = "round_right";
				imb_bg2.gameObject.name = "bg_r";
				imb_bg2.transform.SetLocalPositionXY(30, 0);	//임의

				imb_bg2.transform.SetLocalScaleXY(537-82, 88);
				imb_bg2.MakePixelPerfect();
				clickable = false;

			// An unranked score (rank 0 or below) shows an empty rank label.
			UILabel labelRank = AddLabel(item, score.rank>0?score.rank.ToString() : string.Empty, 0.7f, UIWidget.Pivot.Center);
				labelRank.font = digitFont;
				labelRank.effectStyle = UILabel.Effect.Shadow;
				labelRank.MakePixelPerfect();
			 
			// The value is formatted with group separators and a trailing space, so 1234567
			// becomes "1,234,567 " under an English culture. With a right pivot at x=241 the text
			// grows leftward.
			UILabel	labelRow = AddLabel(item, string.Format("{0:N0} ", score.value), 0.5f, UIWidget.Pivot.Right);
				labelRow.font = digitFont;
				labelRow.effectStyle = UILabel.Effect.Outline;	
				labelRow.transform.SetLocalPositionXY(241, -1.5f );
				labelRow.MakePixelPerfect();
				
			// This badge behind the rank number is kept only for ranks 1–3; the default branch
			// below hides it.
			UISprite	ibm_rankbg = NGUITools.AddWidget<UISprite>(item);
				ibm_rankbg.atlas = PlatformUI.Instance.platformAtlas;	
				ibm_rankbg.spriteName = "rank_grade_2";
				ibm_rankbg.gameObject.name = "rank_bg";
				ibm_rankbg.transform.SetLocalPositionXY( -239.5f , 0 );	
				ibm_rankbg.MakePixelPerfect();

			//========================================
			//rank별 설정(bg색, rank색, )
			switch (score.rank) 
			{
				case 1 :
					imb_bg.color = new Color32(0x65, 0x50, 0x00, 0xff);
					imb_bg2.color = new Color32(0xB2, 0x8C, 0x07, 0xff);
					
					labelRank.color = new Color32(0xff, 0xDA, 0x39, 0xff);
					ibm_rankbg.color = new Color32(0xff, 0xD9, 0x3A, 0xff);
					labelRow.effectColor = new Color32(0x84, 0x66, 0x00, 0xff); 
					
					labelRank.transform.SetLocalPositionXY( -240 , 8.5f );	
					break;

				case 2 :
					
					imb_bg.color = new Color32(0x53, 0x53, 0x53, 0xff);
					imb_bg2.color = new Color32(0x93, 0x93, 0x93, 0xff);
					
					labelRank.color = new Color32(0xDB, 0xDB, 0xDB, 0xff);
					ibm_rankbg.color = new Color32(0xF8, 0xF8, 0xF8, 0xff);
			
					labelRank.transform.SetLocalPositionXY( -240 , 8.5f);	
					break;	

				case 3 :
					imb_bg.color = new Color32(0x65, 0x43, 0x1E, 0xff);
					imb_bg2.color = new Color32(0xAD, 0x63, 0x18, 0xff);
					
					labelRank.color = new Color32(0xE3, 0x76, 0x00, 0xff);
					ibm_rankbg.color = new Color32(0xf6, 0xcd, 0x9f, 0xff);
					labelRow.effectColor = new Color32(0x75, 0x3A, 0x00, 0xff); 
					
					labelRank.transform.SetLocalPositionXY( -240 , 8.5f);	
					break;

				default :
					imb_bg.color = new Color32(0x53, 0x53, 0x53, 0xff);
					imb_bg2.color = new Color32(0x93, 0x93, 0x93, 0xff);
					
					labelRank.color = Color.white;	
					ibm_rankbg.gameObject.SetActiveRecursively(false);
			
					labelRank.transform.SetLocalPositionXY( -240 , 0);	
					break;
	    	}
			 
			 //========================================

			UISysFontLabel uname = null;
			// The profile picture starts as the placeholder texture and is replaced below only
			// when a profile or the local user matches. It sits at z=-2, in front of the 64 by 64
			// icon_bg square added at the end.
			UITexture imb_profile = NGUITools.AddWidget<UITexture>(item);
				imb_profile.shader = Shader.Find("Unlit/Transparent Colored");;	
				imb_profile.gameObject.name = "profile";
				imb_profile.mainTexture = profilePlaceholder;
				imb_profile.transform.localPosition = new Vector3(-150, -2, -2);
				imb_profile.transform.SetLocalScaleXY(62, 62);
				clickable = false;
			
			// There are three cases. A cached profile in ScoreList.userDic gives name and image.
			// The local user's own row gets an editable name. Otherwise the user ID is queued in
			// ScoreList._reqUsers and a "..." label stands in.
			if (ScoreList.userDic.ContainsKey(score.userID)) {
				IUserProfile user = ScoreList.userDic[score.userID];
				uname = AddSysLabel(item, user.userName, 25, UIWidget.Pivot.Left);
				uname.transform.SetLocalPositionXY(-108, -0.5f );
				imb_profile.mainTexture = user.image;
			} else if (score.userID == Social.localUser.id) {
				uname = AddSysLabel(item, Social.localUser.userName, 25, UIWidget.Pivot.Left);
				uname.color = new Color32(0x7f, 0x40, 0x00, 0xff); 
				uname.transform.SetLocalPositionXY(-108, -0.5f );
				
				imb_profile.mainTexture = Social.localUser.image;
				
				
				/**
				 * 편집버튼
				 * 플레이어 닉네임옆에 놓기 위해서 일단 생성하고보자
				 */
				uname.gameObject.AddComponent<UIButton>();
				//버튼에 버튼메세지를 넣고 이벤트처리를 PlatformUI의 OnEditPopupPlayerName을 호출하도록 한다.
				UIButtonMessage btnm = uname.gameObject.AddComponent<UIButtonMessage>();
					btnm.target = PlatformUI.Instance.gameObject;
					btnm.functionName = "OnEditPopupPlayerName";
				//콜라이더, 버튼일때만
				BoxCollider col = NGUITools.AddWidgetCollider(uname.gameObject);
					col.center = new Vector3(0.5f, 0f, -1.5f);
					col.size = new Vector3(3f, 2f, 10f);
							
				// The edit icon is placed one frame later, reading the name label's x scale as its
				// width: icon x = name x + scale.x + 15.
				TaskManager.DoNextFrame (() => {

					//버튼
					UISprite imb_edit = NGUITools.AddWidget<UISprite>(item);
						imb_edit.atlas = PlatformUI.Instance.platformAtlas;	
						imb_edit.spriteName = "icon_edit";
						imb_edit.gameObject.name = "name_edit";
						imb_edit.transform.SetLocalPositionXY(
							uname.transform.localPosition.x +uname.transform.localScale.x+15,
							uname.transform.localPosition.y);	
						imb_edit.MakePixelPerfect();
					}, 1);
					// This points the context at this row's label, so OnEditPopupPlayerName can
					// write the new name into it directly.
					localUserName = uname;
			} else {
				// The placeholder label is named "uname" and starts as "..." until a profile is
				// known.
				ScoreList._reqUsers.Add(score.userID);
				uname = AddSysLabel(item, "...", 25, UIWidget.Pivot.Left);
				uname.gameObject.name = "uname";
				uname.transform.SetLocalPositionXY(-108, -0.5f );
			}
						
			// This runs after all three branches, so it also overwrites the colour set for the
			// local user's name above.
			uname.color = new Color32(0x19, 0x19, 0x19, 0xff);
			uname.IsBold = true;
			
			//icon bg
			UISprite imb_prb = NGUITools.AddWidget<UISprite>(item);
				imb_prb.atlas = PlatformUI.Instance.platformAtlas;	
				imb_prb.spriteName = "white";
				imb_prb.gameObject.name = "icon_bg";
				imb_prb.transform.SetLocalPositionXY(-150, -2 );	
				imb_prb.transform.SetLocalScaleXY(64, 64);	

		}//endof Layout()
				

		/// <summary>
		/// Both grids share Layout and use 538 by 96 cells. SCgrid's next-page button sends
		/// "OnLoadNextPage2" to PlatformUI, which routes back to LoadNextPage here. After every
		/// SCgrid load, MySCgrid is cleared and refilled with the board's localUserScore.
		/// </summary>
		private void Initialize() {
			//hack: 텍스트
			lb_today.text = Locale.GetString("today");
			lb_thisWeek.text = Locale.GetString("thisWeek");
			lb_allTime.text = Locale.GetString("allTime");
			
			SCgrid = new ScoreList(scrollRoot, 538, 96, null);
			SCgrid.SetLayoutFunc(Layout);
			SCgrid.showTotalCount = false;
			SCgrid.nextPageMethod = "OnLoadNextPage2";//PlatformUI의 메서드 이름
			
			MySCgrid = new ScoreList(myScoreRoot, 538, 96, null);
			MySCgrid.SetLayoutFunc(Layout);
			MySCgrid.showTotalCount = false;
			
			SCgrid.SetLoadingDoneCallback ( () => {
				MySCgrid.Clear();
				MySCgrid.Add( SCgrid.board.localUserScore );
				} 
			);
		}
		
		/// <summary>
		/// Needs at least one configured leaderboard; otherwise it logs and returns before touching
		/// the grid. It always shows the first leaderboard at the Today scope and records its ID in
		/// the static currentScoreID.
		/// </summary>
		public void Refresh() {
			if (Platform.leaderboards.Count < 1) {
				Debug.LogError("PlatformUI : Leaderboard Count is Zero, see PlatformInfo Prefab");
				return;
			}
			
			PlatformUI.currentScoreID = Platform.leaderboards[0].id;
			
			ILeaderboard board = Social.CreateLeaderboard();
			board.id = PlatformUI.currentScoreID;
			board.timeScope = TimeScope.Today;				
			SCgrid.SetBoard(board, 10);
			updateTimeScope();
		}

		// 입력한 리더보드의 시간 스케일에 따라 UI 변경
		private void updateTimeScope() {
			TimeScope timeScope = SCgrid.board.timeScope;
			
			UISprite today = lb_today.transform.parent.GetChildComponentNamed<UISprite>("Today");
			UISprite week = lb_thisWeek.transform.parent.GetChildComponentNamed<UISprite>("Week");
			UISprite alltime = lb_allTime.transform.parent.GetChildComponentNamed<UISprite>("AllTime");
		
			switch (timeScope) 
			{
			case TimeScope.Today :				
				today.color = new Color32(0x47, 0x7a, 0x15, 0xff);
				week.color = new Color32(0x53, 0x53, 0x53, 0xff);
				alltime.color = new Color32(0x53, 0x53, 0x53, 0xff);
				break;
				
			case TimeScope.Week :
				week.color = new Color32(0x47, 0x7a, 0x15, 0xff);
				today.color = new Color32(0x53, 0x53, 0x53, 0xff);
				alltime.color = new Color32(0x53, 0x53, 0x53, 0xff);								
				break;
				
			case TimeScope.AllTime :
				alltime.color = new Color32(0x47, 0x7a, 0x15, 0xff);
				week.color = new Color32(0x53, 0x53, 0x53, 0xff);
				today.color = new Color32(0x53, 0x53, 0x53, 0xff);
				break;
			}
			
		}
	}
	
	public LeaderboardCntx      leaderboardCntx;
	//for leaderboardUI
	public UISysFontLabel    lb_message;
	
	public UISysFontLabel    lb_today;
	public UISysFontLabel    lb_thisWeek;
	public UISysFontLabel    lb_allTime;
	
	public Transform        lb_topMenu;
	
	//for popup view
	bool singleLB = false;
	
	//for popup view line
	public PopupLBContext  popupLBcntx;
	//for popup view end
	
	//for storeUI
	public UISysFontLabel    store_gameName;
	public UISprite          store_gameIcon;
	
	public UISysFontLabel    store_inventoryTxt;
	public UISysFontLabel    store_shopItemTxt;
	public UILabel           store_inventoryMoney;
	public UISprite          store_inventoryMoneyIcon;
	
	public UISysFontLabel    store_itemTxt;
	public UISysFontLabel    store_moneyTxt;
	public UISysFontLabel    store_rewardTxt;
	
	public UIPanel           store_invenPanel;
	public UIPanel           store_shopItemPanel;
	
	public ShopItemList      shopItemGrid;
	public InventoryItemList myItemGrid;
	
	public GameObject        store_Popup;
	public GameObject        store_left;
	public GameObject        store_right;
	
	
	public GameObject        btnRestore;
	public GameObject        coinInventory;
	
		
	public UISprite			 store_tab_item;
	public UISprite			 store_tab_money;
	public UISprite			 store_tab_reward;
	
	/// <summary>
	/// The values double as indices into uiRootArray; the Store slot holds null.
	/// </summary>
	enum UIType {
		Leaderboard,
		Score,
		Achievement,
		Store
	}

	/// <summary>
	/// Starts at Leaderboard, the enum's zero value, which is why ScrollToUI treats the leaderboard
	/// root as the view already shown.
	/// </summary>
	UIType currentUI;
	UICamera uiCamera;
	/// <summary>
	/// Set by each Show*UI call and by OnStore; OnClose invokes it once and then clears it.
	/// </summary>
	System.Action closeCallback;
	
	/// <summary>
	/// The game's orientation, saved so that Show(false) can restore it after the panel forces
	/// portrait.
	/// </summary>
	static ScreenOrientation gameScreenOrientation;
	static bool isAutoRotate = false;
	
	public static UIFont defaultFont;
	
	public UIAtlas platformAtlas;
	public UIAtlas userAtlas;
	public UIFont  platformFont;

	public UISprite gameIcon;
	
	public GameObject  storeRoot;
	public GameObject achLeaderRoot;
	LeaderboardList		LBgrid;
	ScoreList			SCgrid;
	ScoreList			MySCgrid;
	AchievementList		ACgrid;
	Transform[]			uiRootArray;
	
	//common
	public UISprite          titleIcon;
	public UISysFontLabel    title;
	public UISysFontLabel    gameName;
	public UISysFontLabel    gameNameSub;
	public UISysFontLabel    playerName;
	public UIButton          playerNameEdit;
	public UIButton          btnBack;
	public UISysFontLabel    btnAchieve;
	public UISysFontLabel    btnLeaderboard;
	public UISprite          btnAchieveBack;
	public UISprite          btnLeaderboardBack;
	public UIPanel           scrollPanel;
	public GameObject        scrollRoot;
	public GameObject        MessageBlock;

	/// <summary>
	/// Empty while a list view is shown, and the board's ID while its scores are shown (in either
	/// the main panel or the popup).
	/// </summary>
	public static string currentScoreID = null;
	
	/// <summary>
	/// Ignored when the achievement view is already active; otherwise it re-runs the full
	/// achievement setup with the current close callback.
	/// </summary>
	void OnOpenAchievement(GameObject sender) {
		if (ACgrid.grid.transform.parent.gameObject.active)
			return;
		
		btnAchieveBack.color = Color.black;
		btnLeaderboardBack.color = Color.clear;
		ShowAchievementUI( closeCallback );
	}

	/// <summary>
	/// Hides the score, my-score and leaderboard roots, fills ACgrid from Platform.achievements
	/// only on the first call, and shows a "Nachievements" progress message. For example, with
	/// compCnt 3 of 10 the format gets (3, 10).
	/// </summary>
	public void SetupAchievementList(){
		currentScoreID = string.Empty;
		SCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		LBgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		
		lb_message.text = string.Empty;
		lb_topMenu.gameObject.SetActiveRecursively(false);
		lb_message.gameObject.SetActiveRecursively(true);
		btnBack.gameObject.SetActiveRecursively(false);
		// Social에서 리턴하는 IAchievement는 플랫폼에서 지원하지 않을 수 있으므로 Platform 내 저장된 것을 사용함
		if (ACgrid.Count == 0) 
		{	
			ACgrid.AddItemArray(Platform.achievements.ToArray());
		}
		
		ACgrid.Load( delegate( int compCnt )
		{
			//progress
			lb_message.text = string.Format(Locale.GetString("Nachievements"), compCnt, Platform.achievements.Count);
				
		});
		// Jumps straight to the achievement view, with no scroll animation.
		ScrollToUI(UIType.Achievement, false);
		
		MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
	}
	
	
	/// <summary>
	/// Same guard as OnOpenAchievement, but for the leaderboard list root.
	/// </summary>
	void OnOpenLeaderboard(GameObject sender) {
		
		if (LBgrid.grid.transform.parent.gameObject.active)
			return;
		
		
		btnAchieveBack.color = Color.clear;
		btnLeaderboardBack.color = Color.black;
		ShowLeaderboardUI( closeCallback );
	}
	
	/// <summary>
	/// On the first call it builds one ILeaderboard per configured leaderboard; later calls only
	/// refresh score counts. With exactly one leaderboard it skips the list and opens that board's
	/// scores directly.
	/// </summary>
	public void SetupLeaderboardList(bool animate) {
		currentScoreID = string.Empty;
		SCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		ACgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		
		lb_message.text = string.Format(Locale.GetString("Nleaderboards"), Platform.leaderboards.Count);
		
		lb_topMenu.gameObject.SetActiveRecursively(false);
		lb_message.gameObject.SetActiveRecursively(true);
		btnBack.gameObject.SetActiveRecursively(false);
		
		if (LBgrid.Count == 0) 
		{
			List<ILeaderboard> lbs = new List<ILeaderboard>();
			Platform.leaderboards.ForEach(delegate(UnityEngine.SocialPlatforms.Impl.Leaderboard item) {
			    ILeaderboard board = Social.CreateLeaderboard();
				board.id = item.id;
				lbs.Add(board);
			});
			
			LBgrid.AddItemArray(lbs.ToArray());
		}
		else {
			LBgrid.RefreshScoreCount();
		}
		MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		
		if (Platform.leaderboards.Count == 1) {
			singleLB = true;
			ShowScoreList(Platform.leaderboards[0].id);
		}
		else {
			ScrollToUI(UIType.Leaderboard, animate);
			LBgrid.SetToTop();
		}
	}//endof SetupLeaderboardList()

	/// <summary>
	/// The sender's GameObject name must be the numeric row index; int.Parse throws on anything
	/// else. A null model at that index is ignored.
	/// </summary>
	void OnLeaderboardOpen(GameObject sender) {
		int index = int.Parse(sender.name);
		ILeaderboard lb = LBgrid.GetModelAt(index);
		if (lb != null) {
			ShowScoreList(lb.id);
		}
	}
	
	void OnLeaderboardBack(GameObject sender) {
		SetupLeaderboardList(false);
	}
	

	/// <summary>
	/// The main panel marks the selected scope by filling the centre of its sliced sprite, where
	/// the popup tints instead.
	/// </summary>
	void updateTimeScope() 
	{
		TimeScope timeScope = SCgrid.board.timeScope;
		
		UISlicedSprite today = lb_today.transform.parent.GetChildComponentNamed<UISlicedSprite>("Today");
		UISlicedSprite week = lb_thisWeek.transform.parent.GetChildComponentNamed<UISlicedSprite>("Week");
		UISlicedSprite alltime = lb_allTime.transform.parent.GetChildComponentNamed<UISlicedSprite>("AllTime");
		
		switch (timeScope) 
		{
		case TimeScope.Today :				
			today.fillCenter = true;
			week.fillCenter = false;
			alltime.fillCenter = false;
			break;
			
		case TimeScope.Week :
			today.fillCenter = false;
			week.fillCenter = true;
			alltime.fillCenter = false;								
			break;
			
		case TimeScope.AllTime :
			today.fillCenter = false;
			week.fillCenter = false;
			alltime.fillCenter = true;
			break;
		}
	}
	
	/// <summary>
	/// The sender's name must equal a TimeScope member name, for example "Week" gives
	/// TimeScope.Week; Enum.Parse throws otherwise. Changing scope reloads with 25 rows per page.
	/// </summary>
	void OnLeaderboardRange(GameObject sender) {
		TimeScope timeScope = (TimeScope)System.Enum.Parse(typeof(TimeScope), sender.name);
		SCgrid.SetTimeScope(timeScope, 25);
		
		updateTimeScope();
	}
	
	void OnLoadNextPage(GameObject sender) {
		SCgrid.LoadNextPage(25);
	}
	
	/// <summary>
	/// Switches to the score view for the given leaderboard ID. The my-score row stays hidden until
	/// SCgrid finishes loading; the callback then places it 80 units below the bottom of SCgrid's
	/// bounds and hides the separator of its first row.
	/// </summary>
	void ShowScoreList(string id) {
		lb_topMenu.gameObject.SetActiveRecursively(true);
		lb_message.gameObject.SetActiveRecursively(false);
		if (!singleLB) {
			btnBack.gameObject.SetActiveRecursively(true);
		}
		
		SCgrid.SetLoadingDoneCallback (
			() => {
				if (MySCgrid.Count > 0 ) {
					MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(true);
					MySCgrid.grid.transform.parent.SetLocalPositionXY(SCgrid.grid.transform.parent.localPosition.x,(SCgrid.bounds.min.y)-80);
					MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(true);
					
					MySCgrid.GetViewAt(0).transform.Find("separator").gameObject.SetActiveRecursively(false);
				}
				else {
					MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
				}
			}
		);
				
		// Looks the board up in LBgrid by ID, so the leaderboard list must have been filled first
		// by SetupLeaderboardList.
		ILeaderboard board = LBgrid[id];
			PlatformUI.currentScoreID = board.id;
			SCgrid.SetBoard(board, 25);
			updateTimeScope();
		
		ScrollToUI(UIType.Score, false);
	
		MySCgrid.Clear();
		// A userID of "0" is treated as no score for the local user, so the row is left empty.
		if (board.localUserScore.userID != "0") 
		{
			MySCgrid.Add( board.localUserScore );
		}
		MySCgrid.grid.transform.parent.gameObject.SetActiveRecursively(false);
		MySCgrid.UpdateGrid();
	}//endof ShowScoreList()
	
	
	/// <summary>
	/// PUBLIC
	/// 
	/// 리더보드 팝업뷰 
	/// </summary>
	public void ShowPopupLeaderboardUI(bool bShow )
	{
		if( bShow ){
			//기존 보이던 항목들 모두 숨기기
			transform.Find("Common").gameObject.SetActiveRecursively(false);
			storeRoot.SetActiveRecursively(false);
			achLeaderRoot.SetActiveRecursively(false);
			Show(false);		
			uiCamera.camera.depth = 100;
			uiCamera.enabled = true;
			uiCamera.camera.enabled = true;
		} else {
			uiCamera.enabled = false;
			uiCamera.camera.enabled = false;
		}
		
		popupLBcntx.Show(bShow);
		
	}//endof ShowPopupLeaderboardUI()
	
	/// <summary>
	/// Popup counterpart of OnLeaderboardRange, with the same rule that the sender's name must be a
	/// TimeScope member name.
	/// </summary>
	void OnLeaderboardRange2(GameObject sender) {
		TimeScope timeScope = (TimeScope)System.Enum.Parse(typeof(TimeScope), sender.name);
		
		popupLBcntx.UpdateTimeScope( timeScope );
	}
	
	void OnLoadNextPage2(GameObject sender) {
		popupLBcntx.LoadNextPage();
	}
	
	/**
	 * 배터리
	 * @bat  배터리 개수
	 */
	public void UpdateBattery(int bat) {
		popupLBcntx.updateBattery( bat );
	}
	
	/**
	 * 배터리 시간
	 * @timeStr 시간 string
	 */
	public void UpdateBatteryTime (string timeStr) {
		popupLBcntx.updateBatteryTime( timeStr );
	}
	
	/**
	 *  popup리더보드 이름 변경
	 * 
	 */
	void OnEditPopupPlayerName( GameObject sender ) {
		PriveLio.Platform.SystemPrompt("editname_title", "editname_message",
			Social.localUser.userName,
			(string newname) => {
				if( null != newname ){
					// Keeps the first 16 characters; a 20-character entry keeps its first 16, and
					// a shorter one is unchanged.
					newname = newname.Substring(0, Mathf.Min(16, newname.Length));
					if( newname != Social.localUser.userName ) {
						ScoreoidLocalUser user = ((ScoreoidLocalUser)Social.localUser);
						string encodedName = newname.Base64Encode(Encoding.Unicode);
						API.updatePlayerField(user.id, "first_name", encodedName,
							(bool success)=>{
								if( success ){
									playerName.text = newname;
									popupLBcntx.localUserName.text = playerName.text;
									user.SetUserName(newname);
									// Reloads the popup so the renamed row appears. This also
									// resets it to the first leaderboard and the Today scope.
									popupLBcntx.Refresh();
									
									// After the main name label changes width, the edit button is
									// moved one frame later to 10 units past its right edge.
									TaskManager.DoNextFrame (() => {
										Vector3 v = playerName.transform.localPosition;
										v.x += playerName.transform.localScale.x + 10;
										playerNameEdit.transform.localPosition = v;
									}, 1);
								} else {
									PriveLio.Platform.SystemAlert("Error", "Update PlayerName Failed", "ok", null, null);
								}
							});
						playerName.text = Locale.GetString("loading");
						popupLBcntx.localUserName.text = playerName.text;
					}
				}
			});
	}
	
	/// <summary>
	/// STORE VIEW
	/// </summary>

	public void SetupStore( ShopItem.Category category ) {
		// The loading block stays up until UncleBill.PrepareToOpen calls back, and it is removed
		// whether or not that succeeded. The rest of the setup below runs immediately without
		// waiting.
		Block("loading");
			
		// 구매 정보를 가지고 옴
		UncleBill.PrepareToOpen( (bool success) =>  {
				UnBlock();
			});
		
		// hardcode
		store_inventoryTxt.text = Locale.GetString("inventory");
		store_itemTxt.text = Locale.GetString("item");
		store_moneyTxt.text = Locale.GetString("money");
		store_rewardTxt.text = Locale.GetString("reward");
		
		store_inventoryMoney.text = Wallet.balanceString;
		store_inventoryMoneyIcon.atlas = PlatformUI.Instance.userAtlas;
		store_inventoryMoneyIcon.spriteName = "currencyIcon";
		
		store_Popup.SetActiveRecursively(false);
		
		//이미 복원했거나 amazon이면 복원 버튼을 숨긴다.
		if (PlayerPrefs.HasKey("PriveLioPlatform.UncleBill.Restored") || Platform.Info.storeType == PlatformInfo.StoreType.AmazonStore)
		{
			btnRestore.SetActiveRecursively(false);
		}

		// Shop Item
		if (shopItemGrid == null) {
			shopItemGrid = new ShopItemList(store_shopItemPanel.gameObject, "gridList");
			shopItemGrid.grid.sorted = true;
			shopItemGrid.AddItemArray(Platform.Info.shopItems);
		}
		
		// Picks the initial tab; a category other than these three leaves no tab selected.
		if (category == ShopItem.Category.Item)
			OnShopItem(null);
		else if (category == ShopItem.Category.Coin)
			OnShopMoney(null);
		else if (category == ShopItem.Category.Reward)
			OnShopReward(null);
		
		// Inventory list		
		if (myItemGrid == null) {
			myItemGrid = new InventoryItemList(store_invenPanel.gameObject, "gridList");
			myItemGrid.AddItemArray(Wallet.inventory.ToArray());
		} else {
			myItemGrid.Update();
		}
		
		// One frame later, each side column is clamped inside the topLeft/topRight markers. For
		// example, with topLeft at -300 and store_left at -320, store_left moves to -285; a
		// store_right past topRight moves to topRight minus 5.
		TaskManager.DoNextFrame (() => {
				float l = store_left.transform.parent.Find("topLeft").localPosition.x;
				float r = store_left.transform.parent.Find("topRight").localPosition.x;
		
				const float padding = 15f; 
				//다른 기종에서도 화면이 작아지는 문제가 발생
					
				if (store_left.transform.localPosition.x < l) {
					store_left.transform.SetLocalPositionXY(l + padding, store_left.transform.localPosition.y);
				}
				if (store_right.transform.localPosition.x > r) {
					store_right.transform.SetLocalPositionXY(r - padding/3, store_right.transform.localPosition.y);
				}
				
				shopItemGrid.SetToTop();
				myItemGrid.SetToTop();
			},1);

		UpdateTabButtons();
	}
	
	/// <summary>
	/// Hides the tabs of categories that have no shop items (a missing coin category also hides
	/// coinInventory) and spaces the rest evenly. Two tabs sit at -150 and 150, three at -200, 0
	/// and 200, and a single tab at 0.
	/// </summary>
	void UpdateTabButtons() {
		
		List<ShopItem> items = new List<ShopItem>(Platform.Info.shopItems);
		List<GameObject> buttons = new List<GameObject>();
		
		int count = items.Count(item => {return item.shopCategory == ShopItem.Category.Item;});
		
		if (count > 0)
			buttons.Add(store_tab_item.transform.parent.gameObject);
		else
			store_tab_item.transform.parent.gameObject.SetActiveRecursively(false);
		
		count = items.Count(item => {return item.shopCategory == ShopItem.Category.Coin;});
		
		if (count > 0)
			buttons.Add(store_tab_money.transform.parent.gameObject);
		else {
			store_tab_money.transform.parent.gameObject.SetActiveRecursively(false);
			coinInventory.SetActiveRecursively(false);
		}
		
		count = items.Count(item => {return item.shopCategory == ShopItem.Category.Reward;});
		
		if (count > 0)
			buttons.Add(store_tab_reward.transform.parent.gameObject);
		else
			store_tab_reward.transform.parent.gameObject.SetActiveRecursively(false);
		
		float x =0;
		float interval =0;
		
		switch (buttons.Count)
		{
			case 2 :
				x = -150;
				interval = 300;
				break;
			case 3 :
				x = -200;
				interval = 200;
				break;
			default :
				x = 0;
				interval = 0;
				break;
		}
		
		float pos = x;
		
		foreach (GameObject go in buttons)
		{
			go.transform.SetLocalPositionXY(pos, 0);
			pos += interval;
		}
	}
	
	/// <summary>
	/// Each tab handler closes any open tooltip, marks its tab and filters the shop grid to that
	/// category.
	/// </summary>
	public void OnShopItem(GameObject sender) {
		OnCloseStorePopup(gameObject);
		
		store_tab_item.color = Color.black;
		store_tab_money.color = Color.clear;
		store_tab_reward.color = Color.clear;
		
		store_shopItemTxt.text = Locale.GetString("item");
		shopItemGrid.SetItemFilter(ShopItem.Category.Item, true);
	}
	
	public void OnShopMoney(GameObject sender) {
		OnCloseStorePopup(gameObject);
		
		store_tab_item.color = Color.clear;
		store_tab_money.color = Color.black;
		store_tab_reward.color = Color.clear;

		store_shopItemTxt.text = Locale.GetString("money");
		shopItemGrid.SetItemFilter(ShopItem.Category.Coin, true);
	}
	
	public void OnShopReward(GameObject sender) {
		OnCloseStorePopup(gameObject);
		
		store_tab_item.color = Color.clear;
		store_tab_money.color = Color.clear;
		store_tab_reward.color = Color.black;
		
		store_shopItemTxt.text = Locale.GetString("reward");
		shopItemGrid.SetItemFilter(ShopItem.Category.Reward, true); 
	}
	
	//Inventory item tooltip
	void SetTooltipAt(Vector3 pos, string name, string desc) {
		UIPanel parentPanel = NGUITools.FindInParents<UIPanel>(store_Popup);
		
		store_Popup.transform.position = pos;
		pos = store_Popup.transform.localPosition;
		
		Transform popupFlipTransform = store_Popup.transform.Find("flip");		
		Transform popupTransform = popupFlipTransform.Find("popup");
		
		print (pos);
		if (pos.x > 50) {
			popupTransform.localPosition = new Vector3 (-120, 115, -1);
			popupFlipTransform.SetLocalScaleXY(-1, 1);	

			pos.x -= 280;
			store_Popup.transform.localPosition = pos;

		}
		else {			
			popupTransform.localPosition = new Vector3 (120, 115, -1);
			popupFlipTransform.SetLocalScaleXY(1, 1);			
		}
		
		store_Popup.transform.SetLocalPositionZ(-10);
		parentPanel.Refresh();
		
		// Starting at zero scale lets Popup(0.3f) grow the tooltip in.
		store_Popup.transform.localScale = Vector3.zero;
		store_Popup.Popup(0.3f);
		
		TaskManager.DoNextFrame (() => {
			UISysFontLabel lbName = store_Popup.transform.Find("name").GetComponent<UISysFontLabel>();
			UISysFontLabel lbDesc = store_Popup.transform.Find("desc").GetComponent<UISysFontLabel>();
			
			lbName.text = name;
			lbDesc.text = desc;
		}, 1);		
	}
	
	//Inventory item tooltip
	public void OnInvenItemTooltip(GameObject sender) {		
		//get item name
		string name = sender.name.Split(':')[1];
		InventoryItem item = myItemGrid[name];

		if (item == null) return;
		SetTooltipAt(sender.transform.position, item.name, item.description);
	}
	
	//ShopitemlistView	
	public void OnShopItemTooltip(GameObject sender) {
		//hack: 복잡한 구조.
		string name = sender.transform.parent.name.Split(':')[1];
		print ("OnShopItemTooltip : " + name);
		
		ShopItem item = shopItemGrid[name];
		
		if (item == null) return;
		SetTooltipAt(sender.transform.position, item.name, item.description);
	}
	
	//store popup - restore
	public void OnRestoreAllPurchases(GameObject sender) {
		OnCloseStorePopup(gameObject);
		
		Debug.Log("OnRestoreAllPurchases");
		
		PriveLio.Platform.SystemAlert("store", Locale.GetString("restore_message"), "ok", "cancel", (bool ok) => {
				if( ok) {
					Block("loading");
					
					UncleBill.RestoreAllPurchases( (string[] items) => 
						{
							UnBlock();
							
							if (items != null) {
								//결과가 있을때
								UpdateInventory();
								UpdateShop();
								btnRestore.SetActiveRecursively(false);
								
								//for activeness of button(Save PlayerPrefs)
								PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
							}
						});
				}
		});
	}
	
	//hack shop 이외 의 영역 클릭시 쇼팝 닫기
	protected void OnPress(bool isPressed) {
			OnCloseStorePopup(gameObject);
		}
	
	//closeBtn
	public void OnCloseStorePopup(GameObject sender) {
		if(null != store_Popup) {
			store_Popup.Popout(0.3f, false);
		}
	}
	
	/// <summary>
	/// Cash purchase through UncleBill with the item's price ID and consumable flag. On success the
	/// item goes into the Wallet and the balance, inventory and shop's sellable state are redrawn.
	/// On failure it only logs.
	/// </summary>
	void BuyItem(ShopItem item){
		Block("loading");
		
		UncleBill.AskForBuy(item.GetPriceID(), item.consumable, (bool success) =>
			{
				UnBlock();
				if (success)
				{
					Wallet.Gain(item);
					store_inventoryMoney.text = Wallet.balanceString;
					myItemGrid.Update();
					shopItemGrid.UpdateSellable();
				}
				else
				{
					Debug.LogError("purchase_fail");
				}
			});		
	}
	
	//ShopItem buy
	public void OnBuyItem(GameObject sender) {
		OnCloseStorePopup(gameObject);
		
		//get item name
		string name = sender.transform.parent.name.Split(':')[1];
		print ("OnBuyItem : " + name);
		
		ShopItem item = shopItemGrid[name];
		if (item == null || !item.IsSellable) return;
		
		if (item.IsCoinPrice ()) 
		{
			// The coin price must parse as an int. For example, with a balance of 100 and a price
			// of 150 an alert is shown and nothing changes; with a balance of 200 it drops to 50
			// and the item is added.
			int gameMoney = int.Parse(item.GetPrice());
			
			if (Wallet.balance < gameMoney) {
				PriveLio.Platform.SystemAlert("store", "purchase_fail_nogamemoney", "ok", null, null);
			}
			else {
				
				Wallet.GainGameMoney (-gameMoney);
				Wallet.Gain(item);
				store_inventoryMoney.text = Wallet.balanceString;
				
				myItemGrid.Update ();
				
			}
		} 
		else if( item.IsCashPrice () ) 
		{
			// For these two store types the player confirms the name and price first; other stores
			// buy directly.
			if( Platform.Info.storeType == PlatformInfo.StoreType.Tstore || Platform.Info.storeType == PlatformInfo.StoreType.OllehStore ) {
				PriveLio.Platform.SystemAlert("store", 
				string.Format(Locale.GetString("purchase_confirm"), item.name.ToString( ), item.GetPrice()), "ok", "cancel", (bool ok) =>
				{
					if( ok ) {
						BuyItem( item );
					}
				});
			} else {
				BuyItem( item );
			}
		}
		else 
		{
			//find and call action.
			GameObject go = GameObject.Find (item.GetActionTarget());
			// An action item names a GameObject and a method; the method receives the ShopItem as
			// its argument.
			if (go == null) {
				Debug.LogError ("Action Item \"" + item.id + "\" Target GameObject " + item.GetActionTarget() + " is not Found");
				return;
			}
			
			go.SendMessage(item.GetActionMethod(), item);
		}
		shopItemGrid.UpdateSellable(); 
	}
	
	/// <summary>
	/// Safe before the store has ever been opened, because the grid may still be null.
	/// </summary>
	public void UpdateInventory() {
		if (myItemGrid != null)
			myItemGrid.Update();
	}
	
	/// <summary>
	/// Always re-filters to the Item category, whichever tab is selected.
	/// </summary>
	public void UpdateShop() {
		if (shopItemGrid != null)
			shopItemGrid.SetItemFilter(ShopItem.Category.Item, true);
	}
	
	/// <summary>
	/// Registered on Wallet.itemChangedCallback by SetupCommon and removed in OnClose.
	/// </summary>
	void OnItemChanged(InventoryItem item, int offset) {
		if (myItemGrid != null)
			myItemGrid.Update();
	}
	
	/// <summary>
	/// Registered on Wallet.coinCallback by SetupCommon; it redraws the balance label whenever
	/// coins change.
	/// </summary>
	void OnCoinChanged(int offset) {
		if (store_inventoryMoney != null) {
			store_inventoryMoney.text = Wallet.balanceString;
		}
	}
	
	
	/// <summary>
	/// PUBLIC
	/// </summary>

	static PlatformUI _instance;
	
	/// <summary>
	/// Lazily instantiates the "PlatformUI" prefab from Resources. Awake runs during Instantiate
	/// and already assigns _instance. The instance is then moved to (10000, 10000) and parented
	/// under Platform.Holder.
	/// </summary>
	public static PlatformUI Instance
	{
		get
		{
			if (_instance == null) {
				_instance = LoadPrefab("PlatformUI", true).GetComponent<PlatformUI>();
				
				//Instantiate를 변경함에 따라 아래 코드를 첨가함
				_instance.transform.position = new Vector3(10000, 10000, 0);
				_instance.transform.parent = Platform.Holder.transform;
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Returns true and sends OnClose only while the panel's UI camera is enabled. Reading Instance
	/// here creates the panel if it does not exist yet.
	/// </summary>
	public static bool Close() {
		if (null != Instance && Instance.IsActive()) {
			Instance.gameObject.SendMessage("OnClose", Instance.gameObject);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The orientation is captured before Show(false), so that call restores the same orientation.
	/// The score grids sit at x=800 and achievements at x=-800; ScrollToUI moves scrollRoot by the
	/// negated x of the target root to bring it into view.
	/// </summary>
	protected override void Awake() {
		if (_instance == null) 
		{
			_instance = this;
		}
		
		gameScreenOrientation = Screen.orientation;
		
		if (uiCamera == null) 
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer).GetComponent<UICamera>();
		}
		Show(false);
		
		//hack: 혹시나해서 로딩중화면숨김
		MessageBlock.SetActiveRecursively(false);
		
		if (defaultFont == null) {
			defaultFont = platformFont;
		}
				
		// This replaces any atlas assigned in the inspector with the one loaded from Resources.
		userAtlas = Resources.Load("platformConfig/platformGameAtlas", typeof(UIAtlas)) as UIAtlas;
		
		lb_today.text = Locale.GetString("today");
		lb_thisWeek.text = Locale.GetString("thisWeek");
		lb_allTime.text = Locale.GetString("allTime");
				
		btnAchieve.text = Locale.GetString("achievement");
		btnLeaderboard.text = Locale.GetString("leaderboard");
		
		LBgrid = new LeaderboardList(scrollRoot, "gridList");
		SCgrid = new ScoreList(scrollRoot, 500, 80, "gridList");
		MySCgrid = new ScoreList(scrollRoot, 500, 80, "gridList");
		MySCgrid.grid.transform.parent.SetLocalPositionXY(800, -400);
		SCgrid.grid.transform.parent.SetLocalPositionXY(800, 0);
		
		ACgrid = new AchievementList(scrollRoot, "gridList");
		ACgrid.grid.transform.parent.SetLocalPositionXY(-800, 0);
		
		// One slot per UIType, indexed by its value; the Store slot stays null because the store
		// is not part of the scrolling views.
		uiRootArray = new Transform[4];
		
		uiRootArray[(int)UIType.Leaderboard] = LBgrid.grid.transform.parent;
		uiRootArray[(int)UIType.Score] = SCgrid.grid.transform.parent;
		uiRootArray[(int)UIType.Achievement] = ACgrid.grid.transform.parent;
		uiRootArray[(int)UIType.Store] = null;
		
		// Presses that hit no widget are routed to this object, which is where OnPress receives
		// them.
		UICamera.fallThrough = gameObject;

		base.Awake();
	}
	
	/// <summary>
	/// In AutoRotation mode, isAutoRotate becomes true if any rotation direction is enabled, so
	/// Show(false) can re-enable autorotation later. Landscape is forced to portrait, and
	/// AutoRotation itself is left unchanged.
	/// </summary>
	public static void CheckScreenOrientation() {
		if (Screen.orientation == ScreenOrientation.AutoRotation) {
			if (Screen.autorotateToPortrait ||
				Screen.autorotateToPortraitUpsideDown ||
				Screen.autorotateToLandscapeLeft ||
				Screen.autorotateToLandscapeRight) {
				isAutoRotate = true;
			}
		}
		
		// While the panel is up the game's orientation is already stored and portrait is forced.
		if (!Instance.IsActive())
			gameScreenOrientation = Screen.orientation;
		
		switch (Screen.orientation)
		{
			case ScreenOrientation.Portrait :
			case ScreenOrientation.PortraitUpsideDown :
				break;
			case ScreenOrientation.LandscapeLeft :
			case ScreenOrientation.LandscapeRight :
				Screen.orientation = ScreenOrientation.Portrait;
				break;
		}
	}
	
	/// <summary>
	/// Setup runs immediately, but showing waits one frame. ShowPopupLeaderboardUI(false) turns the
	/// camera off and hides the popup, so Show(true) must come after it.
	/// </summary>
	public void ShowLeaderboardUI(System.Action onClose) {
		closeCallback = onClose;
		
		CheckScreenOrientation();
		SetupCommon("leaderboard");
		SetupLeaderboardList(false);
		
		
		TaskManager.DoNextFrame (() => {
				
			btnAchieveBack.color = Color.clear;
			btnLeaderboardBack.color = Color.black;
		
			ShowPopupLeaderboardUI(false);
			Show(true);
		}, 1);
		
	}
	
	/// <summary>
	/// Same sequence as ShowLeaderboardUI, but for the achievement view, with the achievement tab
	/// marked.
	/// </summary>
	public void ShowAchievementUI(System.Action onClose ) {
		closeCallback = onClose;
		
		CheckScreenOrientation();
		SetupCommon("achievement");
		SetupAchievementList();
	
		TaskManager.DoNextFrame (() => {
			btnAchieveBack.color = Color.black;
			btnLeaderboardBack.color = Color.clear;
		
			ShowPopupLeaderboardUI(false);
			Show(true);
		}, 1);
		
	}
	
	/// <summary>
	/// Opens the store on the given category tab, using the same one-frame deferred show.
	/// </summary>
	public void ShowStoreUI(System.Action onClose, ShopItem.Category category = ShopItem.Category.Item) {
		closeCallback = onClose;
		
		CheckScreenOrientation();
		SetupCommon("store");
		SetupStore(category);

		
		TaskManager.DoNextFrame (() => {
			ShowPopupLeaderboardUI(false);
			Show(true);
		}, 1);
		
	}
	
	/**
	 * 스토어 on default event
	 */
	public void OnStore (GameObject sender) {
			//close cb for popup view
			closeCallback = () => {
					ShowPopupLeaderboardUI( true );
				};
			CheckScreenOrientation();
			SetupCommon("store");
			SetupStore( ShopItem.Category.Item );
		
			
			TaskManager.DoNextFrame (() => {
				ShowPopupLeaderboardUI(false);
				Show(true);
			}, 1);
	}
	
	/// <summary>
	/// int.MinValue has only bit 31 set. Every active camera whose culling mask is not exactly that
	/// gets a BoxCollider four times its orthographic size on each side, for example 20 by 20 for
	/// size 5, enabled only while the panel is shown. Hiding restores the game orientation, and
	/// autorotation comes back after 0.5 seconds.
	/// </summary>
	void Show(bool show) {
		int defaultMask = int.MinValue;
		
		Camera[] cams = NGUITools.FindActive<Camera>();
		
		foreach (Camera cam in cams) {
			if (cam.cullingMask != defaultMask) {
				
				BoxCollider col = cam.GetComponent<BoxCollider>();
				if (col == null) {
					col = cam.gameObject.AddComponent<BoxCollider>();
				}
				
				col.center = new Vector3(0, 0, 1);
				col.size = new Vector3(cam.orthographicSize * 4, cam.orthographicSize * 4, 0.5f);
				col.enabled = show;
			}
		}
		
		uiCamera.camera.depth = 100;
		uiCamera.enabled = show;
		uiCamera.camera.enabled = show;
		
		if (!show) {
			Screen.orientation = gameScreenOrientation;
			if (isAutoRotate) {
				TaskManager.DoSecondsAfter( () => {
					Screen.orientation = ScreenOrientation.AutoRotation;
				}, 0.5f);
			}
		}
	}
	
	/// <summary>
	/// The panel counts as open exactly when the UICamera component is enabled.
	/// </summary>
	public bool IsActive() {
		return uiCamera.enabled;
	}
	
	/// <summary>
	/// Prepares the shared frame: the title, the store or the achievement/leaderboard root, player
	/// name and section buttons. A store title shows storeRoot; any other title shows the game
	/// info, the player name and the section buttons.
	/// </summary>
	void SetupCommon(string titleString) {
		transform.Find("Common").gameObject.SetActiveRecursively(true);
		
		// Taken off first, so each handler is attached once however often the panel is set up;
		// OnClose takes them off.
		Wallet.itemChangedCallback -= OnItemChanged;
		Wallet.coinCallback -= OnCoinChanged;
		Wallet.itemChangedCallback += OnItemChanged;
		Wallet.coinCallback += OnCoinChanged;
		
		//hack: 하드 코드
		title.text = Locale.GetString(titleString);
		// Next frame, the icon is placed 10 units left of the centred title: x = -titleWidth/2 -
		// 10.
		TaskManager.DoNextFrame (() => {
				titleIcon.transform.SetLocalPositionXY(-title.transform.localScale.x/2-10, -30);
			}, 1);
		
		
		if (titleString == "store")
		{
			store_gameName.text = Platform.Info.appName;
			store_gameIcon.atlas = userAtlas;
			store_gameIcon.spriteName = "appIcon";
			store_gameIcon.transform.SetLocalScaleXY(90, 90);
			
			achLeaderRoot.SetActiveRecursively(false);
			storeRoot.SetActiveRecursively(true);
		}
		else
		{
			gameName.text = Platform.Info.appName;
			gameIcon.atlas = userAtlas;
			gameIcon.spriteName = "appIcon";
			
			gameNameSub.text ="Last Played " + Platform.Info.lastPlayed.GetFriendlyRelativeTime();
			
			achLeaderRoot.SetActiveRecursively(true);
			storeRoot.SetActiveRecursively(false);
			
			playerName.text = Social.localUser.userName;
			
			//hack: 만일 누군가 다른 Platform(Social)을 이용하면 이 버튼은 동작하지 않는다.
			if (Social.Active == ScoreoidSocialPlatform.Instance) {
				playerNameEdit.gameObject.SetActiveRecursively(true);
			}
			else {
				playerNameEdit.gameObject.SetActiveRecursively(false);
			}
			
			List<GameObject> targets = new List<GameObject>();
			
			if (Platform.leaderboards.Count > 0) targets.Add(btnLeaderboard.transform.parent.gameObject);
			else btnLeaderboard.transform.parent.gameObject.SetActiveRecursively(false);
			
			if (Platform.achievements.Count > 0) targets.Add(btnAchieve.transform.parent.gameObject);
			else btnAchieve.transform.parent.gameObject.SetActiveRecursively(false);
			
			//적어도 스코어리더보드에 달려있는 해상도 별 차이는 사라진다. 그대로 둬라.
			float x, interval;
			
			// With both sections present, their buttons sit at -130 and 130; a single button is
			// centred at 0.
			switch (targets.Count)
			{
				case 2 :
					x = -130;
					interval = 260;
					break;
				
				default :
					x = 0;
					interval = 0;
					break;
			}
			
			float pos = x;
			
			foreach (GameObject go in targets)
			{
				go.SetActiveRecursively(true);
				go.transform.SetLocalPositionXY(pos, 0);
				pos += interval;
			}
			// 순넉차이에 대한 거리 보정
			TaskManager.DoNextFrame (() => {
				Vector3 v = playerName.transform.localPosition;
				v.x += playerName.transform.localScale.x + 10;
				playerNameEdit.transform.localPosition = v;
			}, 1);
		}
	}
	
	/// <summary>
	/// Hides the panel, detaches the Wallet handlers, saves the Wallet, then runs the close
	/// callback once. The field is nulled after the callback returns, so a callback that sets a new
	/// closeCallback has that value cleared.
	/// </summary>
	void OnClose(GameObject sender) {
		Show(false);
		
		Wallet.itemChangedCallback -= OnItemChanged;
		Wallet.coinCallback -= OnCoinChanged;
		
		//만일 골드가 변경되었다면?
		Wallet.Save();
		
		if (closeCallback != null) {
			closeCallback();
			closeCallback = null;
		}
	}
	
	/// <summary>
	/// Same rename flow as OnEditPopupPlayerName, including the 16-character cut and encoding, but
	/// it updates only the main panel's name label.
	/// </summary>
	void OnEditPlayerName (GameObject sender) {
		PriveLio.Platform.SystemPrompt("editname_title", "editname_message",
			Social.localUser.userName,
			(string newname) => {
				if( null != newname ){
					newname = newname.Substring(0, Mathf.Min(16, newname.Length));
					if( newname != Social.localUser.userName ) {
						ScoreoidLocalUser user = ((ScoreoidLocalUser)Social.localUser);
						string encodedName = newname.Base64Encode(Encoding.Unicode);
						API.updatePlayerField(user.id, "first_name", encodedName,
							(bool success)=>{
								if( success ){
									playerName.text = newname;
									user.SetUserName(newname);
									
									TaskManager.DoNextFrame (() => {
										Vector3 v = playerName.transform.localPosition;
										v.x += playerName.transform.localScale.x + 10;
										playerNameEdit.transform.localPosition = v;
									}, 1);
								} else {
									PriveLio.Platform.SystemAlert("Error", "Update PlayerName Failed", "ok", null,null);
								}
							});
						playerName.text = Locale.GetString("loading");
					}
				}
			});
	}

	/// <summary>
	/// With instantiate true it returns a clone at the origin with no rotation; otherwise it
	/// returns the loaded asset itself.
	/// </summary>
	public static GameObject LoadPrefab(string resname, bool instantiate) {
		GameObject go = Resources.Load(resname, typeof(GameObject)) as GameObject;
		
		if (instantiate) {
			return (GameObject.Instantiate(go, Vector3.zero, Quaternion.identity)) as GameObject;
		}
		
		return go;
	}
	
	/// <summary>
	/// The label is named after its text, placed at z=-1 and given depth 5 so it draws over the row
	/// backgrounds.
	/// </summary>
	public static UISysFontLabel AddSysLabel(GameObject parent, string text, int fontSize=25, UIWidget.Pivot piv = UIWidget.Pivot.Left) {
		UISysFontLabel label = NGUITools.AddWidget<UISysFontLabel>(parent);
		label.transform.SetLocalPositionZ(-1);
		label.name = text + "(UISysFontLabel)";
		
		label.text = text;
		label.FontSize = fontSize; 
		label.depth = 5;
		label.pivot = piv;
			label.MakePixelPerfect();
		
		return label;
	}
	
	/// <summary>
	/// Uses the static defaultFont, which Awake sets from platformFont if unset. The scale is
	/// applied after MakePixelPerfect, so 0.5 gives half the pixel-perfect size.
	/// </summary>
	public static UILabel AddLabel(GameObject parent, string text, float scale = 0.7f, UIWidget.Pivot piv = UIWidget.Pivot.Left) 
	{
		UILabel label = NGUITools.AddWidget<UILabel>(parent);
		label.name = text + "(UILabel)";
		
		label.font = defaultFont;
		label.text = text;
		label.depth = 5;
		label.pivot = piv;
			label.MakePixelPerfect();
		label.transform.localScale *= scale;
		
		return label;
	}
	
	/// <summary>
	/// Does nothing if the view is already current. Otherwise it centres the target root by moving
	/// scrollRoot to its negated x. When animated, a 0.5-second tween runs and the old view is
	/// hidden and the panel reset only on completion. Callers pass only the three list types, never
	/// Store.
	/// </summary>
	void ScrollToUI(UIType uiType, bool animate) {
		
		if (currentUI == uiType) return;
		
		Transform from = uiRootArray[(int)currentUI], to = uiRootArray[(int)uiType];
		currentUI = uiType;
		
		if (!animate) {
			to.gameObject.SetActiveRecursively(true);
			from.gameObject.SetActiveRecursively(false);
			scrollRoot.transform.SetLocalPositionXY(-to.localPosition.x, 0);
			scrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
		}
		else {
			to.gameObject.SetActiveRecursively(true);
			HOTween.To(scrollRoot.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-to.localPosition.x, 0, 0)).OnComplete(
				(data) => {
						from.gameObject.SetActiveRecursively(false);
						scrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();
					})
				);			
		}
	}
	
	/// <summary>
	/// Shows the blocking overlay with a localized message and fades it to black at alpha 171 over
	/// 0.3 seconds.
	/// </summary>
	void Block(string msg)
	{
		MessageBlock.SetActiveRecursively(true);
		MessageBlock.transform.Find("msg").GetComponent<UISysFontLabel>().text = Locale.GetString(msg);
		TweenColor.Begin(MessageBlock, 0.3f, new Color32(00, 00, 00, 171));
	}
	
	/// <summary>
	/// Fades the overlay to clear and deactivates it only when the fade finishes, so it keeps
	/// catching input during the fade.
	/// </summary>
	void UnBlock()
	{
		TweenColor.Begin(MessageBlock, 0.3f, Color.clear).onFinished = (tw) =>
		{
			MessageBlock.SetActiveRecursively(false);
		};
	}
}
