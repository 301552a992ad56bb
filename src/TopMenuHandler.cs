/*
 * Points the top bar's buttons at the main camera, or at the camera an overlay supplies until that
 * overlay leaves. The store button opens StorePopup, and the back button calls Scene.Back with
 * 0.5.
 */
using UnityEngine;

public class TopMenuHandler : MonoBehaviour, IHandlerBase, IUIOverlay {

	private Camera defaultCamera;

	private void Awake() {
		defaultCamera = Camera.main;
	}
	
	private void Start() {
		SetCamera(defaultCamera);
	}
	
	#region implemented abstract members of IHandlerBase
	public void DoDataExchange()
	{
	}
	
	#endregion

	#region implemented abstract members of IUIOverlay
	public void OnEnterUIOverlay(Camera camera) {
		SetCamera(camera);
	}
	
	public void OnLeaveUIOverlay() {
		SetCamera(defaultCamera);
	}
	#endregion
	
	private void SetCamera(Camera camera) {
		foreach(var button in GetComponentsInChildren<tk2dButton>()){
			button.viewCamera = camera;
		}
	}
	
	private void OnClick_store() {
		Scene.ShowPopup("StorePopup", null);
	}


	private void OnClick_back() {
        Scene.Back(0.5f);
	}

	
}
