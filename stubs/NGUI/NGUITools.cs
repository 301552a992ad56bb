// Stand-in for NGUI's NGUITools helpers (children, widgets, colliders, camera lookup).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools {
	public static GameObject AddChild(GameObject parent){
		var go = new GameObject();
		Attach(go, parent);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab){
		var go = (GameObject)Object.Instantiate(prefab);
		Attach(go, parent);
		return go;
	}

	static void Attach(GameObject go, GameObject parent){
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localEulerAngles = Vector3.zero;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// A new child holding a widget drawn over the widgets already under go.
	public static T AddWidget<T>(GameObject go) where T : UIWidget {
		int depth = -1;
		foreach (var w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
		T widget = AddChild(go).AddComponent<T>();
		widget.name = typeof(T).Name;
		widget.depth = depth + 1;
		return widget;
	}

	// Fits a box collider (added if missing) around the widgets of go.
	public static BoxCollider AddWidgetCollider(GameObject go){
		var box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		Vector3 min, max;
		WidgetBounds(go.transform, out min, out max);
		box.center = (min + max) * 0.5f;
		box.size = new Vector3(max.x - min.x, max.y - min.y, 0f);
		return box;
	}

	public static T FindInParents<T>(GameObject go) where T : Component {
		for (Transform t = go.transform; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// An active camera that draws the layer.
	public static Camera FindCameraForLayer(int layer){
		foreach (var cam in FindActive<Camera>())
			if ((cam.cullingMask & (1 << layer)) != 0) return cam;
		return null;
	}

	public static T[] FindActive<T>() where T : Component {
		var list = new List<T>();
		foreach (var o in Object.FindObjectsOfType(typeof(T))) {
			var c = (T)o;
			if (c.gameObject.activeInHierarchy) list.Add(c);
		}
		return list.ToArray();
	}

	// Corners in root's space of the active widgets under root; a widget is a unit square scaled by its transform, placed by its pivot.
	internal static void WidgetBounds(Transform root, out Vector3 min, out Vector3 max){
		bool any = false;
		min = max = Vector3.zero;
		foreach (var w in root.GetComponentsInChildren<UIWidget>()) {
			float ox = w.pivot == UIWidget.Pivot.Left ? 0.5f : w.pivot == UIWidget.Pivot.Right ? -0.5f : 0f;
			Vector3 a = new Vector3(ox - 0.5f, -0.5f, 0), b = new Vector3(ox + 0.5f, 0.5f, 0);
			for (Transform t = w.transform; t != root && t != null; t = t.parent) {
				a = t.localPosition + Vector3.Scale(t.localScale, a);
				b = t.localPosition + Vector3.Scale(t.localScale, b);
			}
			foreach (var p in new[] { a, b }) {
				min = any ? new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z)) : p;
				max = any ? new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z)) : p;
				any = true;
			}
		}
	}
}
