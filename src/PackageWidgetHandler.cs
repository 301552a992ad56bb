/*
 * Shows one package entry in a list: SetData stores a Data.Package and then refreshes the name,
 * description and score text, the button camera and the button colors from it. The name is tinted
 * with the package's four color bytes. While the package is an unowned in-app purchase, a store
 * price is added to the description, and the score shows the current score over the total count. A
 * click walks up to the scene root and sends it OnClick_package with this handler, so the root
 * reads the package from the public data field.
 */
using System;
using UnityEngine;
using PriveLio;

public class PackageWidgetHandler : MonoBehaviour, IHandlerBase, IWidget {

	GameObject parent = null;
	public Data.Package data = null;

	[HideInInspector]
	[SerializeField]
	private tk2dTextMesh description;
	[HideInInspector]
	[SerializeField]
	private tk2dTextMesh packageName;
	[HideInInspector]
	[SerializeField]
	private tk2dTextMesh score;

	void Awake() {
	}

	#region implemented abstract members of IWidget

	public void SetData(Data.Package _data) {
		data = _data;
		DoDataExchange();
	}

	#endregion

	private void OnClick_Self(GameObject obj) {
		Debug.Log ("OnClick_Self : " + obj.name);
		// The scene root is looked up from the parent object each time a click arrives.
		parent = Scene.FindSceneRoot(obj.transform.parent.gameObject);
		parent.SendMessage("OnClick_package", this);
	}

	#region implemented abstract members of IHandlerBase
	public void DoDataExchange() {
		packageName.text = data.display;
		// data.color must hold at least four bytes, read in order as red, green, blue and alpha.
		packageName.color = new Color32(data.color[0], data.color[1], data.color[2], data.color[3]);
		packageName.Commit();

		// Points the button's hit testing at the camera found under this widget's scene root
		// rather than at the main camera.
		Transform sceneRoot = Scene.FindSceneRoot(transform.parent.gameObject).GetComponent<Transform>();
		gameObject.GetComponent<tk2dButton>().viewCamera = sceneRoot.GetComponentInChildren<Camera>();
		
		gameObject.GetComponent<ColorButton>().upColor = packageName.color;
		gameObject.GetComponent<ColorButton>().downColor = Color.white;

		// iAP package : isn't purchased.
		if(!string.IsNullOrEmpty(data.iap) && 
		   (Wallet.GetItemCount(data.name) <= 0 && Wallet.GetItemCount(Data.Const.iapAllPackages) <= 0)) {
			var shopItem = PlatformInfo.Instance.GetShopItemByID(data.iap);
			string price = shopItem.GetPrice();
			// Tstore, OllehStore
            if(Platform.Info.storeType == PlatformInfo.StoreType.Tstore || Platform.Info.storeType == PlatformInfo.StoreType.OllehStore)
				price = "\\" + price;

			if(Platform.Info.storeType == PlatformInfo.StoreType.GoogleStore && Locale.current == LocaleType.KR)
				price = "\\" + shopItem.prices[2].name;
		
			description.text = string.Format("{0} ({1})", data.description, price);
		} else {
			description.text = data.description;
		}
		description.Commit();

		score.text = string.Format("{0} / {1}", data.record.scoreCurrent, data.count);
		
		// The all-packages entry ends with an empty score line, even though its score text was
		// formatted just above.
		if(data.name.Equals(Data.Const.iapAllPackages))
			score.text = string.Empty;
		score.Commit();
	}
	#endregion
}
