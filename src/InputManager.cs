using System;
using UnityEngine;
using PriveLio;

/// <summary>
/// Touch and back key as events, read from Input each frame by a helper object made on first use.
/// Listeners check themselves whether they may react (camera on, no scene change running).
/// </summary>
public static class InputManager {
	public static event Action onEscape;
	public static event Action<Vector3> onMouseDown;
	public static event Action<Vector3> onMouseDrag;
	public static event Action<Vector3> onMouseUp;

	static InputManager(){
		GameObjectExt.CreateTemporaryGameObjectWithComponent<Reader>();
	}

	class Reader : MonoBehaviour {
		void Update(){
			if (Input.GetKeyDown(KeyCode.Escape) && null != onEscape)
				onEscape();

			Vector3 pos = Input.mousePosition;
			Action<Vector3> e = null;
			if (Input.GetMouseButtonDown(0))
				e = onMouseDown;
			else if (Input.GetMouseButtonUp(0))
				e = onMouseUp;
			else if (Input.GetMouseButton(0))
				e = onMouseDrag;
			if (null != e)
				e(pos);
		}
	}
}
