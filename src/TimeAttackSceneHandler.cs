/*
 * Drives the time-attack menu, listing the current package's time-attack entries and letting the
 * player start one or pick another board size. Entering the scene shows TopMenu, listens for
 * wallet changes and fills the layout, and closing the board-size popup fills it again. Choosing
 * an entry stores it as the package's current time attack, which the play scene reads when its
 * round starts.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Store;
using Data;

public class TimeAttackSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    [SerializeField]
    [HideInInspector]
    tk2dSprite		    ui_btnBoardSize;			// btnBoardSize
    [SerializeField]
    [HideInInspector]
    tk2dTextMesh		ui_btnBoardSize_textSize;	// btnBoardSize_textSize

    [HideInInspector]
    [SerializeField]
    tk2dTextMesh		ui_btnBoardSize_labelTitle;	// btnBoardSize_labelTitle

    public TimeAttackRecordCtrl[] timeAttackRecordCtrls;

    #region IHandlerBase methods
    public void DoDataExchange()
    {
        
    }
    #endregion

    #region IGameScene methods
    public void OnEnterScene(GameObject lastScene)
    {
        Wallet.itemChangedCallback += OnMsgItemChange;
        Scene.ShowOverlay("TopMenu", true);

        RecalcLayout();
    }
    
    public void OnLeaveScene()
    {
        Wallet.itemChangedCallback -= OnMsgItemChange;
        Scene.ShowOverlay("TopMenu", false);
    }
    #endregion

    
    public void OnChangePackageTable()
    {
        RecalcLayout();
    }

    public void RecalcLayout()
    {
        Package		package = DataContainer<Data.Root>.Data.currentTimeAttackPackage;
        // Only a changed name is written and committed.
        if (ui_btnBoardSize_textSize.text != package.name)
        {
            ui_btnBoardSize_textSize.text = package.name;
            ui_btnBoardSize_textSize.Commit();
        }

        // Controls are matched to entries by index, so the package needs at least as many entries
        // as there are controls.
        for (int n = 0; n < timeAttackRecordCtrls.Length; n++)
        {
            Data.TimeAttack timeAttack = package.timeAttack[n];
            timeAttackRecordCtrls[n].SetData(timeAttack);
        }
    }

    void OnBtnTimeAttackPlay(GameObject obj)
    {
        // The pressed button is matched back to its control, and that control's index selects the
        // same entry RecalcLayout gave it.
        int index = System.Array.FindIndex(timeAttackRecordCtrls, item => item.btn.gameObject == obj);
        Data.TimeAttack timeAttack = DataContainer<Data.Root>.Data.currentTimeAttackPackage.timeAttack[index];
        DataContainer<Data.Root>.Data.currentTimeAttackPackage.currentTimeAttack = timeAttack;

        Scene.ChangeTo("TimeAttackPlayScene", 0.5f);
    }
    

#region Forms Binding
    // Form의 버튼과 연결하는 용도
    void OnClick_ui_btnBoardSize()
    {
        // Closing the popup, whatever its outcome, lays the screen out again for the possibly
        // changed package.
        Scene.ShowPopup("BoardSizePopup", () => {
            OnChangePackageTable();
        });
    }
#endregion

#region Logic
    void OnMsgItemChange(InventoryItem item, int count)
    {
        // Same rule as on the settings screen: an AdFree change or UncleBill.IsRich destroys the
        // banner.
        if ((string)item.name == "AdFree" ||
            UncleBill.IsRich)
        {
            AdlibHelper.destroyBanner();
        }
    }
#endregion
}
