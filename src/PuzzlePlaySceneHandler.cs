/*
 * Drives the puzzle play screen: it hooks the puzzle controller's events in Awake, loads the level
 * selected in the shared Data.Root container, and keeps the title, remaining-move text, clear
 * badge and prev/next buttons in step with it. The level buttons change the shared current level
 * and reload it behind a squash-and-restore scale tween. On a clear it records the best move
 * count, unlocks the next level, saves, flies a reward coin, shows the clear popup and, for a
 * signed-in player, reports achievements. The popup's close message then chooses between
 * replaying, advancing and leaving.
 */
using UnityEngine;
using System;
using Data;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Store;

public class PuzzlePlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene 
{
	#region Text Cached
	[HideInInspector][SerializeField] private tk2dTextMesh Form_titleLabel_textLevel;
	[SerializeField][HideInInspector]
	private tk2dTextMesh Form_text_textMove;
	[SerializeField][HideInInspector]
	private tk2dSprite Form_btn_groupBtnMoveLevel_btnReloadLevel;
	[HideInInspector][SerializeField] private tk2dSprite Form_btn_groupBtnMoveLevel_btnPrevLevel;
	[HideInInspector][SerializeField] private tk2dSprite Form_btn_groupBtnMoveLevel_btnNextLevel;

	#endregion Text Cached
	public PuzzleCtrl puzzleCtrl;
	[Serializable]
	public class Prefabs
	{
		public ObjectRecycler recycleCoin;

		public void Init()
		{
			Init(null);
		}
		
		public void Init(GameObject parent)
		{
			recycleCoin.Init(parent);
		}
	}


	public Prefabs prefabs = new Prefabs();
	
	public GameObject clearHistory;

	public GameObject mBtnHint;
	public GameObject coinTarget;

	#region Display Handler

	public void DoDataExchange()
	{
		LoadLevel();

		Refresh();
	}
	
	private void Awake()
	{
		// The controller's data, clear, coin and broken-line events drive the screen refresh, the
		// clear flow, the coin animation and the hint button pulse.
		puzzleCtrl.onChangedData += OnPuzzleChangedData;
		puzzleCtrl.onPuzzleClear += OnPuzzleClear;
		puzzleCtrl.onGetCoin += OnGetCoin;
		puzzleCtrl.onBrokenLine += HintPingpong;
		prefabs.Init(gameObject);
	}

	private void Update()
	{
		var thisCamera = Scene.FindCameraForObject(gameObject);
		// Nothing happens while the camera rendering this screen is disabled, and the H shortcut
		// for a hint works only in the editor.
		if(!thisCamera.enabled) return;
		if(Application.isEditor)
		{
			if(Input.GetKeyUp(KeyCode.H))
			{
				puzzleCtrl.ProcessHint();
			}
		}
	}
	
	//Entering this scene event
	public void OnEnterScene(GameObject lastScene)
	{
		// Added on entering and removed in OnLeaveScene, so wallet changes reach this screen only
		// while it is shown.
		Wallet.itemChangedCallback += OnMsgItemChange;
		Scene.ShowOverlay("TopMenu", true, false);
		HintPingpong();
	}
	
	//Leaving this scene event
	public void OnLeaveScene()
	{
		Wallet.itemChangedCallback -= OnMsgItemChange;
		Scene.ShowOverlay("TopMenu", false, false);
	}
	#endregion Display Handler

	#region Initialize
	private void OnClick_Form_btn_groupBtnMoveLevel_btnReloadLevel()
	{
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;
		var levelNum = currentLevel.num;
		// Reloads only when the level number lies within the package's level table.
		if(levelNum >= 0 && levelNum < currentPackage.levelTables.levels.Length)
		{
			LoadLevel(currentLevel, 0.3f);
		}
		HintPingpong();
	}

	private void OnClick_Form_btn_groupBtnMoveLevel_btnPrevLevel()
	{
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;
		var nextLevelNum = currentLevel.num - 1;
		if(nextLevelNum >= 0 && nextLevelNum < currentPackage.levelTables.levels.Length)
		{
			// LoadLevel reads the shared current level when the shrink tween finishes, so
			// assigning it just after the call still loads the previous level.
			currentLevel = DataContainer<Data.Root>.Data.currentPackage.levelTables.levels[nextLevelNum];
			LoadLevel(currentLevel, 0.3f);
			DataContainer<Data.Root>.Data.currentLevel = currentLevel;
			
		}
		
		mBtnHint.SendMessage("resetDance");
	}

	private void OnClick_Form_btn_groupBtnMoveLevel_btnNextLevel()
	{	
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;
		// Advancing is allowed only once the current level has a recorded best, meaning it has
		// been cleared.
		if(currentLevel.record.best <= 0) return;
		var nextLevelNum = currentLevel.num + 1;
		if(nextLevelNum >= 0 && nextLevelNum < currentPackage.levelTables.levels.Length)
		{
			currentLevel = DataContainer<Data.Root>.Data.currentPackage.levelTables.levels[nextLevelNum];
			DataContainer<Data.Root>.Data.currentLevel = currentLevel;
			LoadLevel(currentLevel, 0.3f);
		}
		mBtnHint.SendMessage("resetDance");
	}

	private void OnClick_Form_btn_btnSolution()
	{
	}

	private void OnClick_Form_btn_btnHint()
	{
		puzzleCtrl.ProcessHint();
	}

	#endregion Initialize
	private void OnMsgLoadLevel()
	{
		var level = DataContainer<Data.Root>.Data.currentLevel;
		if(null == level) return;
		LoadLevel(level);
	}
	#region Ctrl
	
	/// <summary>
	/// With time 0 the level loads at once at full scale. Otherwise the board's x scale shrinks to
	/// 0 over time seconds, the load runs on completion, and the scale grows back over another time
	/// seconds, so 0.3 takes 0.6 s in all.
	/// </summary>
	public void LoadLevel(Data.Level level, float time = 0f)
	{
		
		if(0 == time)
		{
			puzzleCtrl.transform.localScale = Vector3.one;
			LoadLevel();
		}
		else
		{
			var scale = Vector3.one;
			var next = scale;
			next.x = 0;
			var seq = new Sequence(new SequenceParms());
			seq.Append(
				HOTween.To(puzzleCtrl.transform, time, new TweenParms().Prop("localScale", next).OnComplete(LoadLevel)));
			seq.Append(
				HOTween.To(puzzleCtrl.transform, time, new TweenParms().Prop("localScale", scale)));
			seq.Play();
		}

	}

	private void LoadLevel()
	{
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;
		
		puzzleCtrl.LoadLevel(currentLevel);

		// Preloads an interstitial when the zero-based number plus 2 is a multiple of 30, e.g. num
		// 28, shown as level 29, unless UncleBill.IsRich is set. The same test in
		// OnCloseClearPopup shows the ad when moving on from that level.
		if((currentLevel.num + 1 + 1) % 30 == 0)
		{
			Debug.Log("LoadAdMobInterstitial");
			if(!UncleBill.IsRich)
			{
				LoadAdMobInterstitial();
			}

		}

		// Next is enabled only for a cleared level that is not the package's last, and Prev for
		// any level but the first. A disabled button is grayed and its tk2dButton turned off.
		var isEnabledNext = currentLevel.num != currentPackage.levelTables.levels.Length - 1 && currentLevel.record.best > 0;
		var isEnabledPrev = currentLevel.num != 0;
		
		Form_btn_groupBtnMoveLevel_btnNextLevel.enabled = isEnabledNext;
		Form_btn_groupBtnMoveLevel_btnNextLevel.GetComponent<tk2dSprite>().color = isEnabledNext ? Color.white : Color.gray;
		Scene.FindInChildren(Form_btn_groupBtnMoveLevel_btnNextLevel.gameObject, "icon").GetComponent<tk2dSprite>().color = isEnabledNext ? Color.white : Color.gray;
		Form_btn_groupBtnMoveLevel_btnNextLevel.GetComponent<tk2dButton>().enabled = isEnabledNext;
		Form_btn_groupBtnMoveLevel_btnPrevLevel.enabled = isEnabledPrev;
		Form_btn_groupBtnMoveLevel_btnPrevLevel.GetComponent<tk2dSprite>().color = isEnabledPrev ? Color.white : Color.gray;
		Scene.FindInChildren(Form_btn_groupBtnMoveLevel_btnPrevLevel.gameObject, "icon").GetComponent<tk2dSprite>().color = isEnabledPrev ? Color.white : Color.gray;
		Form_btn_groupBtnMoveLevel_btnPrevLevel.GetComponent<tk2dButton>().enabled = isEnabledPrev;

        // Stores which page of LevelSceneHandler.group levels holds this one, e.g. num 25 with a
        // group of 20 gives page 1.
        int page = currentLevel.num / LevelSceneHandler.group;
        if(currentPackage.record.page != page) currentPackage.record.page = page;

		Refresh();
	}


	private void LoadAdMobInterstitial()
	{
		if(!UncleBill.IsRich)
		{
			Debug.Log("Load Cache");
			AdlibHelper.LoadAdMobInterstitial((bool success) => {
				if(success)
				{
					Debug.Log("LoadAdMobInterstitial Load Success");
				}
				else Debug.Log("LoadAdMobInterstitial Load Fail");
			});		
		}
	}

	private void Refresh()
	{
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;

		string textLevel = string.Format("{0}", currentLevel.num + 1);
		// The badge is hidden with no record (best 0), a star when best is within the level's flow
		// count, and a check mark otherwise.
		if(currentLevel.record.best == 0)
		{
			clearHistory.GetComponent<MeshRenderer>().enabled = false;
		}
		else if(currentLevel.record.best != 0 && currentLevel.record.best <= currentLevel.flows.Length)
		{
			clearHistory.GetComponent<MeshRenderer>().enabled = true;
			clearHistory.GetComponent<tk2dSprite>().spriteName = "icon_star";
		}
		else
		{
			clearHistory.GetComponent<MeshRenderer>().enabled = true;
			clearHistory.GetComponent<tk2dSprite>().spriteName = "icon_check";
		}


		if(Form_titleLabel_textLevel.text != textLevel)
		{
			// Labels of three or more characters get tighter line spacing, and a label mesh is
			// committed only when its text changes.
			Form_titleLabel_textLevel.LineSpacing = textLevel.Length > 2 ? -0.15f : 0.1f;
			Form_titleLabel_textLevel.text = textLevel;
			Form_titleLabel_textLevel.Commit();
		}

		// Remaining moves is flows minus moves made, e.g. 5 flows after 3 moves shows x2; a
		// negative result shows -.
		int remain = currentLevel.flows.Length - puzzleCtrl.moveCount;
		string textMove = remain < 0 ? "-" : string.Format("x{0}", remain);
		if(Form_text_textMove.text != textMove)
		{
			Form_text_textMove.text = textMove;
			Form_text_textMove.Commit();
		}
	}

	private void CoinEarnedProcess(Cell cell, float time = 0.5f, float delay = 0f)
	{
		var coin = prefabs.recycleCoin.nextFree;
		// Vector3.back offsets the coin 2 units along negative z, in front of the cell. On arrival
		// the coin is deactivated and one unit of game money is added and saved.
		coin.transform.position = cell.transform.position + Vector3.back * 2f;
		var targetPosition = coinTarget.transform.position + Vector3.back * 2f;
		HOTween.To(coin.transform, time, new TweenParms().Prop("position", targetPosition).Delay(delay).OnComplete(()=>
		                                                                                                           {
			coin.SetActiveRecursively(false);
			Wallet.GainGameMoney(1);
			Wallet.Save();
		}));
	}

	private void OnPuzzleChangedData()
	{
		Refresh();
	}


	void OnCloseClearPopup()
	{
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;
		var closeMessage = ClearPopupHandler.closeMessage;
		// Again and Refresh both replay the level. Any other message on the package's last level
		// goes back two scenes instead of advancing.
		if(closeMessage == "Again")
		{
			OnClick_Form_btn_groupBtnMoveLevel_btnReloadLevel();
		}
		else if(closeMessage == "BackScene" || currentLevel.num == currentPackage.levelTables.levels.Length-1)
		{
			Scene.Back(.5f);
			if(currentLevel.num == currentPackage.levelTables.levels.Length-1)
				Scene.Back(.5f);
		}
		else if(closeMessage == "Next")
		{
			if((currentLevel.num + 1 + 1) % 30 == 0)
			{
				Debug.Log("ShowAdMobInterstitial");
				if(!UncleBill.IsRich)
				{
					AdlibHelper.ShowAdMobInterstitial(null);
				}
			}
			OnClick_Form_btn_groupBtnMoveLevel_btnNextLevel();
		}
		else if(closeMessage == "Refresh")
		{
			OnClick_Form_btn_groupBtnMoveLevel_btnReloadLevel();
		}
	}

	void OnGetCoin(Cell cell, int sequence)
	{

		// Coins are staggered by 0.05 s per sequence step, so sequence 0 starts after 0.05 s and
		// sequence 3 after 0.2 s.
		CoinEarnedProcess(cell, 0.5f, (sequence + 1) * 0.05f);
	}

	void OnPuzzleClear(Cell lastCell)
	{
		var currentLevel = DataContainer<Data.Root>.Data.currentLevel;
		var currentPackage = DataContainer<Data.Root>.Data.currentPackage;

		// A null last cell shows the fill alert popup and skips recording, the clear popup and
		// achievements.
		if(lastCell == null)
		{
			Scene.ShowPopup("FillAlertPopup");
			return;
		}

		{
			var num = currentLevel.num;
			if(num >= 0 && num < currentPackage.levelTables.levels.Length)
			{
				Debug.Log("Achieve " + num);
				currentLevel = DataContainer<Data.Root>.Data.currentPackage.levelTables.levels[num];
				// The best is replaced when none exists yet or this run used fewer moves. A coin
				// is given only when the new best is within the flow count.
				if(currentLevel.record.best == 0 || currentLevel.record.best > puzzleCtrl.moveCount)
				{
					currentLevel.record.best = puzzleCtrl.moveCount;
					currentLevel.SaveContext();
					if(currentLevel.record.best != 0 && currentLevel.record.best <= currentLevel.flows.Length)
					{
						Debug.Log("IS BEST");
						CoinEarnedProcess(lastCell, .5f, 0);
					}
				}
			}
			
			var nextLevelNum = currentLevel.num + 1;
			// Unlocks and saves the next level when one exists; the package's last level unlocks
			// nothing.
			if(nextLevelNum >= 0 && nextLevelNum < currentPackage.levelTables.levels.Length)
			{
				DataContainer<Data.Root>.Data.currentLevel = currentLevel;
				DataContainer<Data.Root>.Data.currentPackage.levelTables.levels[num + 1].record.locked = false;
				DataContainer<Data.Root>.Data.currentPackage.levelTables.levels[num + 1].SaveContext();
				
			}
			// Package statistics are recomputed after these updates and saved only when
			// SyncStatistics reports a change.
			var isChanged = DataContainer<Data.Root>.Data.currentPackage.SyncStatistics();
			if(isChanged) DataContainer<Data.Root>.Data.currentPackage.SaveContext();
		}
		
		Scene.ShowPopup("ClearPopup", () => {
			OnCloseClearPopup();
		});

		AchievementProcess();
		
	}

	/// <summary>
	/// Reports a global achievement at 100% once the summed clear or perfect count reaches its
	/// count. It is marked done only in the success callback, so a failed report is tried again on
	/// a later clear. A successful perfect report also reports the clear id and marks both.
	/// </summary>
	void ReportProgressGlobal(PackageAchievement achievement, int countClear, int countPerfect)
	{
		if(achievement.clear != null && achievement.clear != string.Empty)
		{
			if(!achievement.record.isClear)
			{
				if(achievement.count <= countClear)
				{
					string id = achievement.clear;
					Debug.Log("ReportScore : " + id);
					Social.ReportProgress(id, 100f, (bool success) => {
						Debug.Log("ReportScore : " + id + "  Result : " + success);
						if(success)
						{
							achievement.record.isClear = true;
							achievement.SaveContext();
						}
					});
				}
			}
		}
		if(achievement.perfect != null && achievement.perfect != string.Empty)
		{
			if(!achievement.record.isPerfect)
			{
				if(achievement.count <= countPerfect)
				{
					string id = achievement.perfect;
					Debug.Log("ReportScore : " + id);
					Social.ReportProgress(id, 100f, (bool success) => {
						Debug.Log("ReportScore : " + id + "  Result : " + success);
						if(success)
						{
							Social.ReportProgress(achievement.clear, 100f, null);
							achievement.record.isClear = true;
							achievement.record.isPerfect = true;
							achievement.SaveContext();
						}
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Follows the same scheme per package, using the level table's IsClear and IsPerfect instead
	/// of counts.
	/// </summary>
	void ReportProgressPackage(Package package)
	{
		if(package.clear != null && package.clear != string.Empty)
		{
			if(!package.record.isClear)
			{
				if(package.levelTables.IsClear())
				{
					string id = package.clear;
					Debug.Log("ReportScore : " + id);
					Social.ReportProgress(id, 100f, (bool success) => {
						Debug.Log("ReportScore : " + id + "  Result : " + success);
						if(success)
						{
							package.record.isClear = true;
							package.SaveContext();
						}
					});
				}
			}
		}
		if(package.perfect != null && package.perfect != string.Empty)
		{
			if(!package.record.isPerfect)
			{
				if(package.levelTables.IsPerfect())
				{
					string id = package.perfect;
					Debug.Log("ReportScore : " + id);
					Social.ReportProgress(id, 100f, (bool success) => {
						Debug.Log("ReportScore : " + id + "  Result : " + success);
						if(success)
						{
							Social.ReportProgress(package.clear, 100f, null);
							package.record.isClear = true;
							package.record.isPerfect = true;
							package.SaveContext();
						}
					});
				}
			}
		}
	}

	void AchievementProcess()
	{
		// All reporting is skipped when the local user is not authenticated. Clear and perfect
		// counts are summed over every package's record.
		if(!Social.localUser.authenticated) return;
		int countClear = 0;
		int countPerfect = 0;
		foreach(var package in DataContainer<Data.Root>.Data.packageTables.packages)
		{
			countClear += package.record.countClear;
			countPerfect += package.record.countPerfect;
		}

		foreach(var achievement in DataContainer<Data.Root>.Data.packageTables.achievements)
		{
			ReportProgressGlobal(achievement, countClear, countPerfect);
		}


		ReportProgressPackage(DataContainer<Data.Root>.Data.currentPackage);

	}

	void HintPingpong()
	{
		if(mBtnHint == null) return;
		// Restarts the hint button's animation by calling OnEnable, but only while its controller
		// is enabled.
		if(mBtnHint.GetComponent<AnimationController>().enabled)
		{
			mBtnHint.GetComponent<AnimationController>().OnEnable();
		}
	}

	void OnMsgItemChange(InventoryItem item, int count)
	{
		// Items whose name contains Hint are ignored. Any other change removes the banner ad once
		// UncleBill.IsRich is true.
		if(item.name.ToString().Contains("Hint")) return;

		if(UncleBill.IsRich)
			AdlibHelper.destroyBanner();
	}
	#endregion Ctrl
}
