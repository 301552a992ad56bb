// Stand-in for Unity's Component and Behaviour (the engine is not available here).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObject_;
		public GameObject gameObject => gameObject_;
		public Transform transform => gameObject_.transform;
		public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
		public string tag { get { return gameObject_.tag; } set { gameObject_.tag = value; } }
		public bool CompareTag(string tag) => gameObject_.tag == tag;
		public Renderer renderer => gameObject_.renderer;
		public Collider collider => gameObject_.collider;
		public Camera camera => gameObject_.camera;
		public AudioSource audio => gameObject_.audio;

		public T GetComponent<T>() => gameObject_.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject_.GetComponent(type);
		public Component GetComponent(string type) => gameObject_.GetComponent(type);
		public T[] GetComponents<T>() => gameObject_.GetComponents<T>();
		public Component[] GetComponents(Type type) => gameObject_.GetComponents(type);
		public T GetComponentInChildren<T>() => gameObject_.GetComponentInChildren<T>();
		public Component GetComponentInChildren(Type type) => gameObject_.GetComponentInChildren(type);
		public T[] GetComponentsInChildren<T>() => gameObject_.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject_.GetComponentsInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject_.GetComponentsInChildren(type, includeInactive);

		public void SendMessage(string methodName) => gameObject_.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject_.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject_.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject_.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => gameObject_.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => gameObject_.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => gameObject_.BroadcastMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		// scripts get OnEnable/OnDisable when this changes on a live object
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour b) Engine.EnabledChanged(b);
			}
		}
	}
}
