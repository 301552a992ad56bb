using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PriveLioPlayer {
	/// <summary>
	/// Builds one top-level object (scene root, popup, overlay, prefab) and sets the fields of its
	/// components the way Unity's scene loader would: every serialized GameObject/Component field
	/// that the scene left empty gets a child named after the field (handlers' "Form_a_b" names
	/// give the path a/b), arrays and strings are never null, [Serializable] members are created.
	/// </summary>
	class Part {
		public static readonly Assembly Game = typeof(Director).Assembly;
		static readonly Dictionary<GameObject, Dictionary<string, GameObject>> kids = new Dictionary<GameObject, Dictionary<string, GameObject>>();
		// Labels the game never writes: the text the scene shows on them.
		static readonly Dictionary<string, string> texts = new Dictionary<string, string> {
			{"PlayGame", "Play"}, {"TimeAttack", "Time Attack"}, {"Setting", "Setting"}, {"MoreGames", "More Games"}, {"About", "About"},
			{"MailToUs", "Mail to us"}, {"Achievement", "Achievements"}, {"ReviewApp", "Review"}, {"HowToPlay", "How to play"},
			{"soundOn/txt", "On"}, {"soundOff/txt", "Off"}, {"labelOn/txt", "On"}, {"labelOff/txt", "Off"},
			{"TextMorePackages", "More packages"}, {"labelTitle", "Board size"}, {"textTouch", "Touch for a hint"},
			{"FillAlertPopup/text", "Fill every cell to clear the level"}, {"LoadingScene/title", "Loading"},
		};

		public readonly GameObject root;
		public Camera cam;
		public Component Handler;
		public readonly List<Component> comps = new List<Component>();
		int buttons;

		public Part(GameObject root){ this.root = root; }

		/// <summary>A new top-level object, inactive until it is shown (or made an asset).</summary>
		public static Part Top(string name, GameObject parent = null){
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.parent = parent.transform;
			return new Part(go);
		}

		/// <summary>Scene/popup/overlay root: handler on the root, orthographic camera in child "cam".</summary>
		public static Part Root(string name, Type handler, float z, float depth, GameObject parent = null){
			var p = Top(name, parent);
			p.root.transform.localPosition = new Vector3(0, 0, z);
			p.cam = p.Add<Camera>(p.Child("cam"));
			p.cam.transform.localPosition = new Vector3(0, 0, -10);
			p.cam.orthographicSize = 12;
			p.cam.depth = depth;
			p.cam.cullingMask = 1;
			p.Handler = p.Add(p.root, handler);
			return p;
		}

		/// <summary>Finds or creates the object at a '/'-separated path under parent (default: root).</summary>
		public GameObject Child(string path, GameObject parent = null){
			var go = parent ?? root;
			foreach (var name in path.Split('/')){
				Dictionary<string, GameObject> map;
				if (!kids.TryGetValue(go, out map)) kids[go] = map = new Dictionary<string, GameObject>();
				GameObject c;
				if (!map.TryGetValue(name, out c)){
					c = new GameObject(name);
					c.transform.parent = go.transform;
					c.transform.localPosition = Vector3.zero;
					map[name] = c;
				}
				go = c;
			}
			return go;
		}

		public T Add<T>(GameObject go) where T : Component { return (T)Add(go, typeof(T)); }

		public Component Add(GameObject go, Type t){
			var c = go.GetComponent(t);
			if (c != null) return c;
			c = go.AddComponent(t);
			comps.Add(c);
			if (c is tk2dBaseSprite || c is tk2dTextMesh || c is PlaneMeshObject || c is PlaneRoundSpotObject){
				if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
			}
			var sprite = c as tk2dSprite;
			if (sprite != null && string.IsNullOrEmpty(sprite.spriteName)) sprite.spriteName = go.name;
			var text = c as tk2dTextMesh;
			if (text != null && string.IsNullOrEmpty(text.text)){
				string s, parent = go.transform.parent != null ? go.transform.parent.gameObject.name + "/" : "";
				text.text = texts.TryGetValue(parent + go.name, out s) || texts.TryGetValue(go.name, out s) ? s : "";
				text.Commit();
			}
			return c;
		}

		public tk2dSprite Sprite(string path, string spriteName = null, GameObject parent = null){
			var s = Add<tk2dSprite>(Child(path, parent));
			if (spriteName != null) s.spriteName = spriteName;
			return s;
		}

		public tk2dTextMesh Text(string path, string text = null, GameObject parent = null){
			var t = Add<tk2dTextMesh>(Child(path, parent));
			if (text != null){
				t.text = text;
				t.Commit();
			}
			return t;
		}

		/// <summary>A tk2d button on go sending message to target (with go as argument), with its collider.</summary>
		public tk2dButton Button(GameObject go, GameObject target, string message, Vector3 size){
			var b = Add<tk2dButton>(go);
			b.targetObject = target;
			b.messageName = message;
			b.viewCamera = cam;
			Add<BoxCollider>(go).size = size;
			return b;
		}

		/// <summary>
		/// A button for every OnClick_X / OnBtnX method of the handler, on the object at path X
		/// ("Form_" dropped, '_' = '/') or "btnX"; laid out in rows along the bottom of the screen.
		/// </summary>
		public void Buttons(params string[] skip){
			var h = Handler;
			foreach (var m in h.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
				var ps = m.GetParameters();
				if (ps.Length > 1 || (ps.Length == 1 && ps[0].ParameterType != typeof(GameObject)) || skip.Contains(m.Name)) continue;
				string path = m.Name.StartsWith("OnClick_") ? FormPath(m.Name.Substring(8)) : m.Name.StartsWith("OnBtn") ? "btn" + m.Name.Substring(5) : null;
				if (path == null) continue;
				var go = Child(path);
				Button(go, root, m.Name, new Vector3(2.6f, 1.4f, 0.2f));
				go.transform.localPosition = new Vector3(-5 + 5 * (buttons % 3), -7.5f - 1.6f * (buttons / 3), 0);
				buttons++;
				if (go.GetComponent<tk2dTextMesh>() == null && go.GetComponent<tk2dSprite>() == null) Sprite(path);
			}
		}

		static string FormPath(string name){
			return (name.StartsWith("Form_") ? name.Substring(5) : name).Replace('_', '/');
		}

		/// <summary>Sets the serialized fields left empty on every game component of this part.</summary>
		public void Fill(){
			for (int i = 0; i < comps.Count; i++){
				var c = comps[i];
				if (c.GetType().Assembly == Game) Fill(c, c.gameObject, c is IHandlerBase);
			}
		}

		void Fill(object target, GameObject owner, bool form){
			foreach (var f in Fields(target.GetType())){
				Type t = f.FieldType;
				object v = f.GetValue(target);
				string path = form ? FormPath(f.Name) : f.Name;
				bool nested = t.IsClass && t.IsSerializable && (t.IsNested || t == typeof(ObjectRecycler)) && t.GetConstructor(Type.EmptyTypes) != null;
				if (v != null){
					if (nested && t != typeof(ObjectRecycler)) Fill(v, owner, false);
				}
				else if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (t == typeof(GameObject)) f.SetValue(target, f.Name.StartsWith("target") ? root : Child(path, owner));
				else if (t == typeof(Transform)) f.SetValue(target, Child(path, owner).transform);
				else if (t == typeof(Camera)) f.SetValue(target, cam);
				else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract){
					Component found = t.Assembly == Game ? comps.FirstOrDefault(x => t.IsInstanceOfType(x)) : null;
					f.SetValue(target, found ?? Add(Child(path, owner), t));
				}
				else if (nested){
					v = Activator.CreateInstance(t);
					f.SetValue(target, v);
					if (t != typeof(ObjectRecycler)) Fill(v, owner, false);
				}
			}
		}

		static IEnumerable<FieldInfo> Fields(Type t){
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType){
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
				}
			}
		}

		/// <summary>Sets a (possibly private) field by name.</summary>
		public static void Set(object target, string field, object value){
			var t = target.GetType();
			FieldInfo f = null;
			for (; f == null && t != null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(target, value);
		}

		public static T Get<T>(object target, string field){
			var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return (T)f.GetValue(target);
		}
	}
}
