using UnityEngine;
using PriveLio;

/// <summary>
/// Shop rows named "NNN:id": the icon opens the tooltip, the "buy" child (with the price) buys
/// through PlatformUI and shows only while the item is sellable.
/// </summary>
public class ShopItemList : GridContainer<ShopItem> {
	public ShopItemList(GameObject parent, string prefabName) : base(parent, 500, 120, prefabName)
	{
		SetLayoutFunc(LayoutShopItem);
	}

	void LayoutShopItem(ShopItem model, GameObject item, out bool clickable) {
		item.name = string.Format("{0:000}", _itemList.Count) + ":" + model.id;

		UISprite icon = NGUITools.AddWidget<UISprite>(item);
		icon.atlas = PlatformUI.Instance.userAtlas;
		icon.spriteName = model.id;
		icon.gameObject.name = "icon";
		icon.transform.SetLocalPositionXY(-190, 0);
		icon.MakePixelPerfect();
		UIButtonMessage tooltip = icon.gameObject.AddComponent<UIButtonMessage>();
		tooltip.target = PlatformUI.Instance.gameObject;
		tooltip.functionName = "OnShopItemTooltip";
		NGUITools.AddWidgetCollider(icon.gameObject);

		string title = model.name;
		if (model.showCount && model.rewards.Length > 0)
			title += " x" + model.rewards[0].count;
		PlatformUI.AddSysLabel(item, title, 30, UIWidget.Pivot.Left).transform.SetLocalPositionXY(-130, 0);

		// Coin prices get the currency icon; action items show no price.
		GameObject buy = NGUITools.AddChild(item);
		buy.name = "buy";
		buy.transform.SetLocalPositionXY(180, 0);
		if (model.IsCoinPrice()) {
			UISprite coin = NGUITools.AddWidget<UISprite>(buy);
			coin.atlas = PlatformUI.Instance.userAtlas;
			coin.spriteName = "currencyIcon";
			coin.transform.SetLocalPositionXY(-50, 0);
		}
		PlatformUI.AddSysLabel(buy, model.IsCoinPrice() || model.IsCashPrice() ? model.GetPrice() : string.Empty, 25, UIWidget.Pivot.Center);
		UIButtonMessage btn = buy.AddComponent<UIButtonMessage>();
		btn.target = PlatformUI.Instance.gameObject;
		btn.functionName = "OnBuyItem";
		NGUITools.AddWidgetCollider(buy);

		AddHorizontalSeparator(item);
		clickable = false;
	}

	public ShopItem this[string id]
	{
		get { return _itemList.Find(entry => entry.model.id == id).model; }
	}

	/// Shows the enabled rows of the category (show) or of every other category (!show).
	public void SetItemFilter(ShopItem.Category category, bool show) {
		foreach (Entry entry in _itemList)
			entry.view.SetActiveRecursively(entry.model.enabled && (entry.model.shopCategory == category) == show);
		UpdateSellable();
		UpdateGrid();
	}

	public void UpdateSellable() {
		foreach (Entry entry in _itemList)
			entry.view.transform.Find("buy").gameObject.SetActiveRecursively(entry.model.IsSellable);
	}
}
