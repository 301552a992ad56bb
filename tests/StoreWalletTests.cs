/*
 * Tests the store and wallet in two ways. StoreWalletTests run the Player and read prices,
 * purchases and restores from the transcript and playerprefs.json. StoreWalletInProcessTests build
 * one StoreProcessHandler in this process, then point each test at a fresh data folder and
 * re-initialise the platform. In-process tests mark paid items with
 * BillingStore.TestMarkPurchased, answer dialogs through DeviceDialog and advance frames with
 * EngineHost.Step. Classes in the "Game in process" collection share PRIVELIO_DATA and the game's
 * statics, so they run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using UncleBill = PriveLio.Store.UncleBill;

namespace PriveLio.Tests
{
	/// The store, the wallet and purchases, through the Player as it joins the game.
	public class StoreWalletTests
	{
		[Fact]
		public void ACoinPurchaseTakesThePriceOnlyWithEnoughCoinsAndBothSurviveARestart(){
			var run = new PlayerRun { Args = "--test-screen" };
			// Buying hint_coin with no coins raises the alert. After the gui command grants 1000
			// coins, the same buy costs 10, leaving 990 coins and one hint, and the level screen
			// shows both.
			var shows = run.Run("wait 3", "click PlayGame", "click store", "click hint_coin", "show", "answer yes",
				"gui Get GameMoney 1000", "click hint_coin", "show", "key Escape", "wait 1",
				"click Package_Starter", "click Level_1", "show").Split("> show");
			Assert.Contains("dialog: [Alert] Store | You do not have enough coins. | OK", shows[1]);
			Assert.Contains("textHints \"x0\"", shows[1]);
			Assert.Contains("hint_3/textLabel \"Buy 3 Hints\"", shows[1]);
			Assert.Contains("hint_3/sysFontLabel2 \"($0.99)\"", shows[1]);
			Assert.Contains("hint_coin/sysFontLabel2 \"(10)\"", shows[1]);
			Assert.Contains("textHints \"x1\"", shows[2]);
			Assert.Contains("coin/textMoney \"x990\"", shows[3]);
			Assert.Contains("btnHint/textHints \"1 x\"", shows[3]);

			// A second script on the same PlayerRun reads the saved balance and hint count back.
			var again = run.Run("wait 3", "click PlayGame", "click Package_Starter", "click Level_1", "show");
			Assert.Contains("coin/textMoney \"x990\"", again);
			Assert.Contains("btnHint/textHints \"1 x\"", again);
		}

		[Fact]
		public void MorePackagesListsWhatIsForSaleAndAnUnpaidPurchaseFails(){
			var run = new PlayerRun();
			// The down/drag/up at x 240 drags the list 600 pixels down before MorePackages is
			// clicked.
			var output = run.Run("wait 3", "click PlayGame", "down 240 150", "drag 240 750", "up 240 750", "wait 1", "click MorePackages", "show", "click Package_Bonus", "show", "wait 1", "show");
			// shows[1] holds the listing plus the failed billing for Package_Bonus. shows[2]
			// catches the Loading... block while it is up. shows[3], a second later, has the block
			// gone and the scene unchanged.
			var shows = output.Split("> show");
			Assert.DoesNotContain("Package_Starter", shows[1]);
			Assert.Contains("Package_Bonus/description \"10 levels, 6x6 to 7x7 ($0.99)\"", shows[1]);
			Assert.Contains("Package_all_packages/description \"Every package for sale ($1.49)\"", shows[1]);
			Assert.Contains("ItemWidget/sysFontLabel2 \"($1.99)\"", shows[1]);
			Assert.Contains("UncleBill.AskForBuy : privelio.bonus", shows[1]);
			Assert.Contains("purchase_fail", shows[1]);
			Assert.Contains("msg \"Loading...\"", shows[2]);
			Assert.DoesNotContain("[MessageBlock]", shows[3]);
			Assert.Contains("scene: MorePackageScene", shows[3]);
			Assert.Contains("Package_Bonus/description", shows[3]);
			// A failed purchase saves nothing for the package.
			Assert.DoesNotContain("Bonus", run.File("playerprefs.json"));
		}

		[Fact]
		public void RemoveAdsOnMorePackagesGoesToBillingAndAnUnpaidPurchaseFails(){
			var run = new PlayerRun();
			var output = run.Run("wait 3", "click PlayGame", "down 240 150", "drag 240 750", "up 240 750", "wait 1", "click MorePackages",
				"click ItemWidget", "wait 1");
			Assert.Contains("UncleBill.AskForBuy : privelio.adfree result : False", output);
			Assert.Contains("purchase_fail", output.Split("> click ItemWidget")[1]);
			Assert.DoesNotContain("AdFree", run.File("playerprefs.json"));
		}

		[Fact]
		public void RestoreWithNothingBoughtChangesNothingAndHidesTheButton(){
			var run = new PlayerRun();
			// Restoring with nothing bought still saves the done flag and hides the button.
			var shows = run.Run("wait 3", "click Setting", "click Restore", "show", "answer yes", "wait 1", "show").Split("> show");
			Assert.Contains("dialog: [Alert] Store | Do you want to restore your purchases? | OK/Cancel", shows[1]);
			Assert.Contains("btn/Restore", shows[1]);
			Assert.DoesNotContain("btn/Restore", shows[2]);
			var prefs = run.File("playerprefs.json");
			Assert.Contains("\"PriveLioPlatform.UncleBill.Restored\": 1", prefs);
			Assert.Contains("\"wallet_balance\": 0", prefs);
			Assert.DoesNotContain("AdFree", prefs);
		}
	}

	/// <summary>
	/// Classes in this collection never run in parallel with other tests, because they replace
	/// process-wide statics and environment.
	/// </summary>
	[CollectionDefinition("Game in process", DisableParallelization = true)]
	public class GameInProcess { }

	/// Rules the Player can't reach: a purchase that succeeds (only a test's own call to the billing stand-in
	/// makes one), the wallet's arithmetic and the shop configuration. The platform and the wallet are loaded
	/// here in the test process, over a data folder of its own.
	[Collection("Game in process")]
	public class StoreWalletInProcessTests
	{
		static readonly StoreProcessHandler store;

		/// <summary>
		/// The object stays inactive until MessageBlock and its msg label are attached, so the
		/// handler's Awake finds them in place.
		/// </summary>
		static StoreWalletInProcessTests(){
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", Path.Combine(Path.GetTempPath(), "privelio-test-" + Guid.NewGuid().ToString("N")));
			var go = new GameObject("StoreProcessHandler");
			go.SetActive(false);
			store = go.AddComponent<StoreProcessHandler>();
			store.MessageBlock = new GameObject("MessageBlock");
			store.MessageBlock.transform.parent = go.transform;
			store.MessageBlock.AddComponent<UISprite>().color = Color.clear;
			var msg = new GameObject("msg");
			msg.transform.parent = store.MessageBlock.transform;
			msg.AddComponent<UISysFontLabel>();
			go.SetActive(true);
		}

		/// Every test starts from an empty wallet, as after a fresh install.
		public StoreWalletInProcessTests(){
			// new PlayerRun() is used only for its DataDir. Restart then reloads the wallet from
			// that folder. buyCallback is cleared so an earlier test's handler is not called.
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", new PlayerRun().DataDir);
			Restart();
			store.buyCallback = null;
		}

		/// <summary>
		/// Re-initialising the platform reloads saved state from the current PRIVELIO_DATA. The
		/// tests use this as an app restart.
		/// </summary>
		static void Restart(){ Platform.InitSocialPlatform(true, null); }
		// the game calls Refund on the wallet instance only (Wallet holds it)
		static WalletInstance Instance => (WalletInstance)typeof(Wallet).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		static ShopItem Shop(string id){ return Platform.Info.GetShopItemByID(id); }
		/// <summary>
		/// A throwaway item with one reward. A count of -1 is used below to make an item infinite.
		/// </summary>
		static ShopItem Rewarding(string itemId, int count){
			return new ShopItem { id = "test", rewards = new[] { new ShopItem.Package { itemId = itemId, count = count } } };
		}

		[Fact]
		public void WalletCountsNeverGoBelowZeroInfiniteItemsStayAndEventsTellTheChange(){
			var events = new List<string>();
			// Logged as id plus offset, for example "Hint-5". The offset is the requested change,
			// not the resulting count.
			Action<InventoryItem, int> onItem = (item, offset) => events.Add(item.id + offset);
			Action<int> onCoin = offset => events.Add("coin" + offset);
			Wallet.itemChangedCallback += onItem;
			Wallet.coinCallback += onCoin;
			try {
				Assert.False(Wallet.Use("Hint", 1));
				Assert.False(Wallet.Use("NoSuchItem", 1));
				Wallet.Gain("Hint", 2);
				// Using 5 of 2 succeeds, logs -5 and leaves 0. Refunds clamp the same way for
				// items and for coins.
				Assert.True(Wallet.Use("Hint", 5));
				Assert.Equal(0, Wallet.GetItemCount("Hint"));
				Wallet.Gain(Shop("hint_3"));
				Instance.Refund(Rewarding("Hint", 5));
				Assert.Equal(0, Wallet.GetItemCount("Hint"));
				Wallet.GainGameMoney(4);
				Instance.Refund(Rewarding(ShopItem.Package.coinId, 10));
				Assert.Equal(0, Wallet.balance);
				// In order: +2, -5 (count 0), +3 from hint_3, -5 refund (count 0), +4 coins, -10
				// coins (balance 0).
				Assert.Equal(new[] { "Hint2", "Hint-5", "Hint3", "Hint-5", "coin4", "coin-10" }, events);

				// A reward count of -1 makes Hint infinite. Later gains and uses leave it
				// infinite, until refunding an infinite reward brings the count back to 0.
				Wallet.Gain(Rewarding("Hint", -1));
				Wallet.Gain("Hint", 3);
				Assert.True(Wallet.Use("Hint", 1));
				Assert.True(Wallet.Get("Hint").IsInfinite);
				Instance.Refund(Rewarding("Hint", -1));
				Assert.Equal(0, Wallet.GetItemCount("Hint"));
			} finally {
				Wallet.itemChangedCallback -= onItem;
				Wallet.coinCallback -= onCoin;
			}
		}

		[Fact]
		public void ShopItemsImportFromTheConfigurationWithThePriceColumnOfTheStore(){
			var hints = Shop("hint_3");
			Assert.Equal(ShopItem.Type.Cash, hints.type);
			Assert.True(hints.consumable && hints.showCount);
			Assert.Equal("3 Hints", (string)hints.name);
			Assert.Equal("Hint", hints.rewards.Single().itemId);
			Assert.Equal(3, hints.rewards[0].count);
			Assert.True(Shop("hint_coin").IsCoinPrice());
			Assert.Equal("10", Shop("hint_coin").GetPrice());
			Assert.Same(Shop("shop_bonus"), Platform.Info.GetShopItemByPriceID("privelio.bonus"));
			var info = Platform.Info;
			// The store type is shared process state, so finally restores it. Each store type
			// reads its own price column: "$0.99" for the default and the last type, "1,100" for
			// the middle one.
			var google = info.storeType;
			try {
				Assert.Equal("$0.99", hints.GetPrice());
				info.storeType = PlatformInfo.StoreType.Tstore;
				Assert.Equal("1,100", hints.GetPrice());
				info.storeType = PlatformInfo.StoreType.OllehStore;
				Assert.Equal("$0.99", hints.GetPrice());
				Assert.Equal("privelio.hint3", hints.GetPriceID());
			} finally {
				info.storeType = google;
			}
		}

		[Fact]
		public void ACustomPriceLabelForACoinItemNeedsOnlyTheLabelItShows(){
			// Only sysFontLabel2 is wired. One frame later it holds the coin price in parentheses.
			var go = new GameObject("hint_coin");
			var iap = go.AddComponent<IAPInfo>();
			iap.shopId = "hint_coin";
			iap.isCustom = true;
			iap.sysFontLabel2 = new GameObject("sysFontLabel2").AddComponent<tk2dTextMesh>();
			EngineHost.Step(1 / 60f);
			Assert.Equal("(10)", iap.sysFontLabel2.text);
			UnityEngine.Object.Destroy(go);
		}

		[Fact]
		public void TheWalletIsRichAndAPackageNoLongerForSaleOnlyWhileItHoldsANonConsumable(){
			// A consumable pack does not make the wallet rich. AdFree, a non-consumable, does, and
			// it also stops being sellable. Refunding it undoes both.
			Wallet.Gain(Shop("hint_10"));
			Assert.False(UncleBill.IsRich);
			Assert.True(Shop("AdFree").IsSellable);
			Wallet.Gain(Shop("AdFree"));
			Assert.True(UncleBill.IsRich);
			Assert.False(Shop("AdFree").IsSellable);
			Instance.Refund(Shop("AdFree"));
			Assert.False(UncleBill.IsRich);
		}

		[Fact]
		public void TheBannerShowsAtStartAndGoesOnceAdFreeIsBought(){
			var run = new PlayerRun();
			// A plain Player start: the ad module initialises with its key and app ids, then shows
			// a bottom banner.
			var output = run.Run("wait 3").Replace("\r", "");
			Assert.Matches("\\[AdlibBind\\] Init key adlib-key app ids \\{.*\"ADMOB\":\"admob-id\".*\\}\n(.*\n)*\\[AdlibBind\\] banner shown at the bottom", output);

			// The same data folder is loaded here, so the AdFree bought below is what the next
			// Player start reads.
			Environment.SetEnvironmentVariable("PRIVELIO_DATA", run.DataDir);
			Restart();
			var ads = new GameObject("AdlibHelper");
			ads.SetActive(false);
			ads.AddComponent<AdlibHelper>().LoadFromString(AdsCrashRestTests.Keys("k"));
			ads.SetActive(true);
			var go = new GameObject("LoadingScene");
			go.SetActive(false);
			var screen = go.AddComponent<LoadingSceneHandler>();
			var logs = new List<string>();
			// Collects every log message so the banner lines can be checked.
			Application.RegisterLogCallback((m, s, t) => logs.Add(m));
			try {
				EngineHost.Step(1 / 60f);
				screen.OnEnterScene(null);
				AdlibHelper.createBanner();
				Wallet.Gain(Shop("hint_3"));
				// A consumable purchase leaves the banner up.
				Assert.DoesNotContain("[AdlibBind] banner removed", logs);
				// AdFree is marked paid, so ProcessBuyItem completes it. 30 frames let the
				// purchase finish and the banner go.
				BillingStore.TestMarkPurchased("privelio.adfree");
				store.ProcessBuyItem(Shop("AdFree"), false, Vector3.zero);
				for (int i = 0; i < 30; i++) EngineHost.Step(1 / 60f);
				Assert.Equal("[AdlibBind] banner removed", logs.Last(l => l.StartsWith("[AdlibBind]")));
			} finally {
				Application.RegisterLogCallback(null);
				screen.OnLeaveScene();
				UnityEngine.Object.Destroy(go);
				UnityEngine.Object.Destroy(ads);
			}

			// The next start reads the saved AdFree and shows no banner.
			output = run.Run("wait 3");
			Assert.Contains("[AdlibBind] Init key adlib-key", output);
			Assert.DoesNotContain("[AdlibBind] banner shown", output);
		}

		[Fact]
		public void APaidPurchaseTheStoreConfirmsAddsTheRewardsSavesAndCallsBackOnce(){
			int calls = 0;
			store.buyCallback = back => { if (back) calls++; };
			BillingStore.TestMarkPurchased("privelio.bonus");
			// Only the bonus price id is marked paid, so the master pack gives no callback and no
			// reward.
			store.ProcessBuyItem(Shop("shop_master"), true, Vector3.zero);
			Assert.Equal(0, calls);
			Assert.Equal(0, Wallet.GetItemCount("Master"));

			store.ProcessBuyItem(Shop("shop_bonus"), true, Vector3.zero);
			// The Loading... block is up as soon as the buy starts. 30 frames later it is hidden
			// and the callback has run once.
			Assert.True(store.MessageBlock.activeInHierarchy);
			Assert.Equal("Loading...", store.MessageBlock.GetComponentInChildren<UISysFontLabel>().text);
			for (int i = 0; i < 30; i++) EngineHost.Step(1 / 60f);
			Assert.False(store.MessageBlock.activeInHierarchy);
			Assert.Equal(1, calls);
			// A second buy of the same package calls back no more.
			store.ProcessBuyItem(Shop("shop_bonus"), true, Vector3.zero);
			Assert.Equal(1, calls);

			// After the restart, the saved Bonus is back and makes the wallet rich.
			Restart();
			Assert.Equal(1, Wallet.GetItemCount("Bonus"));
			Assert.True(UncleBill.IsRich);
		}

		[Fact]
		public void TstoreAsksBeforeBuyingAndNoBuysNothing(){
			var info = Platform.Info;
			var google = info.storeType;
			// This store type asks first and quotes its own price. No buys nothing; yes adds the
			// ten hints with no frame stepped.
			info.storeType = PlatformInfo.StoreType.Tstore;
			try {
				BillingStore.TestMarkPurchased("privelio.hint10");
				store.ProcessBuyItem(Shop("hint_10"), false, Vector3.zero);
				Assert.Equal("[Alert] Store | Do you want to buy 10 Hints for 2,200? | OK/Cancel", DeviceDialog.Current);
				DeviceDialog.Answer("no");
				Assert.Equal(0, Wallet.GetItemCount("Hint"));
				store.ProcessBuyItem(Shop("hint_10"), false, Vector3.zero);
				DeviceDialog.Answer("yes");
				Assert.Equal(10, Wallet.GetItemCount("Hint"));
			} finally {
				info.storeType = google;
			}
		}

		public class ActionTarget : MonoBehaviour {
			public ShopItem got;
			/// <summary>
			/// Private, and reached only by its name through the item's price.
			/// </summary>
			void Grant(ShopItem item){ got = item; }
		}

		[Fact]
		public void AnActionItemSendsItsMessageWithItselfToItsTarget(){
			var target = new GameObject("ActionTargetForStoreTests").AddComponent<ActionTarget>();
			// For an Action item, the price's name is the target object's name and its priceID is
			// the message, sent with the item itself.
			var item = new ShopItem { id = "act", type = ShopItem.Type.Action, consumable = true,
				prices = new[] { new Price { name = "ActionTargetForStoreTests", priceID = "Grant" } } };
			store.ProcessBuyItem(item, false, Vector3.zero);
			Assert.Same(item, target.got);
			UnityEngine.Object.Destroy(target.gameObject);
		}

		[Fact]
		public void RestoreAddsBackOnlyLostNonConsumablesOnceSavesThemAndHidesTheButton(){
			BillingStore.TestMarkPurchased("privelio.adfree");
			BillingStore.TestMarkPurchased("privelio.solution3");
			var button = new GameObject("btnRestore");
			// Restoring twice adds AdFree back exactly once and never adds Solution, even though
			// both were marked paid.
			for (int i = 0; i < 2; i++){
				store.ProcessRestoreAllPurchases(button, Vector3.zero);
				Assert.True(DeviceDialog.Answer("yes"));
				Assert.Equal(1, Wallet.GetItemCount("AdFree"));
				Assert.Equal(0, Wallet.GetItemCount("Solution"));
			}
			// The button handed to the restore is hidden, and the done flag and AdFree survive a
			// restart.
			Assert.False(button.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("PriveLioPlatform.UncleBill.Restored"));
			Restart();
			Assert.Equal(1, Wallet.GetItemCount("AdFree"));
			UnityEngine.Object.Destroy(button);
		}
	}
}
