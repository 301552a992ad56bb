using UnityEngine;

/// <summary>
/// Component singleton that makes itself: Instance is the live one, else a new GameObject with T.
/// </summary>
public class AutoActivatorSingleton<T> : AutoActivator where T : AutoActivatorSingleton<T> {
	static T _instance;

	public static T Instance {
		get {
			// AddComponent runs Awake, which sets _instance.
			if (null == _instance)
				new GameObject(typeof(T).Name).AddComponent<T>();
			return _instance;
		}
	}

	protected virtual void Awake(){
		if (null == _instance)
			_instance = (T)this;
	}
}
