/*
 * Builds every prefab the game loads at run time and hands each to EngineHost, so Build must run
 * before anything instantiates them. Board pieces go through Make, which leaves the root inactive,
 * turns it into an asset through EngineHost.MakeAsset and keeps it in a static field for the
 * recyclers. Widgets and the NGUI screens go through Register, which files the root under a load
 * path instead. Each build lambda adds the components it needs, and in most cases then calls
 * Part.Fill to create children for the serialized fields that are still empty. Anything a lambda
 * sets before Fill survives, because Fill only touches null fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PriveLioPlayer {
	/// <summary>
	/// The game's prefabs: board pieces for the ObjectRecyclers, the widgets Widget.Create loads
	/// ("Widget/&lt;TypeName&gt;") and the NGUI platform screens PlatformUI.LoadPrefab loads.
	/// </summary>
	static class Assets {
		/// <summary>
		/// Both the platform screen root and its camera sit on this layer, and the camera's culling
		/// mask 1 &lt;&lt; 8 = 256 draws nothing else.
		/// </summary>
		public const int UiLayer = 8;
		public static GameObject CellNormal, CellBridge, CellBlock, CellBend, CellCross, Hole, HoleDummy, WindMill, EdgeLine, Coin, Bar;

		public static void Build(){
			CellNormal = MakeCell("CellNormal", Cell.eType.NORMAL, null);
			CellBridge = MakeCell("CellBridge", Cell.eType.BRIDGE, "bridge");
			CellBlock = MakeCell("CellBlock", Cell.eType.BLOCK, "block");
			CellBend = MakeCell("CellBend", Cell.eType.BEND, "bend");
			CellCross = MakeCell("CellCross", Cell.eType.CROSS, "cross");
			// The sprite name is set after Fill because Fill is what creates holeSprite, and
			// Part.Add names a new tk2dSprite after its object.
			Hole = Make("Hole", p => { p.Add<FlowHole>(p.root); p.Fill(); p.root.GetComponent<FlowHole>().holeSprite.spriteName = "hole"; });
			HoleDummy = Make("HoleDummy", p => {
				p.Add<FlowHole>(p.root);
				p.Add<FlowHoleDummy>(p.root);
				p.Fill();
				p.root.GetComponent<FlowHole>().holeSprite.spriteName = "hole_dummy";
			});
			// The four blade sprites piece0 to piece3 are created explicitly and share one sprite
			// name; this prefab gets no Fill pass.
			WindMill = Make("WindMill", p => {
				var w = p.Add<WindMill>(p.root);
				w.listSprite = new List<tk2dSprite>();
				for (int i = 0; i < 4; i++) w.listSprite.Add(p.Sprite("piece" + i, "128circle_1piece"));
			});
			EdgeLine = Make("EdgeLine", p => { p.Add<PlaneMeshObject>(p.root); p.Fill(); });
			// Part.Add would name the sprite "Coin" after its object, so the assignment overrides
			// that with the atlas name.
			Coin = Make("Coin", p => p.Add<tk2dSprite>(p.root).spriteName = "coin");
			Bar = Make("Bar", p => p.Add<tk2dSprite>(p.root).spriteName = "bg_bar");

			// The widget's own root is the button and the message target, with a 2 × 2 collider.
			Register("Widget/StageWidgetHandler", "StageWidget", p => {
				var h = p.Add<StageWidgetHandler>(p.root);
				p.Button(p.root, p.root, "OnClick_Self", new Vector3(2, 2, 0.2f));
				p.Fill();
				// Part.Get reads the handler fields by name, so it only works after Fill has
				// created the locked and solution sprites.
				Part.Get<tk2dSprite>(h, "locked").spriteName = "icon_lock";
				Part.Get<tk2dSprite>(h, "solution").spriteName = "icon_solution";
			});
			Register("Widget/PackageWidgetHandler", "PackageWidget", p => {
				p.Add<PackageWidgetHandler>(p.root);
				p.Button(p.root, p.root, "OnClick_Self", new Vector3(12, 1.8f, 0.2f));
				p.Add<ColorButton>(p.root);
				p.Add<tk2dSprite>(p.root).spriteName = "package_bg";
				// Part.Child finds existing children by name, so if Fill later looks for objects
				// with these names it reuses them and keeps these positions.
				p.Child("packageName").transform.localPosition = new Vector3(-5, 0.4f, 0);
				p.Child("score").transform.localPosition = new Vector3(5, 0.4f, 0);
				p.Child("description").transform.localPosition = new Vector3(-5, -0.4f, 0);
				p.Fill();
			});
			Register("Widget/PageCommentWidgetHandler", "PageCommentWidget", p => {
				p.Add<PageCommentWidgetHandler>(p.root);
				p.Add<tk2dTextMesh>(p.root);
				p.Fill();
			});
			Register("Widget/DotWidgetHandler", "DotWidget", p => {
				p.Add<DotWidgetHandler>(p.root);
				p.Add<tk2dSprite>(p.root).spriteName = "dot";
				p.Fill();
			});
			// There is no Fill here, and Fill would skip these NGUI components anyway because it
			// only visits components from the game assembly.
			Register("gridList", "gridList", p => {
				p.Add(p.Child("grid"), typeof(UIGrid));
				p.Add(p.Child("inner"), typeof(UISlicedSprite));
				p.Add(p.Child("outer"), typeof(UISlicedSprite));
			});
			Register("platformConfig/platformGameAtlas", "platformGameAtlas", p => p.Add(p.root, typeof(UIAtlas)));
			Register("PlatformUI", "PlatformUI", BuildPlatformUI);
		}

		/// <summary>
		/// The part's root stays inactive, as Part.Top leaves it, until EngineHost makes it an
		/// asset.
		/// </summary>
		static GameObject Make(string name, Action<Part> build){
			var p = Part.Top(name);
			build(p);
			EngineHost.MakeAsset(p.root);
			return p.root;
		}

		/// <summary>
		/// Same as Make, but the prefab is registered under a load path and is not returned.
		/// </summary>
		static void Register(string path, string name, Action<Part> build){
			var p = Part.Top(name);
			build(p);
			EngineHost.RegisterPrefab(path, p.root);
		}

		/// <summary>A board cell: 4 path sprites (left right up down), 4 bends, centre circle, background.</summary>
		static GameObject MakeCell(string name, Cell.eType type, string mark){
			// A BLOCK cell gets only its background and its mark sprite; the other types also get
			// path sprites, bend sprites and a centre circle. Fill runs last, so these explicit
			// fields are kept.
			return Make(name, p => {
				var c = p.Add<Cell>(p.root);
				c.type = type;
				c.bg = p.Add<PlaneMeshObject>(p.Child("bg"));
				if (mark != null) p.Sprite(mark);
				if (type != Cell.eType.BLOCK){
					c.pathSprites = Sprites(p, "path", "path", "Left", "Right", "Up", "Down");
					c.bendSprites = Sprites(p, "bend", "bend", "LeftUp", "LeftDown", "RightUp", "RightDown");
					c.centerCircle = p.Sprite("center", "circle");
				}
				p.Fill();
			});
		}

		/// <summary>
		/// Child names are the prefix followed by each name, for example "pathLeft". All of them
		/// share one sprite name, and the array keeps the order of names.
		/// </summary>
		static tk2dSprite[] Sprites(Part p, string prefix, string spriteName, params string[] names){
			return Array.ConvertAll(names, n => p.Sprite(prefix + n, spriteName));
		}

		/// <summary>
		/// The NGUI platform screens (achievements, leaderboards, store, popup leaderboard). Children
		/// are placed where PlatformUI's Find calls and parent look-ups expect them; the rest of its
		/// fields are filled under the root. Buttons are UIButtonMessages to PlatformUI.
		/// </summary>
		static void BuildPlatformUI(Part p){
			// p.cam is set here so that Fill, which assigns p.cam to any empty Camera field, wires
			// PlatformUI to this UI camera.
			p.root.layer = UiLayer;
			p.Add<UIPanel>(p.root);
			var ui = p.Add<PlatformUI>(p.root);
			p.cam = p.Add<Camera>(p.Child("Camera"));
			p.cam.gameObject.layer = UiLayer;
			p.cam.cullingMask = 1 << UiLayer;
			p.cam.depth = 100;
			p.cam.orthographicSize = 1;
			p.Add(p.cam.gameObject, typeof(UICamera));

			ui.titleIcon = p.Add<UISprite>(p.Child("Common/titleIcon"));
			ui.title = p.Add<UISysFontLabel>(p.Child("Common/title"));
			Msg(p, "Common/btnClose", "OnClose");

			ui.achLeaderRoot = p.Child("achLeaderRoot");
			ui.playerNameEdit = p.Add<UIButton>(Msg(p, "achLeaderRoot/playerNameEdit", "OnEditPlayerName"));
			// The label is a child named btnAchieve under the tab's button object, not directly
			// under the root.
			ui.btnAchieve = p.Add<UISysFontLabel>(p.Child("btnAchieve", Msg(p, "achLeaderRoot/tabAchievement", "OnOpenAchievement")));
			ui.btnAchieveBack = p.Add<UISprite>(p.Child("achLeaderRoot/tabAchievement/btnAchieveBack"));
			ui.btnLeaderboard = p.Add<UISysFontLabel>(p.Child("btnLeaderboard", Msg(p, "achLeaderRoot/tabLeaderboard", "OnOpenLeaderboard")));
			ui.btnLeaderboardBack = p.Add<UISprite>(p.Child("achLeaderRoot/tabLeaderboard/btnLeaderboardBack"));
			ui.btnBack = p.Add<UIButton>(Msg(p, "achLeaderRoot/btnBack", "OnLeaderboardBack"));
			ui.lb_topMenu = p.Child("achLeaderRoot/lb_topMenu").transform;
			ui.lb_today = p.Add<UISysFontLabel>(p.Child("achLeaderRoot/lb_topMenu/lb_today"));
			ui.lb_thisWeek = p.Add<UISysFontLabel>(p.Child("achLeaderRoot/lb_topMenu/lb_thisWeek"));
			ui.lb_allTime = p.Add<UISysFontLabel>(p.Child("achLeaderRoot/lb_topMenu/lb_allTime"));
			// Each of the three range tabs, Today, Week and AllTime, sends the same
			// OnLeaderboardRange message.
			foreach (var scope in new[] { "Today", "Week", "AllTime" })
				p.Add(Msg(p, "achLeaderRoot/lb_topMenu/" + scope, "OnLeaderboardRange"), typeof(UISlicedSprite));
			ui.scrollPanel = p.Add<UIPanel>(p.Child("achLeaderRoot/scrollPanel"));
			p.Add<UIDraggablePanel>(ui.scrollPanel.gameObject);
			ui.scrollRoot = p.Child("achLeaderRoot/scrollPanel/scrollRoot");

			ui.storeRoot = p.Child("storeRoot");
			ui.store_tab_item = p.Add<UISprite>(p.Child("store_tab_item", Msg(p, "storeRoot/tabItem", "OnShopItem")));
			ui.store_tab_money = p.Add<UISprite>(p.Child("store_tab_money", Msg(p, "storeRoot/tabMoney", "OnShopMoney")));
			ui.store_tab_reward = p.Add<UISprite>(p.Child("store_tab_reward", Msg(p, "storeRoot/tabReward", "OnShopReward")));
			ui.store_invenPanel = p.Add<UIPanel>(p.Child("storeRoot/store_invenPanel"));
			p.Add<UIDraggablePanel>(ui.store_invenPanel.gameObject);
			ui.store_shopItemPanel = p.Add<UIPanel>(p.Child("storeRoot/store_shopItemPanel"));
			p.Add<UIDraggablePanel>(ui.store_shopItemPanel.gameObject);
			ui.store_left = p.Child("storeRoot/store_left");
			ui.store_right = p.Child("storeRoot/store_right");
			p.Child("storeRoot/topLeft").transform.localPosition = new Vector3(-300, 0, 0);
			p.Child("storeRoot/topRight").transform.localPosition = new Vector3(300, 0, 0);
			ui.store_Popup = p.Child("storeRoot/store_Popup");
			// This only creates the object at that path; nothing keeps a reference to it.
			p.Child("storeRoot/store_Popup/flip/popup");
			p.Add<UISysFontLabel>(p.Child("storeRoot/store_Popup/name"));
			p.Add<UISysFontLabel>(p.Child("storeRoot/store_Popup/desc"));
			Msg(p, "storeRoot/store_Popup/close", "OnCloseStorePopup");
			ui.btnRestore = Msg(p, "storeRoot/btnRestore", "OnRestoreAllPurchases");
			// The coin balance shows only while the store sells coins.
			ui.coinInventory = p.Child("storeRoot/coinInventory");
			ui.store_inventoryMoney = p.Add<UILabel>(p.Child("store_inventoryMoney", ui.coinInventory));
			ui.store_inventoryMoneyIcon = p.Add<UISprite>(p.Child("store_inventoryMoneyIcon", ui.coinInventory));

			ui.MessageBlock = p.Child("MessageBlock");
			p.Add<UISprite>(ui.MessageBlock);
			p.Add<UISysFontLabel>(p.Child("MessageBlock/msg"));

			var lb = ui.popupLBcntx = new PlatformUI.PopupLBContext();
			lb.popupLBroot = p.Child("popupLB");
			lb.scrollRoot = p.Child("popupLB/scrollRoot");
			lb.myScoreRoot = p.Child("popupLB/myScoreRoot");
			// The player's own score row starts 1000 units below the centre.
			lb.myScoreRoot.transform.localPosition = new Vector3(0, -1000, 0);
			lb.batteryRoot = p.Child("popupLB/battery");
			// These are battery cells named "1" to "5".
			for (int i = 1; i <= 5; i++) p.Add<UISprite>(p.Child("popupLB/battery/" + i));
			lb.batteryTime = p.Add<UILabel>(p.Child("popupLB/battery/time"));
			lb.batteryExtCount = p.Add<UILabel>(p.Child("popupLB/battery/extCount"));
			lb.lb_today = p.Add<UISysFontLabel>(p.Child("popupLB/range/lb_today"));
			lb.lb_thisWeek = p.Add<UISysFontLabel>(p.Child("popupLB/range/lb_thisWeek"));
			lb.lb_allTime = p.Add<UISysFontLabel>(p.Child("popupLB/range/lb_allTime"));
			foreach (var scope in new[] { "Today", "Week", "AllTime" })
				p.Add(Msg(p, "popupLB/range/" + scope, "OnLeaderboardRange2"), typeof(UISprite));
			lb.localUserName = p.Add<UISysFontLabel>(p.Child("popupLB/localUserName"));
			Msg(p, "popupLB/btnStore", "OnStore");
			// The store's and the achievement/leaderboard screen's own labels go under their roots.
			var under = new[] { "gameIcon", "gameName", "gameNameSub", "playerName", "lb_message" };
			// Any public PlatformUI field still null is created here. A name starting with
			// "store_" goes under storeRoot/, a name in the under list goes under achLeaderRoot/,
			// and each gets a component of the field's type. Fields assigned above are skipped,
			// and the rest are left to Fill, which places them under the root.
			foreach (var f in typeof(PlatformUI).GetFields()){
				string dir = f.Name.StartsWith("store_") ? "storeRoot/" : under.Contains(f.Name) ? "achLeaderRoot/" : null;
				if (dir != null && f.GetValue(ui) == null) f.SetValue(ui, p.Add(p.Child(dir + f.Name), f.FieldType));
			}
			p.Fill();
		}

		/// <summary>An NGUI button: UIButtonMessage calling PlatformUI's method, with a collider.</summary>
		static GameObject Msg(Part p, string path, string function){
			// The object at path is found or created, and then gets a UIButtonMessage aimed at the
			// root, where PlatformUI sits. It also gets a 100 × 60 collider. The object is
			// returned so that callers can add their own widget to it.
			var go = p.Child(path);
			var m = p.Add<UIButtonMessage>(go);
			m.target = p.root;
			m.functionName = function;
			p.Add<BoxCollider>(go).size = new Vector3(100, 60, 1);
			return go;
		}
	}
}
