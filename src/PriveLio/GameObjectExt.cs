using UnityEngine;
using Holoville.HOTween;

namespace PriveLio {
	/// <summary>
	/// GameObject helpers: helper objects made in code, and the scale pop-in/out of small windows.
	/// </summary>
	public static class GameObjectExt {
		public static T CreateTemporaryGameObjectWithComponent<T>() where T : Component {
			return new GameObject("_" + typeof(T).Name).AddComponent<T>();
		}

		/// <summary>
		/// Activates go and grows its scale to one in time seconds.
		/// </summary>
		public static void Popup(this GameObject go, float time){
			go.SetActiveRecursively(true);
			HOTween.To(go.transform, time, "localScale", Vector3.one);
		}

		/// <summary>
		/// Shrinks go to nothing in time seconds, then destroys or deactivates it.
		/// </summary>
		public static void Popout(this GameObject go, float time, bool destroy){
			HOTween.To(go.transform, time, new TweenParms().Prop("localScale", Vector3.zero).OnComplete(() => {
				if (destroy)
					Object.Destroy(go);
				else
					go.SetActiveRecursively(false);
			}));
		}
	}
}
