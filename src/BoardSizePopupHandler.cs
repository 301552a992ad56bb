/*
 * Runs the board-size picker popup. Each BoardSizeItem tints its label green while its button is
 * held and white when it is released. The handler scales the panel in, fades the background in and
 * shows the PopupTopMenu overlay. When a size button sends its message, the handler picks and
 * saves the matching trial package, then closes.
 */
using UnityEngine;

using PriveLio;

public class BoardSizeItem : MonoBehaviour {
	public tk2dButton btn = null;
	public tk2dTextMesh textBoardSize = null;

	void Awake() {
		btn.ButtonDownEvent += OnMsgButtonDown;
		btn.ButtonUpEvent += OnMsgButtonUp;
	}

	void OnMsgButtonDown(tk2dButton button) {
		textBoardSize.color = Color.green;
		textBoardSize.Commit();
	}

	void OnMsgButtonUp(tk2dButton button) {
		textBoardSize.color = Color.white;
		textBoardSize.Commit();
	}
}

public class BoardSizePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnSizeItem_9x9;
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnSizeItem_8x8;
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnSizeItem_7x7;
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnSizeItem_6x6;
	[HideInInspector, SerializeField] tk2dSprite Form_ui_btnSizeItem_5x5;
	[HideInInspector, SerializeField] GameObject bg = null;
	[HideInInspector, SerializeField] GameObject ui = null;
	[HideInInspector, SerializeField] BoardSizeItem[] btnBoardSize = null;

	public void DoDataExchange() {
	}

	#region IPopupWnd implementation
	public void OnEnterPopup() {
		iTween.ScaleFrom(ui, new Vector3(1.0f, 0.0f, 1.0f), 0.5f );
		iTween.ColorFrom(bg, new Color(0,0,0,0), 0.5f );
		Scene.ShowOverlay("PopupTopMenu");
	}
	
	public void OnLeavePopup() {
		Scene.ShowOverlay("PopupTopMenu", false);
	}
	#endregion

	void OnBtnBoardSize(GameObject obj) {
		// The clicked object is matched against each item's button GameObject. Its array position
		// is used directly as the index into trialPackages and is saved as record.trialPackage, so
		// both lists must be in the same order: the third item gives index 2 and selects
		// trialPackages[2].
		int index = System.Array.FindIndex<BoardSizeItem>(btnBoardSize, item => item.btn.gameObject == obj );
		// An object that matches no item closes the popup and leaves the saved data unchanged.
		if( index < 0 ) {
			Scene.ClosePopup();
			return;
		}
			
		DataContainer<Data.Root>.Data.currentTimeAttackPackage = DataContainer<Data.Root>.Data.packageTables.trialPackages[index];
		DataContainer<Data.Root>.Data.packageTables.record.trialPackage = index;
		DataContainer<Data.Root>.Data.packageTables.SaveContext();

		Scene.ClosePopup();
	}
}
