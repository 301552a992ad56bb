using UnityEngine;

namespace PriveLio {
	/// <summary>
	/// Transform helpers that set part of a vector and keep the rest.
	/// </summary>
	public static class TransformExt {
		public static void SetLocalPositionXY(this Transform t, float x, float y){
			t.localPosition = new Vector3(x, y, t.localPosition.z);
		}

		public static void SetLocalPositionZ(this Transform t, float z){
			Vector3 p = t.localPosition;
			p.z = z;
			t.localPosition = p;
		}

		public static void SetLocalScaleXY(this Transform t, float x, float y){
			t.localScale = new Vector3(x, y, t.localScale.z);
		}

		/// <summary>
		/// The T on the direct child named name; the child must exist.
		/// </summary>
		public static T GetChildComponentNamed<T>(this Transform t, string name) where T : Component {
			return t.Find(name).GetComponent<T>();
		}
	}
}
