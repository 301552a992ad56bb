// Stand-in for Unity's Component and Behaviour (the engine is not available here).

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObject_;
		public GameObject gameObject => gameObject_;
		public Transform transform => gameObject_.transform;
		public override string name { get { return gameObject_.name; } set { gameObject_.name = value; } }
		public Renderer renderer => gameObject_.renderer;
		public Collider collider => gameObject_.collider;
		public Camera camera => gameObject_.camera;
		public AudioSource audio => gameObject_.audio;

		public T GetComponent<T>() => gameObject_.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject_.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject_.GetComponentsInChildren<T>(false);

		public void SendMessage(string methodName) => gameObject_.SendMessage(methodName);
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
				// Only scripts react to this. Disabling a Camera or AudioSource just stores the
				// flag, where Unity stops its rendering or sound.
				if (this is MonoBehaviour b) Engine.EnabledChanged(b);
			}
		}
	}
}
