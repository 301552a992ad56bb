using UnityEngine;

namespace PriveLio.Extension {
	public static class Widget {
		/// <summary>
		/// A new copy of the widget prefab "Widget/(name of T)" from Resources, at the top level;
		/// the caller parents it.
		/// </summary>
		public static T Create<T>() where T : Component {
			GameObject go = (GameObject)Object.Instantiate(Resources.Load("Widget/" + typeof(T).Name));
			return go.GetComponent<T>();
		}
	}
}
