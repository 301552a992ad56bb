// Stand-in for Unity's GameObject (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, live, isAsset;
		public Transform transform { get; }
		/// <summary>
		/// Any int is accepted, where Unity allows only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, where Unity rejects a tag that is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { Engine.Refresh(this); }
		internal GameObject(string name, bool raw) {
			this.name = name;
			transform = new Transform { gameObject_ = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		internal bool IsAsset => transform.root.gameObject.isAsset;
		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parent_ is null || transform.parent_.gameObject.activeInHierarchy);
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) {
			if (self == value) return;
			self = value;
			Engine.Refresh(this);
		}

		public void SetActiveRecursively(bool state) {
			SetSelf(transform, state);
			Engine.Refresh(this);
		}
		static void SetSelf(Transform t, bool state) {
			t.gameObject.self = state;
			foreach (var c in t.children) SetSelf(c, state);
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();
		public AudioSource audio => GetComponent<AudioSource>();

		public T GetComponent<T>() {
			foreach (var c in components) if (c is T x) return x;
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() => components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		// depth first, this object first; only active objects unless includeInactive
		internal void Collect<T>(List<T> into, bool inactive) {
			if (!inactive && !activeInHierarchy) return;
			foreach (var c in components) if (c is T x) into.Add(x);
			foreach (var t in transform.children) t.gameObject.Collect(into, inactive);
		}
		public T GetComponentInChildren<T>() { var l = new List<T>(); Collect(l, false); return l.Count > 0 ? l[0] : default(T); }
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, includeInactive); return l.ToArray(); }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) is null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject_ = this;
			components.Add(c);
			if (live && c is MonoBehaviour b) Engine.Wake(b);
			return c;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		// every script with a method of that name gets it, enabled or not; inactive objects get nothing
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		bool Deliver(string methodName, object value) {
			bool any = false;
			if (!activeInHierarchy) return false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) any |= Engine.Send(b, methodName, value);
			return any;
		}

		// active scene objects; "/a/b" starts at a root, "a/b" at any object named a
		public static GameObject Find(string name) {
			bool rooted = name.StartsWith("/");
			string path = rooted ? name.Substring(1) : name;
			int k = path.IndexOf('/');
			string first = k < 0 ? path : path.Substring(0, k);
			foreach (var g in Engine.objects.ToArray()) {
				if (g.name != first || g.IsAsset || (rooted && !(g.transform.parent_ is null))) continue;
				var t = k < 0 ? g.transform : g.transform.Find(path.Substring(k + 1));
				if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.objects.FindAll(g => g.tag == tag && !g.IsAsset && g.activeInHierarchy).ToArray();
	}
}
