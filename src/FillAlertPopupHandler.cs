/*
 * Shows an alert popup with no data of its own; it shows the PopupTopMenu overlay while open and
 * hides it on leave.
 */
using UnityEngine;

public class FillAlertPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	public void DoDataExchange() {
	}

	#region IPopupWnd implementation
	public void OnEnterPopup() {
		Scene.ShowOverlay("PopupTopMenu");
	}
	
	public void OnLeavePopup() {
		Scene.ShowOverlay("PopupTopMenu", false);
	}
	#endregion	
}
