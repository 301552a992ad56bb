// Stand-in for NGUI's UICamera, UIButton and UIButtonMessage: presses on colliders become OnPress/OnClick messages.
using UnityEngine;

public class UICamera : MonoBehaviour {
	// Receives the presses that hit no collider.
	public static GameObject fallThrough;

	GameObject pressed;

	void Update(){
		Camera cam = camera;
		if (cam == null || !cam.enabled) return;
		if (Input.GetMouseButtonDown(0)) {
			pressed = Hit(cam);
			if (pressed == null) pressed = fallThrough;
			if (pressed != null) pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		else if (Input.GetMouseButtonUp(0) && pressed != null) {
			GameObject go = pressed;
			pressed = null;
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			if (Hit(cam) == go) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	static GameObject Hit(Camera cam){
		RaycastHit hit;
		return Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, cam.cullingMask) ? hit.collider.gameObject : null;
	}
}

public class UIButton : MonoBehaviour {
	public Color pressed = Color.white;
	public GameObject tweenTarget;
}

public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;

	// Sends functionName to the target (this object when none) with this object.
	void OnClick(){
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject);
	}
}
