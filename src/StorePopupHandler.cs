/*
 * Runs the hint store popup. The handler subscribes to Wallet item changes from Awake to
 * OnDestroy, keeping the "xN" hint label current; DoDataExchange redraws it too. A purchase button
 * passes its object, whose IAPInfo shop item goes to StoreProcessHandler along with a position
 * near the top menu.
 */
using UnityEngine;

using PriveLio;

public class StorePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	[SerializeField, HideInInspector] tk2dTextMesh Form_ui_spriteHint_textHints = null;

	public GameObject Banner;
	
	void Awake() {
		Wallet.itemChangedCallback += OnChangeInventoryCount;
	}

	void OnDestroy() {
		Wallet.itemChangedCallback -= OnChangeInventoryCount;
	}
	
	public void DoDataExchange() {
		OnChangeHintCount();
	}

	#region IPopupWnd implementation
	public void OnEnterPopup() {
		Scene.ShowOverlay("PopupTopMenu");


		Banner.SendMessage("setHintBanner");
	}
	
	public void OnLeavePopup() {
		Scene.ShowOverlay("PopupTopMenu", false);
	}
	#endregion

	void OnChangeInventoryCount(InventoryItem item, int offset = 0) {
		if( item == null ) return;
		// Only changes to the "Hint" item redraw the label, and a null item is ignored.
		if( item.id != "Hint" ) return;
		OnChangeHintCount();
	}

	void OnChangeHintCount() {
		var count = Wallet.GetItemCount( "Hint" );
		// For example, a count of 3 shows "x3".
		Form_ui_spriteHint_textHints.text = string.Format("x{0}", count);
		Form_ui_spriteHint_textHints.Commit();
	}

	private void OnBtnPurchase(GameObject obj) {
		if( null == obj ) return;
		IAPInfo iapInfo = obj.GetComponent<IAPInfo>();
		if( null == iapInfo ) return;
		ShopItem info = AutoActivatorSingleton<PlatformInfo>.Instance.GetShopItemByID(iapInfo.shopId);
		GameObject[] objects = GameObject.FindGameObjectsWithTag("_UIOverlay");

		Vector3 zPos = Vector3.zero;
		// The last overlay named PopupTopMenu gives x and y, with z fixed at -99. If none is
		// found, zPos stays zero.
		foreach(GameObject overlay in objects) {
			if( overlay.name == "PopupTopMenu" ) {
				zPos.x = overlay.transform.position.x;
				zPos.y = overlay.transform.position.y;
				zPos.z = -99.0f;
			}
		}
		SingletonMonoBehaviour<StoreProcessHandler>.Instance.ProcessBuyItem(info, false, zPos );
	}
}
