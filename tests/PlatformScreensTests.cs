/*
 * Tests the NGUI platform screens in two ways. The first class drives achievements, the store and
 * the popup leaderboard through the Player with --test-screen and "gui" commands. The second class
 * builds the same screen inside the test process once, from the Player assembly, and then calls
 * PlatformUI, Platform, Wallet and the social API directly. It advances the engine with
 * EngineHost.Step. In-process tests share the static ui, Platform.leaderboards, Platform.Info and
 * the PRIVELIO_DATA variable, and restore what they change in finally blocks. They are grouped in
 * one xUnit collection, so they do not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PriveLio.Store;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms.Scoreoid;
using Xunit;
using Cat = PriveLio.ShopItem.Category;

namespace PriveLio.Tests
{
	/// The platform screens (PlatformUI on NGUI): achievements, store and popup leaderboard through the Player.
	public class PlatformScreensTests
	{
		[Fact]
		public void AchievementsOpenFromIntroAndAboutTheBannerGoesAndTheBackKeyClosesThem(){
			// Opens achievements from the intro, switches to the leaderboard tab and closes. It
			// then opens achievements from About and closes them with Escape.
			var output = new PlayerRun().Run("wait 3", "click achievement", "wait 1", "show", "click tabLeaderboard", "wait 1", "click btnClose",
				"click About", "click Achievement", "wait 1", "key Escape", "show");
			// Splitting on "> " starts each piece with its command. StartsWith then finds the
			// output of one particular command.
			var steps = output.Split("> ");
			var shown = steps.First(s => s.StartsWith("show"));
			// The total comes from the achievement list and must be at least 1.
			Assert.Matches("lb_message \"0 of [1-9][0-9]* achievements\"", shown);
			Assert.Contains("00000/Starter Cleared(UISysFontLabel) \"Starter Cleared\"", shown);
			Assert.Contains("00000/description \"Clear every level of Starter.\"", shown);
			// Opening the panel destroys the banner, and closing it recreates the banner, both
			// with the close button and with Escape.
			Assert.Contains("destroyBanner", steps.First(s => s.StartsWith("click achievement")));
			Assert.Contains("createBanner", steps.First(s => s.StartsWith("click btnClose")));
			Assert.Contains("destroyBanner", steps.First(s => s.StartsWith("click Achievement")));
			Assert.Contains("createBanner", steps.First(s => s.StartsWith("key Escape")));
			Assert.Contains("scene: AboutScene", steps.Last());
			Assert.DoesNotContain("[PlatformUI]", steps.Last());
		}

		[Fact]
		public void StoreShowsItsTabsAndInventoryAndBuysWithCoinsWhileTheBalanceFollowsTheWallet(){
			// The first buy, with no coins, brings up the coin alert. After 1000 coins are
			// granted, two buys follow. The money tab is then opened, and restore is confirmed
			// once and clicked a second time.
			var shows = new PlayerRun { Args = "--test-screen" }.Run("wait 3", "gui Store", "wait 1", "click hint_coin/buy", "show",
				"answer yes", "gui Get GameMoney 1000", "click hint_coin/buy", "click hint_3/buy", "wait 1",
				"click Hint", "wait 1", "show", "click tabMoney", "show", "click btnRestore", "answer yes", "wait 1",
				"click btnRestore").Split("> show");
			// Before any coins are granted, the hint count is 0, and only the item tab's content
			// is on screen.
			Assert.Contains("dialog: [Alert] Store | You do not have enough coins. | OK", shows[1]);
			Assert.Contains("Hint/0(UILabel) \"0\"", shows[1]);
			Assert.Contains("tabMoney/store_tab_money [] #00000000", shows[1]);
			Assert.DoesNotContain("store_tab_reward", shows[1]);
			Assert.DoesNotContain("coin_500", shows[1]);
			Assert.Contains("purchase_fail", shows[1]);
			// After the coins and both buys, the balance is 990 and the hint count is 1.
			Assert.Contains("store_inventoryMoney \"990\"", shows[2]);
			Assert.Contains("Hint/1(UILabel) \"1\"", shows[2]);
			Assert.Contains("store_Popup/desc \"Draws one whole flow for you.\"", shows[2]);
			// The money tab lists coin packs and no item.
			Assert.Contains("coin_500/500 Coins(UISysFontLabel) \"500 Coins\"", shows[3]);
			Assert.DoesNotContain("hint_coin", shows[3]);
			// After the confirmed restore, the second click finds no restore button.
			Assert.Contains("no button on screen: btnRestore", shows[3]);
		}

		[Fact]
		public void PopupLeaderboardShowsTheBatteryRowAndTheDaysScoresThenCloses(){
			// Opens the popup leaderboard with a gui command, shows it, and closes it the same
			// way.
			var shows = new PlayerRun { Args = "--test-screen" }.Run("wait 3", "gui PopupLeaderboard", "wait 1", "show",
				"gui Close PopupLeaderboard", "show").Split("> show");
			// Icon 4 is lit and icon 5 is not. With no more than five charges, the extra count
			// stays hidden.
			Assert.Contains("battery/4 [rank_battery_on]", shows[1]);
			Assert.Contains("battery/5 [rank_battery_off]", shows[1]);
			Assert.DoesNotContain("extCount", shows[1]);
			// Today, the range the popup opens on, has colour #477A15FF. Week has #535353FF.
			Assert.Contains("range/Today [] #477A15FF", shows[1]);
			Assert.Contains("range/Week [] #535353FF", shows[1]);
			Assert.DoesNotContain("[PlatformUI]", shows[2]);
		}
	}

	/// Rules the Player can't reach or can't show: the platform screen is built here from the Player's prefab.
	[Collection("Game in process")]
	public class PlatformScreensInProcessTests
	{
		/// <summary>
		/// The one PlatformUI instance built in the static constructor, shared by every test in
		/// this class.
		/// </summary>
		static readonly PlatformUI ui;

		/// <summary>
		/// Order matters: the data folder is set first, then the social platform is initialised,
		/// then the Player's Assets.Build is called by reflection. Only after that is
		/// PlatformUI.Instance read.
		/// </summary>
		static PlatformScreensInProcessTests(){
			if (Environment.GetEnvironmentVariable("PRIVELIO_DATA") == null)
				Environment.SetEnvironmentVariable("PRIVELIO_DATA", new PlayerRun().DataDir);
			Platform.InitSocialPlatform(true, null);
			Assembly.Load("Player").GetType("PriveLioPlayer.Assets").GetMethod("Build").Invoke(null, null);
			ui = PlatformUI.Instance;
		}

		/// <summary>
		/// Advances the engine n frames of 1/60 s. Screens opened with Show calls need a few frames
		/// before their rows exist.
		/// </summary>
		static void Frames(int n){ for (int i = 0; i < n; i++) EngineHost.Step(1 / 60f); }
		/// <summary>
		/// Builds n scores for board "1" by one user. Scores fall from 900: i = 0 gives 900, i = 29
		/// gives 871. Each score is dated daysAgo(i) days back.
		/// </summary>
		static Score[] Scores(string user, int n, Func<int, int> daysAgo){
			return Enumerable.Range(0, n).Select(i => new Score("1", 900 - i, user, DateTime.Now.AddDays(-daysAgo(i)), (900 - i).ToString(), 0)).ToArray();
		}
		/// <summary>
		/// Looks up a direct child by name and returns its component. A missing child makes
		/// GetComponent throw.
		/// </summary>
		static T Child<T>(GameObject row, string name) where T : Component { return row.transform.Find(name).GetComponent<T>(); }

		[Fact]
		public void ALeaderboardListsItsBoardsAndOpensRankedScoresByTimeScopeWithNextPageAndBack(){
			var run = new PlayerRun { Args = "--test-screen" };
			string was = Environment.GetEnvironmentVariable("PRIVELIO_DATA"), me;
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", run.DataDir);
			try {
				// Writes 30 scores into the Player's data folder by pointing PRIVELIO_DATA there
				// for one call, then restores it. Twelve are from today, eight from three days ago
				// and ten from thirty days ago.
				PlayerPrefsSerializer.Save("scores_1", Scores(SystemInfo.deviceUniqueIdentifier, 30, i => i < 12 ? 0 : i < 20 ? 3 : 30));
			} finally { Environment.SetEnvironmentVariable("PRIVELIO_DATA", was); }
			me = SystemInfo.deviceName;
			var shows = run.Run("wait 3", "gui Leaderboard", "wait 1", "show", "click 00000", "wait 1", "show", "click 2147483647",
				"show", "click Week", "show", "click btnBack", "show").Split("> show");
			Assert.Contains("lb_message \"" + Platform.leaderboards.Count + " leaderboards\"", shows[1]);
			Assert.Contains("00000/count \"30 players\"", shows[1]);
			// The first page ends at rank 25, which holds 900 - 24 = 876. Row 26 is not shown.
			Assert.Contains("00025/876(UISysFontLabel) \"876\"", shows[2]);
			// Rows come in rank order: row 1's name is printed before row 2's rank.
			Assert.True(shows[2].IndexOf("00001/uname") < shows[2].IndexOf("00002/2(UILabel)"));
			Assert.DoesNotContain("00026/", shows[2]);
			// The "more" row has id 2147483647, int.MaxValue. Clicking it loads rank 30, and the
			// row disappears.
			Assert.Contains("2147483647/more(UISysFontLabel) \"more\"", shows[2]);
			Assert.Contains("00030/30(UILabel) \"30\"", shows[3]);
			Assert.DoesNotContain("2147483647", shows[3]);
			// Week keeps only scores from the last seven days: 12 + 8 = 20 players.
			Assert.Contains("\"20 players\"", shows[4]);
			// Row 1 appears twice: once in the list and once in the player's own row below it.
			Assert.Equal(2, Regex.Matches(shows[4], Regex.Escape("00001/uname \"" + me + "\"")).Count);
			// Back returns to the board list, where the second board has no scores.
			Assert.Contains("00002/count \"0 players\"", shows[5]);
			Assert.DoesNotContain("uname", shows[5]);
		}

		[Fact]
		public void AnOpenedBoardShowsThePlayersOwnRowUnderTheListAtOnce(){
			var run = new PlayerRun { Args = "--test-screen" };
			string was = Environment.GetEnvironmentVariable("PRIVELIO_DATA");
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", run.DataDir);
			try {
				// Reports 700 and then 900 into the Player's data folder before it starts.
				Platform.InitSocialPlatform(true, null);
				Social.ReportScore(700, "1", null);
				Social.ReportScore(900, "1", null);
			} finally { Environment.SetEnvironmentVariable("PRIVELIO_DATA", was); }
			var shown = run.Run("wait 3", "gui Leaderboard", "wait 1", "click 00000", "show").Split("> show")[1];
			// Both reports are listed: 700 at rank 2, and 900 at rank 1. The 900 appears twice
			// because the own row repeats it at once.
			Assert.Contains("00002/700(UISysFontLabel) \"700\"", shown);
			Assert.Equal(2, Regex.Matches(shown, Regex.Escape("00001/900(UISysFontLabel) \"900\"")).Count);
			Assert.Equal(2, Regex.Matches(shown, Regex.Escape("00001/uname \"" + SystemInfo.deviceName + "\"")).Count);
		}

		[Fact]
		public void AWholeBoardListWithOneBoardOpensItsScoresAtOnceWithoutBack(){
			var all = new List<Leaderboard>(Platform.leaderboards);
			// Leaves only the first board, keeping the full list to put back in finally.
			Platform.leaderboards.RemoveRange(1, all.Count - 1);
			try {
				// With only one board, the call opens its scores directly. The top menu is shown
				// and the back button stays hidden.
				Platform.ShowLeaderboardUI(null);
				Frames(3);
				Assert.Equal(all[0].id, PlatformUI.currentScoreID);
				Assert.True(ui.lb_topMenu.gameObject.activeInHierarchy);
				Assert.False(ui.btnBack.gameObject.activeSelf);
			} finally {
				Platform.leaderboards.Clear();
				Platform.leaderboards.AddRange(all);
				PlatformUI.Close();
			}
		}

		[Fact]
		public void StoreTabsShowOnlyCategoriesWithItemsCentredAndTheBalanceOnlyWithCoinsForSale(){
			var items = Platform.Info.shopItems;
			// Replaces the shop with one item per given category, activates the store and sends
			// UpdateTabButtons. It returns each tab's x position in item, money, reward order, or
			// null for a hidden tab.
			Func<Cat[], float?[]> layout = cats => {
				Platform.Info.shopItems = cats.Select(c => new ShopItem { shopCategory = c }).ToArray();
				ui.storeRoot.SetActiveRecursively(true);
				ui.SendMessage("UpdateTabButtons");
				return new UISprite[] { ui.store_tab_item, ui.store_tab_money, ui.store_tab_reward }.Select(t => t.transform.parent)
					.Select(t => t.gameObject.activeSelf ? t.localPosition.x : (float?)null).ToArray();
			};
			try {
				// A single category gives one tab at 0. The coin balance is hidden when no coins
				// are for sale.
				Assert.Equal(new float?[] { 0, null, null }, layout(new[] { Cat.Item, Cat.Item }));
				Assert.False(ui.coinInventory.activeSelf);
				Assert.Equal(new float?[] { -150, 150, null }, layout(new[] { Cat.Coin, Cat.Item }));
				Assert.True(ui.coinInventory.activeSelf);
				// Three tabs sit at -200, 0 and 200, always in item, money, reward order, whatever
				// order the items come in.
				Assert.Equal(new float?[] { -200, 0, 200 }, layout(new[] { Cat.Reward, Cat.Coin, Cat.Item }));
				Assert.Equal(new float?[] { null, -150, 150 }, layout(new[] { Cat.Reward, Cat.Coin }));
			} finally { Platform.Info.shopItems = items; }
		}

		[Fact]
		public void APaidPurchaseTheStoreConfirmsAddsItsRewardsToTheInventoryStrip(){
			Platform.ShowStoreUI(null, Cat.Item);
			Frames(3);
			try {
				int hints = Wallet.GetItemCount("Hint");
				// Marks the product privelio.hint10 as bought, then sends OnBuyItem with the buy
				// button of the hint_10 row.
				BillingStore.TestMarkPurchased("privelio.hint10");
				var row = ui.shopItemGrid.GetViewAt(Array.FindIndex(Platform.Info.shopItems, s => s.id == "hint_10"));
				ui.gameObject.SendMessage("OnBuyItem", row.transform.Find("buy").gameObject);
				Frames(2);
				// The purchase adds ten hints. The inventory strip entry whose name ends in
				// ":Hint" shows the new count.
				Assert.Equal(hints + 10, Wallet.GetItemCount("Hint"));
				var strip = ui.myItemGrid.grid.transform.Cast<Transform>().First(t => t.name.EndsWith(":Hint"));
				Assert.Contains(strip.GetComponentsInChildren<UILabel>(), l => l.text == (hints + 10).ToString());
				// The balance label takes the new wallet balance with no frame stepped.
				Wallet.GainGameMoney(5);
				Assert.Equal(Wallet.balanceString, ui.store_inventoryMoney.text);
			} finally { PlatformUI.Close(); }
		}

		[Fact]
		public void AchievementRowsShowCompletedIconPartialFillHiddenTitleAndTheCompletedCount(){
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", new PlayerRun().DataDir);
			// Starter_clear is reported complete and clear_10 at 30%. The copy of perfect_10 is
			// marked hidden by the sixth constructor argument.
			Social.ReportProgress("Starter_clear", 100, null);
			Social.ReportProgress("clear_10", 30, null);
			var descs = Platform.achievements.Select(d => d.id != "perfect_10" ? d
				: new AchievementDescription(d.id, d.title, null, d.achievedDescription, d.unachievedDescription, true, d.points)).ToArray();
			var list = new AchievementList(ui.scrollRoot);
			int done = -1;
			list.AddItemArray(descs);
			// The callback receives the number of completed achievements: here, only
			// Starter_clear.
			list.Load(n => done = n);
			// Finds a row by the achievement's index in descs, then a named widget inside that
			// row.
			Func<string, string, Component> w = (id, n) => list.GetViewAt(Array.FindIndex(descs, d => d.id == id)).transform.Find(n).GetComponent<UIWidget>();
			Assert.Equal(1, done);
			// A completed row shows the achievement's own icon on the base background, hides its
			// percent, and shows the achieved text. descs[0] is taken to be Starter_clear.
			Assert.Equal("Starter_clear", ((UISprite)w("Starter_clear", "icon")).spriteName);
			Assert.Equal("achievement_base", ((UISprite)w("Starter_clear", "iconBG")).spriteName);
			Assert.False(w("Starter_clear", "percent").gameObject.activeSelf);
			Assert.Equal(descs[0].achievedDescription, ((UISysFontLabel)w("Starter_clear", "description")).text);
			// A partial row shows its percent and fills its icon to the same fraction: 30% gives
			// 0.3.
			Assert.Equal("30%", ((UILabel)w("clear_10", "percent")).text);
			Assert.Equal(0.3f, ((UIFilledSprite)w("clear_10", "icon")).fillAmount);
			// An achievement with no progress shows the undefined icon.
			Assert.Equal("achievement_undefined", ((UISprite)w("clear_20", "icon")).spriteName);
			// A hidden achievement shows no description and "?????" as its title.
			Assert.Equal("", ((UISysFontLabel)w("perfect_10", "description")).text);
			Assert.Contains(w("perfect_10", "icon").transform.parent.GetComponentsInChildren<UISysFontLabel>(), l => l.text == "?????");
			// Destroys the grid's parent so the list does not stay under scrollRoot for later
			// tests.
			UnityEngine.Object.Destroy(list.grid.transform.parent.gameObject);
		}

		[Fact]
		public void PopupScoreRowsColourTheTopThreeAndEndWithAMoreRowThatLoadsTheNextPage(){
			// Twelve of the local user's scores from today, on board "1".
			PlayerPrefsSerializer.Save("scores_1", Scores(Social.localUser.id, 12, i => 0));
			Platform.ShowPopupLeaderboardUI(true);
			Frames(2);
			try {
				var grid = ui.popupLBcntx.scrollRoot.GetComponentInChildren<UIGrid>().transform;
				Func<string, string, UIWidget> w = (r, n) => Child<UIWidget>(grid.Find(r).gameObject, n);
				// Finds a row's rank label by its text, which is the row id without leading zeros:
				// "00004" gives "4".
				Func<string, UIWidget> rank = r => grid.Find(r).GetComponentsInChildren<UILabel>().First(l => l.text == r.TrimStart('0'));
				// Ranks 1 to 3 get coloured backgrounds and rank text. From rank 4 on, the rank
				// text is white and the rank background is hidden.
				Assert.Equal((Color)new Color32(0x65, 0x50, 0x00, 0xff), w("00001", "bg_l").color);
				Assert.Equal((Color)new Color32(0xff, 0xDA, 0x39, 0xff), rank("00001").color);
				Assert.Equal((Color)new Color32(0xAD, 0x63, 0x18, 0xff), w("00003", "bg_r").color);
				Assert.Equal(Color.white, rank("00004").color);
				Assert.False(grid.Find("00004/rank_bg").gameObject.activeSelf);
				var more = grid.Find("2147483647");
				Assert.Equal("more", Child<UISysFontLabel>(more.gameObject, "__stringEntry__").text);
				// The "more" row calls OnLoadNextPage2. Clicking it loads the rest, up to rank 12,
				// and removes the row.
				Assert.Equal("OnLoadNextPage2", more.GetComponent<UIButtonMessage>().functionName);
				more.SendMessage("OnClick");
				Frames(2);
				Assert.NotNull(grid.Find("00012"));
				Assert.True(grid.Find("2147483647") == null);
				// The player's own row sits under myScoreRoot. Its name label calls
				// OnEditPopupPlayerName and it carries a name_edit child.
				var mine = ui.popupLBcntx.myScoreRoot.GetComponentInChildren<UIGrid>().transform.Find("00001");
				Assert.Equal("OnEditPopupPlayerName", mine.GetComponentInChildren<UISysFontLabel>().GetComponent<UIButtonMessage>().functionName);
				Assert.NotNull(mine.Find("name_edit"));
			} finally { Platform.ShowPopupLeaderboardUI(false); }
		}

		[Fact]
		public void ALandscapeGameIsTurnedToPortraitWhileThePanelIsUpAndBackAfterTabSwitches(){
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			try {
				// Opening the panel in landscape turns the screen to portrait. Closing it after a
				// tab switch brings back the landscape that was set before.
				ui.ShowAchievementUI(null);
				Frames(2);
				Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
				ui.gameObject.SendMessage("OnOpenLeaderboard", ui.gameObject);
				Frames(2);
				PlatformUI.Close();
				Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
			} finally {
				PlatformUI.Close();
				// Puts the screen back in portrait even if an assertion failed.
				Screen.orientation = ScreenOrientation.Portrait;
			}
		}

		[Fact]
		public void TheBatteryRowLightsFiveIconsAndCountsTheRest(){
			// Seven charges light all five icons and show "+2" for the two beyond five. At two
			// charges, the extra count is hidden.
			ui.UpdateBattery(7);
			var battery = ui.popupLBcntx.batteryRoot.transform;
			Assert.All("12345", c => Assert.Equal("rank_battery_on", battery.Find(c.ToString()).GetComponent<UISprite>().spriteName));
			Assert.True(ui.popupLBcntx.batteryExtCount.gameObject.activeSelf);
			Assert.Equal("+2", ui.popupLBcntx.batteryExtCount.text);
			ui.UpdateBattery(2);
			Assert.False(ui.popupLBcntx.batteryExtCount.gameObject.activeSelf);
		}

		[Fact]
		public void RenamingThePlayerOnScoreoidCutsTheNameTo16AndSavesItOnTheServer(){
			Platform.Info.socialPlatform = PriveLio.SocialPlatforms.PlatformID.Scoreoid;
			bool signedIn = false;
			const string cut = "Twenty character";
			// Signs in to Scoreoid. The assertion right after expects the callback to have run by
			// the time the call returns.
			Platform.InitSocialPlatform(false, ok => signedIn = ok);
			try {
				Assert.True(signedIn);
				Platform.ShowPopupLeaderboardUI(true);
				string before = Social.localUser.userName;
				ui.gameObject.SendMessage("OnEditPopupPlayerName", ui.gameObject);
				// Answering "no" to the name dialog leaves the name unchanged.
				Assert.True(DeviceDialog.Answer("no"));
				Assert.Equal(before, Social.localUser.userName);
				ui.gameObject.SendMessage("OnEditPopupPlayerName", ui.gameObject);
				// The name is 20 characters. Until the frames run, the label reads "Loading...".
				// The name is then cut to its first 16 characters, "Twenty character".
				Assert.True(DeviceDialog.Answer("Twenty characters!!!"));
				Assert.Equal("Loading...", ui.playerName.text);
				Frames(2);
				Assert.Equal(cut, Social.localUser.userName);
				Assert.Equal(cut, ui.popupLBcntx.localUserName.text);
				string saved = null;
				// The server keeps first_name as Base64 of the UTF-16 bytes of the name.
				API.getPlayer(Social.localUser.id, p => saved = (string)p["first_name"]);
				Assert.Equal(cut, System.Text.Encoding.Unicode.GetString(Convert.FromBase64String(saved)));
			} finally {
				Platform.ShowPopupLeaderboardUI(false);
				// Switches back to the PlayerPrefs platform and initialises it again, so later
				// tests do not use Scoreoid.
				Platform.Info.socialPlatform = PriveLio.SocialPlatforms.PlatformID.PlayerPrefs;
				Platform.InitSocialPlatform(false, null);
			}
		}
	}
}
