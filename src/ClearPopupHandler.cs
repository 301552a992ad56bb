/*
 * Shows the level-clear popup. DoDataExchange sets the title from the current level's best result.
 * It then shows either the go-package button, labelled for more packs or for removing ads, or the
 * play-again button. Opening the popup asks the top menu to show its close button. Every exit path
 * writes the static closeMessage before the popup is closed.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Store;

public class ClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	/// <summary>
	/// Static, so the value is shared by every instance. The shown code writes "BackScene", "Next",
	/// "Again" or "BuyPack".
	/// </summary>
	public static string closeMessage;
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnGoPackage;
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnPlayAgain;
	[SerializeField, HideInInspector] tk2dSprite Form_ui_btnNextLevel;
	public void DoDataExchange() {


		Data.Level lvl = DataContainer<Data.Root>.Data.currentLevel;
		Data.Package pkg = DataContainer<Data.Root>.Data.currentPackage;

		int lvlIdx = lvl.num;
		Debug.Log("index : " + lvlIdx + " // count : " + DataContainer<Data.Root>.Data.packageTables.achievements[pkg.num] + "packagenum" + pkg.num);
		GameObject textObj = Form_ui_btnNextLevel.gameObject.transform.parent.FindChild("title").gameObject;
		// The title says Perfect only when best is nonzero and no greater than the number of
		// flows. With 5 flows, a best of 5 gives "Perfect Clear !" and a best of 7 gives "Level
		// Clear !".
		if ( ( lvl.record.best != 0 ) && ( lvl.record.best <= lvl.flows.Length ) ) {
			textObj.GetComponent<tk2dTextMesh>().text = "Perfect Clear !";
			textObj.GetComponent<tk2dTextMesh>().Commit();
		} else {
			textObj.GetComponent<tk2dTextMesh>().text = "Level Clear !";
			textObj.GetComponent<tk2dTextMesh>().Commit();
		}

		// The first branch wins. Levels 30, 60 and so on offer more packs when the all-packages
		// item is not owned. Levels 29, 59 and so on offer ad removal when not IsRich. For
		// example, level 29 gives 29 % 30 ≠ 0 but 30 % 30 == 0, so it shows "Remove ads". Any
		// other level shows play again.
		if( lvlIdx % 30 == 0 && lvlIdx > 10 && Wallet.GetItemCount(Data.Const.iapAllPackages) <= 0 ) {
			Form_ui_btnGoPackage.gameObject.SetActive(true);
			Form_ui_btnPlayAgain.gameObject.SetActive(false);
			Form_ui_btnGoPackage.gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = "Get more packs";
			Form_ui_btnGoPackage.gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		} else if( ( lvlIdx + 1 ) % 30 == 0 && lvlIdx > 10 && !UncleBill.IsRich ) {
			Form_ui_btnGoPackage.gameObject.SetActive(true);
			Form_ui_btnPlayAgain.gameObject.SetActive(false);
			Form_ui_btnGoPackage.gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>().text = "Remove ads";
			Form_ui_btnGoPackage.gameObject.transform.FindChild("text").GetComponent<tk2dTextMesh>().Commit();
		} else {
			Form_ui_btnGoPackage.gameObject.SetActive(false);
			Form_ui_btnPlayAgain.gameObject.SetActive(true);
		}

	}


	#region IPopupWnd implementation
	public void OnEnterPopup() {
		PopupTopMenuHandler topMenu = base.transform.Find("/5.UIOverlay/PopupTopMenu").GetComponent<PopupTopMenuHandler>(); 

		Debug.Log("aa:" + topMenu.name );
		topMenu.SendMessage("showCloseBtn");

		// Entering sets "BackScene" as the default, so a close that does not come from one of this
		// popup's buttons leaves that value.
		closeMessage = "BackScene";
		Scene.ShowOverlay("PopupTopMenu");
	}
	
	public void OnLeavePopup() {
		Scene.ShowOverlay("PopupTopMenu", false);
	}
	#endregion
	void Update()
	{
		Camera camera = Scene.FindCameraForObject(gameObject);
		// Key input is ignored while this popup's camera is disabled. In the editor, H acts like
		// the next-level button.
		if( ! camera.enabled ) return;
		if( Application.isEditor && Input.GetKeyUp(KeyCode.H))
		{
			closeMessage = "Next";
			Scene.ClosePopup();
		}

	}
	private void OnClick_Form_ui_btnNextLevel()
	{
		closeMessage = "Next";
		Scene.ClosePopup();
	}
	
	private void OnClick_Form_ui_btnPlayAgain()
	{
		closeMessage = "Again";

		Scene.ClosePopup();

	}

	void OnClick_Form_ui_btnGoPackage() {
		Debug.Log("name : " + Scene.CurrentSceneName());
		closeMessage = "BuyPack";
		// The scene change is requested before the popup is closed.
		Scene.ChangeTo("MorePackageScene", 0.3f );

		Scene.ClosePopup();
		
	}

}
