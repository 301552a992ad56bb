// Stand-in for 2D Toolkit's tk2dButton: a tap on its collider raises its events and sends messageName to targetObject.
using System.Collections;
using UnityEngine;

public class tk2dButton : MonoBehaviour {
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public Camera viewCamera;
	public GameObject targetObject;
	public string messageName = "";

	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonUpEvent;

	// The nearest button along the ray, whatever other colliders lie in front of it.
	public static tk2dButton HitTest(Ray ray){
		foreach (var hit in Physics.RaycastAll(ray)) {
			var b = hit.collider.GetComponent<tk2dButton>();
			if (b != null) return b;
		}
		return null;
	}

	void Update(){
		if (!Input.GetMouseButtonDown(0) || collider == null) return;
		Camera cam = viewCamera;
		if (cam == null) cam = transform.root.GetComponentInChildren<Camera>();
		if (cam == null) cam = Camera.main;
		RaycastHit hit;
		// through its camera whether that camera is on or not (a popup turns off the camera under it)
		if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit) && hit.collider == collider)
			StartCoroutine(coHandleButtonPress(-1));
	}

	// Down now, up and the message once the touch is released (at the earliest the next frame).
	public IEnumerator coHandleButtonPress(int fingerId){
		if (ButtonDownEvent != null) ButtonDownEvent(this);
		do yield return null; while (Input.GetMouseButton(0));
		if (ButtonUpEvent != null) ButtonUpEvent(this);
		if (targetObject != null && !string.IsNullOrEmpty(messageName)) targetObject.SendMessage(messageName, gameObject);
	}
}
