/// <summary>
/// Popup root handler; Scene calls it when the popup opens and closes.
/// </summary>
public interface IPopupWnd {
	void OnEnterPopup();
	void OnLeavePopup();
}
