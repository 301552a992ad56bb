using UnityEngine;

namespace PriveLio {
	/// <summary>
	/// Component singleton: the first one to wake is the Instance; null until one is in the scene.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T> {
		public static T Instance { get; private set; }

		protected virtual void Awake(){
			if (null == Instance)
				Instance = (T)this;
		}

		/// <summary>
		/// False on a second copy, which should then do nothing.
		/// </summary>
		public bool IsValid(){
			return Instance == this;
		}
	}
}
