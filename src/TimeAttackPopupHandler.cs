/*
 * Shows the time-attack result popup with the current time attack's best count and the static
 * clearCount, and reports how the popup closed through the static closeMessage. Entering sets
 * closeMessage to "BackScene" and shows the PopupTopMenu overlay. Quit keeps "BackScene", Play
 * Again sets "Again", and leaving hides the overlay.
 */
using UnityEngine;

public class TimeAttackPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{

    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_ui_labelBest_textBest;

    [HideInInspector]
    [SerializeField]
    private tk2dTextMesh Form_ui_labelClear_textCount;

    [HideInInspector]
    [SerializeField]
    private tk2dSprite Form_ui_btnQuit;

    [HideInInspector]
    [SerializeField]
    private tk2dSprite Form_ui_btnPlayAgain;

    /// <summary>
    /// Both fields are static, so they are read and written without an instance; clearCount must be
    /// set before DoDataExchange runs.
    /// </summary>
    public static string closeMessage = null;
    public static int clearCount = 0;

    #region implemented abstract members of IHandlerBase

    public void DoDataExchange()
    {
        var currentPackage = DataContainer<Data.Root>.Data.currentTimeAttackPackage;
        var timeAttack = currentPackage.currentTimeAttack;
        // A negative record count means there is no best yet, and it is shown as "-".
        Form_ui_labelBest_textBest.text = timeAttack.record.count < 0 ? "-" : "" + timeAttack.record.count;
        Form_ui_labelBest_textBest.Commit();

        Form_ui_labelClear_textCount.text = clearCount+"";
        Form_ui_labelClear_textCount.Commit();
    }

    #endregion

    #region implemented abstract members of IPopupWnd

    public void OnEnterPopup()
    {
        // Setting the default here means that closing by any other route still reports
        // "BackScene".
        closeMessage = "BackScene";
        Scene.ShowOverlay("PopupTopMenu", true, true);
    }

    public void OnLeavePopup()
    {
        Scene.ShowOverlay("PopupTopMenu", false, true);
    }

    #endregion

    private void OnClick_Form_ui_btnQuit()
    {
        closeMessage = "BackScene";
        Scene.ClosePopup();
    }

    private void OnClick_Form_ui_btnPlayAgain()
    {
        closeMessage = "Again";
        Scene.ClosePopup();
    }

}
