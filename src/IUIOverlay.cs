using UnityEngine;

/// <summary>
/// Overlay handler (top menus); on enter it gets the camera of the screen it is shown over.
/// </summary>
public interface IUIOverlay {
	void OnEnterUIOverlay(Camera camera);
	void OnLeaveUIOverlay();
}
