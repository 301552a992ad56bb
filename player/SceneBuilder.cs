using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using PriveLio;
using PriveLio.Extension;

namespace PriveLioPlayer {
	/// <summary>
	/// Builds the game's one scene as the scripts expect it: a root per scene and popup (inactive,
	/// handler on the root, camera in "cam"), the two overlays under "5.UIOverlay", and the objects
	/// that are always there (Director and the helpers), which start at once.
	/// </summary>
	static class SceneBuilder {
		public const int TimeAttackRows = 3;
		public static readonly string[] Popups = { "ClearPopup", "FillAlertPopup", "BoardSizePopup", "TimeAttackPopup",
			"TutorialPopup", "StorePopup", "StorePopupSolution" };
		public static readonly string[] Overlays = { "TopMenu", "PopupTopMenu" };
		public static readonly Dictionary<string, Part> Roots = new Dictionary<string, Part>();

		public static void Build(bool testScreen){
			Assets.Build();

			var p = Scene("LoadingScene", typeof(LoadingSceneHandler));
			var loading = (LoadingSceneHandler)p.Handler;
			loading.bgProgress = p.Sprite("bgProgress", "loading_bg").gameObject;
			var bar = p.Sprite("Progress", "loading_bar");
			bar.scale = new Vector3(0, 1, 1);
			loading.Progress = bar.gameObject;
			loading.title = p.Text("title").gameObject;
			Finish(p);

			Finish(Scene("IntroScene", typeof(IntroSceneHandler)));

			p = Scene("PackageScene", typeof(PackageSceneHandler));
			p.Text("TextMorePackages", null, p.Child("scroll/MorePackages"));
			Banner(p);
			Finish(p);
			// The More button sits under the last package (the handler places it there) and scrolls with the list.
			p.Child("scroll/MorePackages").transform.parent = p.Child("scrollView/itemRoot").transform;

			p = Scene("LevelScene", typeof(LevelSceneHandler));
			Place(p, "stageName", 0, 9.5f);
			Place(p, "parentScrollPages", 0, -8);
			Finish(p);

			p = Scene("PuzzlePlayScene", typeof(PuzzlePlaySceneHandler));
			var play = (PuzzlePlaySceneHandler)p.Handler;
			play.puzzleCtrl = Board(p);
			play.prefabs.recycleCoin = Recycler(Assets.Coin, null);
			play.clearHistory = p.Sprite("clearHistory", "icon_star").gameObject;
			var hint = p.Child("btn/btnHint");
			p.Add<HintCtrl>(hint);
			p.Add<AnimationController>(hint);
			play.mBtnHint = play.puzzleCtrl.mBtnHint = hint;
			var solution = p.Child("btn/btnSolution");
			p.Add<SolutionCtrl>(solution);
			play.coinTarget = p.Child("coin");
			p.Add<CoinCtrl>(play.coinTarget);
			foreach (var b in new[] { "Reload", "Prev", "Next" })
				p.Sprite("icon", "icon_" + b.ToLower(), p.Child("btn/groupBtnMoveLevel/btn" + b + "Level"));
			Place(p, "titleLabel", -5, 9.5f);
			Place(p, "clearHistory", 0, 9.5f);
			Place(p, "text", 5, 9.5f);
			Place(p, "coin", 0, 8);
			Finish(p);
			Retarget(hint, "OnBtnUseHint");
			Retarget(solution, "OnBtnUseSolution");

			p = Scene("MorePackageScene", typeof(MorePackageSceneHandler));
			Banner(p);
			var adFree = ShopItems("AdFree").FirstOrDefault();
			if (adFree != null) Iap(p, p.Child("ItemWidget"), adFree.id);
			Finish(p);

			p = Scene("TimeAttackScene", typeof(TimeAttackSceneHandler));
			var rows = new TimeAttackRecordCtrl[TimeAttackRows];
			for (int i = 0; i < rows.Length; i++){
				var go = p.Child("Row_" + (i + 1));
				go.transform.localPosition = new Vector3(0, 4 - 2.5f * i, 0);
				rows[i] = p.Add<TimeAttackRecordCtrl>(go);
				rows[i].btn = p.Button(go, p.root, "OnBtnTimeAttackPlay", new Vector3(12, 2, 0.2f));
				rows[i].textTitle = p.Text("textTitle", null, go);
				rows[i].textRecord = p.Text("textRecord", null, go);
				rows[i].textRecord.transform.localPosition = new Vector3(4, 0, 0);
			}
			((TimeAttackSceneHandler)p.Handler).timeAttackRecordCtrls = rows;
			Place(p, "ui", 0, 8);
			Finish(p, "OnBtnTimeAttackPlay");
			p.Child("ui/btnBoardSize").transform.localPosition = Vector3.zero;

			p = Scene("TimeAttackPlayScene", typeof(TimeAttackPlaySceneHandler));
			((TimeAttackPlaySceneHandler)p.Handler).puzzleCtrl = Board(p);
			Place(p, "textTime", 0, 9.5f);
			Place(p, "textClear", -5, 8);
			Place(p, "textMove", -1.7f, 8);
			Place(p, "textFlows", 1.7f, 8);
			Place(p, "textPipe", 5, 8);
			Finish(p);

			Finish(Scene("SettingScene", typeof(SettingSceneHandler)));
			Finish(Scene("AboutScene", typeof(AboutSceneHandler)));

			p = Popup("ClearPopup", typeof(ClearPopupHandler));
			p.Text("ui/title");
			p.Text("text", null, p.Child("ui/btnGoPackage"));
			Finish(p);

			p = Popup("FillAlertPopup", typeof(FillAlertPopupHandler));
			p.Text("text");
			Finish(p);

			p = Popup("BoardSizePopup", typeof(BoardSizePopupHandler));
			p.Sprite("bg");
			var sizes = new[] { "5x5", "6x6", "7x7", "8x8", "9x9" };
			var items = new BoardSizeItem[sizes.Length];
			for (int i = 0; i < sizes.Length; i++){
				var go = p.Child("ui/btnSizeItem/" + sizes[i]);
				go.transform.localPosition = new Vector3(0, 4 - 2 * i, 0);
				items[i] = p.Add<BoardSizeItem>(go);
				items[i].btn = p.Button(go, p.root, "OnBtnBoardSize", new Vector3(8, 1.6f, 0.2f));
				items[i].textBoardSize = p.Text("textBoardSize", sizes[i], go);
			}
			Part.Set(p.Handler, "btnBoardSize", items);
			Finish(p, "OnBtnBoardSize");

			p = Popup("TimeAttackPopup", typeof(TimeAttackPopupHandler));
			p.Text("ui/labelBest", "Best");
			p.Text("ui/labelClear", "Clear");
			Place(p, "ui/labelBest", 0, 2);
			Finish(p);

			p = Popup("TutorialPopup", typeof(TutorialPopupHandler));
			((TutorialPopupHandler)p.Handler).puzzleCtrl = Board(p);
			p.Sprite("bg");
			Place(p, "textTouch", 0, 8);
			Finish(p);

			Store("StorePopup", "Hint");
			Store("StorePopupSolution", "Solution");
			// MorePackageScene's AdFree widget buys through the store's OnBtnPurchase. A hidden popup takes no messages,
			// so the widget holds a StorePopupHandler of its own, counting hints on the store popup's counter.
			p = Roots["MorePackageScene"];
			var widget = p.Child("ItemWidget");
			var hints = Roots["StorePopup"].Child("ui/spriteHint/textHints").GetComponent<tk2dTextMesh>();
			Part.Set(p.Add<StorePopupHandler>(widget), "Form_ui_spriteHint_textHints", hints);
			p.Button(widget, widget, "OnBtnPurchase", new Vector3(12, 2, 0.2f));

			var overlay = new GameObject("5.UIOverlay");
			p = Root("TopMenu", typeof(TopMenuHandler), -2, 5, overlay);
			Finish(p);
			Place(p, "back", -5.5f, 10);
			Place(p, "store", 5.5f, 10);
			p = Root("PopupTopMenu", typeof(PopupTopMenuHandler), -6, 15, overlay);
			Finish(p);
			Place(p, "back", -5.5f, 10);
			Place(p, "closepopup", 5.5f, 10);

			Live("Main Camera", q => {
				var cam = q.Add<Camera>(q.root);
				q.root.tag = "MainCamera";
				cam.orthographicSize = 12;
				cam.depth = -10;
				cam.cullingMask = 1;
				q.root.transform.position = new Vector3(0, 0, -10);
			});
			Live("BG", q => q.Add<BGHandler>(q.root).prefabs.recycleBar = Recycler(Assets.Bar, q.root));
			// The crash reporter sits on the platform's object, to which its plugin answers InitComplete.
			Platform.Holder.SetActive(false);
			Live(new Part(Platform.Holder), q => q.Add<CrittercismHelper>(q.root).android = new CrittercismHelper.androidKey { appID = "crittercism-app-id" });
			Live("AdlibHelper", q => {
				var ad = q.Add<AdlibHelper>(q.root);
				ad.ADLIB_ID = new AdlibHelper.AdLibLocale { localeKeys = new[] {
					new AdlibHelper.AdLibLocale.LocalePair { locale = LocaleType.EN, key = AdId("adlib-key") } } };
				ad.ADAM_ID = AdId("adam-id");
				ad.ADCUBE_ID = AdId("adcube-id");
				ad.ADMOB_ID = AdId("admob-id");
				ad.ADMOB_INTERSTITIAL_ID = AdId("admob-interstitial-id");
				ad.CAULY_ID = AdId("cauly-id");
				ad.NAVER_ID = AdId("naver-id");
			});
			Live("DataMigration", q => q.Add<DataMigration>(q.root));
			Live("StoreProcessHandler", q => {
				q.Add<StoreProcessHandler>(q.root).MessageBlock = q.Child("MessageBlock");
				q.Add<UISprite>(q.Child("MessageBlock")).color = Color.clear;
				q.Add<UISysFontLabel>(q.Child("MessageBlock/msg"));
			});
			Live("Director", q => q.Add<Director>(q.root).buttonPressSound = Clip("button_press"));
			if (testScreen) Live("PlatformTest", q => q.Add<PlatformTest>(q.root));
			// The overlays are in the scene from the start, hidden until a screen shows them.
			foreach (var o in Overlays) global::Scene.ShowOverlay(o, false);
		}

		static Part Root(string name, Type handler, float z, float depth, GameObject parent = null){
			var p = Part.Root(name, handler, z, depth, parent);
			if (parent != null) p.root.tag = "_UIOverlay";
			Roots[name] = p;
			return p;
		}

		static Part Scene(string name, Type handler){ return Root(name, handler, 0, 0); }
		static Part Popup(string name, Type handler){ return Root(name, handler, -4, 10); }

		/// <summary>Fills the serialized fields, then gives every OnClick_/OnBtn method its button.</summary>
		static void Finish(Part p, params string[] skip){
			p.Fill();
			p.Buttons(skip);
			// A scroll view takes touches in front of its items; it hands taps on to their buttons.
			foreach (var sv in p.comps.OfType<ScrollView>().ToList()){
				var col = p.Add<BoxCollider>(sv.gameObject);
				col.center = new Vector3(0, 0, -0.5f);
				col.size = new Vector3(16, 16, 0.2f);
			}
		}

		/// <summary>An always-present object: built inactive, then started.</summary>
		static void Live(string name, Action<Part> build){ Live(Part.Top(name), build); }

		static void Live(Part p, Action<Part> build){
			build(p);
			p.Fill();
			p.root.SetActive(true);
		}

		/// <summary>An ad network id as the scene holds it (a placeholder: the Android one).</summary>
		static AdlibHelper.PlatformID AdId(string android){ return new AdlibHelper.PlatformID { Android = android }; }

		static void Place(Part p, string path, float x, float y){
			p.Child(path).transform.localPosition = new Vector3(x, y, 0);
		}

		static void Retarget(GameObject go, string message){
			var b = go.GetComponent<tk2dButton>();
			b.targetObject = go;
			b.messageName = message;
		}

		static void Banner(Part p){
			var go = p.Child("Banner");
			go.transform.localPosition = new Vector3(0, 8.5f, 0);
			p.Add<tk2dTextMesh>(go);
			p.Button(go, go, "GoStore", new Vector3(12, 1.4f, 0.2f));
			// The message lists as the scene holds them (Start reloads them from the strings).
			var b = p.Add<TextBannerHandler>(go);
			b.storeHintMessage = Locale.GetString("@IDM_HINT_BANNER").Split('|');
			b.storeMessage = new[] { Locale.GetString("@IDM_STORE_BANNER") };
			b.packageMessages = Locale.GetString("@IDM_PACKAGE_BANNER").Split('|');
		}

		/// <summary>Store popup: the hint count, the banner and a buy button per shop item giving itemId.</summary>
		static void Store(string name, string itemId){
			var p = Popup(name, typeof(StorePopupHandler));
			Banner(p);
			Place(p, "ui/spriteHint", 0, 7);
			int n = 0;
			foreach (var item in ShopItems(itemId)){
				var go = p.Child("ui/" + item.id);
				go.transform.localPosition = new Vector3(0, 4 - 2.5f * n++, 0);
				Iap(p, go, item.id);
				p.Button(go, p.root, "OnBtnPurchase", new Vector3(12, 2, 0.2f));
			}
			Finish(p, "OnBtnPurchase");
		}

		static void Iap(Part p, GameObject go, string shopId){
			var iap = p.Add<IAPInfo>(go);
			iap.shopId = shopId;
			iap.isCustom = true;
			p.Text("textLabel", null, go).transform.localPosition = new Vector3(-3, 0, 0);
			p.Text("sysFontLabel2", null, go).transform.localPosition = new Vector3(4, 0, 0);
		}

		/// <summary>Shop items of the platform configuration whose first reward is itemId.</summary>
		static IEnumerable<ShopItem> ShopItems(string itemId){
			return PlatformInfo.Instance.shopItems.Where(s => s.rewards != null && s.rewards.Length > 0 && s.rewards[0].itemId == itemId);
		}

		/// <summary>A puzzle board: PuzzleCtrl with its camera, item parent, cursor, sounds and recyclers.</summary>
		static PuzzleCtrl Board(Part p){
			var pc = p.Add<PuzzleCtrl>(p.Child("puzzleCtrl"));
			pc.viewCamera = p.cam;
			pc.parentItems = p.Child("parentItems", pc.gameObject);
			pc.currentPoint = p.Sprite("currentPoint", "cursor", pc.gameObject);
			p.Add<AudioSource>(pc.gameObject);
			pc.clipClear = Clip("clear");
			pc.clipBroken = Clip("broken");
			pc.clipConfirm = Clip("confirm");
			pc.clipConfirms = new[] { Clip("confirm_1"), Clip("confirm_2"), Clip("confirm_3"), Clip("confirm_4") };
			var r = pc.prefabs;
			var items = pc.parentItems;
			r.recycleCellNormal = Recycler(Assets.CellNormal, items);
			r.recycleCellBridge = Recycler(Assets.CellBridge, items);
			r.recycleCellBlock = Recycler(Assets.CellBlock, items);
			r.recycleCellBend = Recycler(Assets.CellBend, items);
			r.recycleCellCross = Recycler(Assets.CellCross, items);
			r.recycleHole = Recycler(Assets.Hole, items);
			r.recycleHoleDummy = Recycler(Assets.HoleDummy, items);
			r.recycleWindMill = Recycler(Assets.WindMill, items);
			// Edge lines are placed pre-scaled, so they live beside the scaled item parent.
			r.recycleEdgeLine = Recycler(Assets.EdgeLine, pc.gameObject);
			return pc;
		}

		/// <summary>An ObjectRecycler as the scene serializes it: its prefab and the parent of its copies.</summary>
		static ObjectRecycler Recycler(GameObject prefab, GameObject parent){
			var r = new ObjectRecycler();
			foreach (var f in typeof(ObjectRecycler).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)){
				if (f.FieldType == typeof(GameObject)) f.SetValue(r, f.Name.ToLower().Contains("parent") ? parent : prefab);
			}
			return r;
		}

		static AudioClip Clip(string name){
			var clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
			clip.name = name;
			return clip;
		}
	}
}
