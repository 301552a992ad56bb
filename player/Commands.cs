using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PriveLioPlayer {
	/// <summary>
	/// The Player's commands (the stand-in for the touch screen and the device), one per line.
	/// Objects are looked up on the screen only: the PlatformUI screen, the open popup and
	/// PopupTopMenu, TopMenu, then the current scene, in that order (topmost first).
	/// </summary>
	static class Commands {
		const float Dt = 1f / 60f;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly Type[] shown = { typeof(tk2dTextMesh), typeof(tk2dSprite), typeof(tk2dBaseSprite), typeof(UISysFontLabel),
			typeof(UILabel), typeof(UISprite), typeof(UISlicedSprite), typeof(UIFilledSprite), typeof(PlaneMeshObject) };

		class Section { public string name; public GameObject go; public Camera cam; }

		/// <summary>Runs one command line; false when the Player should end.</summary>
		public static bool Run(string line){
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			switch (cmd){
			case "wait": Frames(Math.Max(1, (int)Math.Round(float.Parse(arg, Inv) * 60))); break;
			case "click": Click(arg); break;
			case "down": case "drag": case "up": Touch(cmd, arg); break;
			case "key":
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				Frames(2);
				Settle();
				break;
			case "answer":
				if (!DeviceDialog.Answer(arg)) Console.WriteLine("no dialog is open");
				Frames(1);
				Settle();
				break;
			case "gui":
				EngineHost.PressGuiButton(arg);
				Frames(1);
				Settle();
				break;
			case "show": Show(); Frames(1); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + cmd); Frames(1); break;
			}
			return !EngineHost.QuitRequested;
		}

		static void Frames(int n){
			for (int i = 0; i < n && !EngineHost.QuitRequested; i++) EngineHost.Step(Dt);
		}

		/// <summary>Lets a scene change that the command started finish (at most 10 s).</summary>
		static void Settle(){
			for (int i = 0; i < 600 && Scene.IsCurtain() && !EngineHost.QuitRequested; i++) EngineHost.Step(Dt);
		}

		/// <summary>Taps the button: a tk2dButton is touched down and up at its screen position, an NGUI button gets OnClick.</summary>
		static void Click(string name){
			Section s;
			var go = Find(name, g => g.GetComponent<tk2dButton>() != null || g.GetComponent<UIButtonMessage>() != null, out s);
			var btn = go != null ? go.GetComponent<tk2dButton>() : null;
			if (go == null) Console.WriteLine("no button on screen: " + name);
			else if (btn != null && !btn.enabled) Console.WriteLine("button is disabled: " + name);
			else if (btn != null){
				var pos = ScreenPos(go, s);
				EngineHost.SetMouse(pos, true);
				Frames(1);
				EngineHost.SetMouse(pos, false);
			}
			else go.SendMessage("OnClick");
			Frames(go != null ? 10 : 1);
			Settle();
		}

		/// <summary>down/drag/up at screen pixels "X Y" or at an object's screen position.</summary>
		static void Touch(string cmd, string arg){
			var a = arg.Split(' ');
			float x, y;
			Vector3 pos;
			if (a.Length == 2 && float.TryParse(a[0], NumberStyles.Float, Inv, out x) && float.TryParse(a[1], NumberStyles.Float, Inv, out y)){
				pos = new Vector3(x, y, 0);
			} else {
				Section s;
				var go = Find(arg, g => true, out s);
				if (go == null){
					Console.WriteLine("nothing on screen: " + arg);
					Frames(1);
					return;
				}
				pos = ScreenPos(go, s);
			}
			EngineHost.SetMouse(pos, cmd != "up");
			Frames(1);
			if (cmd == "up") Settle();
		}

		/// <summary>Where the object is on the screen, through the camera of its section.</summary>
		static Vector3 ScreenPos(GameObject go, Section s){
			var pos = (s.cam != null ? s.cam : Camera.main).WorldToScreenPoint(go.transform.position);
			pos.z = 0;
			return pos;
		}

		/// <summary>The screen as text: scene, popup, overlays, dialog, then every visible label and sprite.</summary>
		static void Show(){
			var secs = Sections();
			Console.WriteLine("scene: " + (Scene.CurrentSceneName() ?? "-"));
			Console.WriteLine("popup: " + Names(secs, SceneBuilder.Popups));
			Console.WriteLine("overlays: " + Names(secs, SceneBuilder.Overlays));
			if (DeviceDialog.IsOpen) Console.WriteLine("dialog: " + DeviceDialog.Current);
			// the developer screen's on-device log line
			if (DebugStreamer.message != null) Console.WriteLine("debug: " + DebugStreamer.message.TrimEnd());
			var all = shown.SelectMany(t => Resources.FindObjectsOfTypeAll(t).OfType<Component>()).Distinct().ToList();
			for (int i = secs.Count - 1; i >= 0; i--){
				var s = secs[i];
				Console.WriteLine("[" + s.name + "]");
				var items = all.Where(c => Visible(c, s)).OrderByDescending(c => Math.Round(c.transform.position.y, 2)).ThenBy(c => Math.Round(c.transform.position.x, 2));
				foreach (var c in items) Console.WriteLine("  " + Label(c.gameObject, s.go) + " " + Describe(c));
			}
		}

		static string Names(List<Section> secs, string[] names){
			var open = secs.Where(s => names.Contains(s.name)).Select(s => s.name).ToArray();
			return open.Length > 0 ? string.Join(" ", open) : "-";
		}

		static bool Visible(Component c, Section s){
			if (!c.gameObject.activeInHierarchy || !In(c.transform, s.go)) return false;
			if ((c is UIWidget && !((Behaviour)c).enabled) || (c.renderer != null && !c.renderer.enabled)) return false;
			return OnScreen(c.transform, s);
		}

		static bool OnScreen(Transform t, Section s){
			if (s.cam == null) return true;
			var p = s.cam.WorldToScreenPoint(t.position);
			return p.x >= -1 && p.y >= -1 && p.x <= Screen.width + 1 && p.y <= Screen.height + 1;
		}

		static string Describe(Component c){
			float scale = c.transform.localScale.x;
			string text = null, sprite = null;
			Color color = Color.white;
			if (c is tk2dTextMesh){ var t = (tk2dTextMesh)c; text = t.text; color = t.color; scale *= t.scale.x; }
			else if (c is tk2dBaseSprite){ var t = (tk2dBaseSprite)c; sprite = t.spriteName; color = t.color; scale *= t.scale.x; }
			else if (c is UISysFontLabel){ var t = (UISysFontLabel)c; text = t.text; color = t.color; scale = 1; }
			else if (c is UILabel){ var t = (UILabel)c; text = t.text; color = t.color; scale = 1; }
			else if (c is UISprite){ var t = (UISprite)c; sprite = t.spriteName; color = t.color; scale = 1; }
			else if (c is PlaneMeshObject){ sprite = "plane"; color = ((PlaneMeshObject)c).color; }
			string s = text != null ? "\"" + text.Replace("\n", "\\n") + "\"" : "[" + sprite + "]";
			if (color != Color.white) s += " " + ColorName(color);
			if (Math.Abs(scale - 1) > 0.001f) s += " x" + scale.ToString("0.##", Inv);
			var filled = c as UIFilledSprite;
			if (filled != null && filled.fillAmount < 1) s += " fill " + filled.fillAmount.ToString("0.##", Inv);
			return s;
		}

		static string ColorName(Color c){
			if (c == Color.gray) return "gray";
			if (c == Color.black) return "black";
			if (c == Color.yellow) return "yellow";
			if (c == Color.green) return "green";
			Func<float, string> h = v => ((int)Math.Round(Mathf.Clamp(v, 0, 1) * 255)).ToString("X2");
			return "#" + h(c.r) + h(c.g) + h(c.b) + h(c.a);
		}

		/// <summary>"parent/name" (just "name" at the top of its section), widgets by their alias.</summary>
		static string Label(GameObject go, GameObject top){
			var parent = go.transform.parent;
			return parent == null || parent.gameObject == top ? Alias(go) : Alias(parent.gameObject) + "/" + Alias(go);
		}

		/// <summary>Level widgets are Level_N (the number shown), package widgets Package_NAME, store rows the item id.</summary>
		static string Alias(GameObject go){
			var stage = go.GetComponent<StageWidgetHandler>();
			if (stage != null && stage.data != null) return "Level_" + (stage.data.num + 1);
			var package = go.GetComponent<PackageWidgetHandler>();
			if (package != null && package.data != null) return "Package_" + package.data.name;
			// The store's rows "NNN:id" (PlatformUI's shop and inventory lists) go by the item id.
			int colon = go.name.IndexOf(':');
			if (colon > 0 && go.transform.parent != null && go.transform.parent.GetComponent<UIGrid>() != null) return go.name.Substring(colon + 1);
			return go.name;
		}

		static bool In(Transform t, GameObject top){
			for (; t != null; t = t.parent) if (t.gameObject == top) return true;
			return false;
		}

		/// <summary>The first active object on screen whose name (or "parent/name" path) matches.</summary>
		static GameObject Find(string name, Func<GameObject, bool> filter, out Section section){
			var segs = name.Split('/');
			var all = Resources.FindObjectsOfTypeAll(typeof(GameObject)).OfType<GameObject>().Where(g => g.activeInHierarchy).ToList();
			foreach (var s in Sections()){
				foreach (var g in all){
					if (In(g.transform, s.go) && Match(g.transform, segs) && filter(g) && OnScreen(g.transform, s)){
						section = s;
						return g;
					}
				}
			}
			section = null;
			return null;
		}

		static bool Match(Transform t, string[] segs){
			for (int i = segs.Length - 1; i >= 0; i--, t = t.parent){
				if (t == null || (Alias(t.gameObject) != segs[i] && t.gameObject.name != segs[i])) return false;
			}
			return true;
		}

		/// <summary>What is on screen, topmost first.</summary>
		static List<Section> Sections(){
			var list = new List<Section>();
			var ui = typeof(PlatformUI).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) as PlatformUI;
			if (ui != null && ui.IsActive()) list.Add(new Section { name = "PlatformUI", go = ui.gameObject, cam = null });
			var block = StoreProcessHandler.Instance.MessageBlock;
			if (block.activeInHierarchy) list.Insert(0, new Section { name = "MessageBlock", go = block, cam = null });
			var names = new[] { "PopupTopMenu" }.Concat(SceneBuilder.Popups).Concat(new[] { "TopMenu", Scene.CurrentSceneName() });
			foreach (var n in names){
				Part p;
				// a hidden overlay stays active on the layer Ignore Raycast (2)
				if (n == null || !SceneBuilder.Roots.TryGetValue(n, out p) || !p.root.activeInHierarchy || p.root.layer == 2) continue;
				bool popup = SceneBuilder.Popups.Contains(n);
				if (popup && !(p.cam.enabled && p.cam.gameObject.activeInHierarchy)) continue;
				list.Add(new Section { name = n, go = p.root, cam = p.cam });
			}
			return list;
		}
	}
}
