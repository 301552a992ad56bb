/*
 * Horizontal row of inventory items taken from the wallet. Each cell shows a box, the item icon,
 * the item name and, for consumables, a count or an unlimited label. The constructor switches the
 * base grid to horizontal and discards its frame sprites, and each row's box sprite serves as its
 * button tint target. Update rebuilds every row from the current inventory and then has
 * TaskManager reset the scroll position. Items without a name are marked hidden and their rows
 * deactivated.
 */
using UnityEngine;
using System.Linq;
using PriveLio;
using System;

public class InventoryItemList : GridContainer<InventoryItem> {
	public InventoryItemList(GameObject parent, string prefabName = "gridList") : base(parent, 150, 150, prefabName)
	{
		useCustomSizer = true;
		_grid.arrangement = UIGrid.Arrangement.Horizontal;
		SetLayoutFunc( LayoutInventoryItem );

		// Destroyed and set to null so that UpdateGrid skips both frames.
		UnityEngine.Object.Destroy(_inner);
		UnityEngine.Object.Destroy(_outer);
		_inner = null;
			_outer = null;
	}

	private void LayoutInventoryItem(InventoryItem model, GameObject item, out bool clickable) {
		// The fourth item added, with id abc, is named 003:abc.
		item.name = string.Format("{0:000}", _itemList.Count) + ":" + model.id; 

		// rect box
		var sprite = NGUITools.AddWidget<UISprite>(item);
		sprite.atlas = PlatformUI.Instance.platformAtlas;
		sprite.spriteName = "bg_box_inventory";
		sprite.gameObject.name = "rect";
		sprite.MakePixelPerfect();
		// Assigned before Add checks clickable, so the button tints this box rather than an
		// automatic sizer.
		_sizer = sprite;

		// image
        UISprite icon = NGUITools.AddWidget<UISprite>(item);
        icon.atlas = PlatformUI.Instance.userAtlas;
        icon.spriteName = model.id;
		icon.gameObject.name = "icon";
		icon.transform.SetLocalPositionZ(-1);
        icon.MakePixelPerfect();
        
        // count
        if (model.consumable)
        {
			// Consumables raise the icon by 10 to make room for the count label below it.
			icon.transform.SetLocalPositionXY(0, 10);
			if (model.IsInfinite) {
				UISysFontLabel tex = PlatformUI.AddSysLabel(item, Locale.GetString("unlimited"), 25, UIWidget.Pivot.Center);
				tex.transform.SetLocalPositionXY(0, -40);
			}
			else{
				var count = PlatformUI.AddLabel(item, model.count.ToString(), 0.7f, UIWidget.Pivot.Center);
				count.transform.SetLocalPositionXY(0, -40);
			}
		}
        else
        {
			icon.transform.SetLocalPositionXY(0, 0);
        }

		// name
		if( model.name != null )
		{
			var text = PlatformUI.AddSysLabel(item, model.name, 25, UIWidget.Pivot.Center);
			text.color = Color.black;
			text.transform.SetLocalPositionXY(0, -90);
		}
		else{
			// Writes the hidden flag back onto the model, and the row is deactivated below.
			model.hidden = true;
		}

        // button for tooltip
        UIButtonMessage btn = item.AddComponent<UIButtonMessage>();
        // Tapping an item sends OnInvenItemTooltip to the PlatformUI instance.
        btn.target = PlatformUI.Instance.gameObject;
        btn.functionName = "OnInvenItemTooltip";

		clickable = true;

        if (model.hidden)
        {
            Debug.Log("item " + model.id + " is hidden");
            item.SetActiveRecursively(false);
        }
	}

	public InventoryItem this[string id]
	{
		get
		{
			// An unknown id gives a default Entry, so the result is the default value of
			// InventoryItem.
			return _itemList.Find( item => item.model.id == id ).model;
		}
	}

	public void Update(){
        Clear();
		AddItemArray( Wallet.inventory.ToArray() );
		// SetToTop is deferred through TaskManager instead of running right after the rebuild.
		TaskManager.DoNextFrame(() => {
			SetToTop();
		}		
		, 1);
	}
}
