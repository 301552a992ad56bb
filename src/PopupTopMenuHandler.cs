/*
 * Lends the popup top bar's buttons to whatever camera an overlay supplies, and puts them back on
 * the main camera when the overlay leaves, hiding the close button at that point. The back button
 * closes the popup at once. The close button waits 0.3 seconds, sets
 * ClearPopupHandler.closeMessage to "Refresh" and then closes the popup.
 */
using UnityEngine;

public class PopupTopMenuHandler : MonoBehaviour, IHandlerBase, IUIOverlay {


    /// <summary>
    /// Captured in Awake so OnLeaveUIOverlay can put the buttons back on the main camera after an
    /// overlay lent them another one.
    /// </summary>
    private Camera defaultCamera;

    private void Awake() {
        defaultCamera = Camera.main;
    }

    private void Start() {
        // Start runs after this object's Awake, so the buttons begin on the camera captured there.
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
        // Leaving the overlay hides the close button, so showCloseBtn has to be called again the
        // next time the button is wanted.
        hideCloseBtn();
        SetCamera(defaultCamera);
    }
    #endregion
    public void hideCloseBtn(){
        // Both show and hide need children named "closepopup" and "back"; if either is missing,
        // FindChild returns null and the chained access throws.
        var closeButton=transform.FindChild("closepopup").gameObject;
        var backPosition = transform.FindChild("back").localPosition;
        closeButton.SetActive(false);
 
    }
    public void showCloseBtn(){
        Debug.Log ("showCloseBtn called (jdoe)");
        var closeButton=transform.FindChild("closepopup").gameObject;
        var backPosition = transform.FindChild("back").localPosition;
        closeButton.SetActive (true);
        Debug.Log ("mObj Active : (jdoe)  after run active true vector 3 (back ) "+backPosition+"........ btn vec"+closeButton.transform.localPosition);
    }

    private void SetCamera(Camera camera) {
        foreach(var button in GetComponentsInChildren<tk2dButton>()){
            button.viewCamera = camera;
        }
    }

    private void OnClick_back() {
        Debug.Log ("ClosePopup");
        Scene.ClosePopup();
    }
    private void OnClick_closepopup() {
        this.Invoke("Refresh",0.3F);
    }
    private void Refresh(){
        // The message is set before closing so that any code reading
        // ClearPopupHandler.closeMessage during the close sees "Refresh".
        ClearPopupHandler.closeMessage="Refresh";
        Scene.ClosePopup();
    }
}
