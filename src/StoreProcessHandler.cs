/*
 * Handles store purchases and restores for one shop item at a time, first moving the MessageBlock
 * overlay to the tapped position. Coin-priced items are paid from the wallet balance at once.
 * Cash-priced items go through UncleBill.AskForBuy, after a confirm dialog on some stores. Any
 * other item is passed to a GameObject and method named by the item. While a purchase or restore
 * is running, Block shows the overlay with loading text, and UnBlock fades it out and then
 * deactivates it.
 */
using UnityEngine;
using PriveLio;
using UncleBill = PriveLio.Store.UncleBill;

public class StoreProcessHandler : SingletonMonoBehaviour<StoreProcessHandler> {	
	
	public void ProcessBuyItem(ShopItem item, bool isPackageRefresh, Vector3 position) {		

		
		if(item == null)
			return;
		if(!item.IsSellable)
			return;
	
		// Only x and y come from the caller; the block keeps its own z, so its depth does not
		// change.
		Vector3 newPos = new Vector3(position.x, position.y, MessageBlock.transform.position.z);

		MessageBlock.transform.position = newPos;

		if(item.IsCoinPrice()) {	//coin구매일 경우 BP로 구매 처리
			// The coin price string must parse as an int, or int.Parse throws before anything is
			// charged.
			int price = int.Parse(item.GetPrice());
			
			// With a balance of 100, a price of 150 shows the alert and changes nothing, while a
			// price of 100 leaves the balance at 0.
			if(Wallet.balance < price) {
				Platform.SystemAlert("store", "purchase_fail_nogamemoney", "ok", null, null);
				return;
			}
			Wallet.GainGameMoney(-price);
			Wallet.Gain(item);
			Wallet.Save();
		}
		else if(item.IsCashPrice()) {	//ShopItemType.cash일 경우 IAP
			/* purchase alert */
			if(Platform.Info.storeType == PlatformInfo.StoreType.Tstore || Platform.Info.storeType == PlatformInfo.StoreType.OllehStore) {
				Platform.SystemAlert("store", string.Format(Locale.GetString("purchase_confirm"), item.name.ToString(), item.GetPrice()), "ok", "cancel", alert => {
					if(alert)
						BuyItem(item, isPackageRefresh);
				});
			}
			else {
				BuyItem(item, isPackageRefresh);
			}
		} else if(item != null) {
			var btn = GameObject.Find(item.GetActionTarget());
			if(btn == null) {
				Debug.LogError("Action Item \"" + item.id + "\" Target GameObject " + item.GetActionTarget() + " is not Found");
				return;
			}
			
			btn.SendMessage(item.GetActionMethod(), item);
		}
	}
	
	private void BuyItem(ShopItem shopItem, bool isPackageRefresh) {
		
		var priceID = shopItem.GetPriceID();
		var consumable = shopItem.consumable;
		// The overlay stays up until the store answers, and UnBlock runs on both success and
		// failure.
		Block("loading");
		UncleBill.AskForBuy( priceID, 
					consumable, 
					(success) => {
						this.UnBlock();
						if(success) {
							Wallet.Gain(shopItem);
							Wallet.Save();
							if(isPackageRefresh)
								buyCallback(true); // 유니티 Pakcage씬 새로고침. 루아스크립트 전용

						} else {
							Debug.LogError("purchase_fail");
						}
					});
	}
	
	
	public void ProcessRestoreAllPurchases(GameObject btnRestore, Vector3 position) {

		Vector3 newPos = new Vector3(position.x, position.y, MessageBlock.transform.position.z);
		MessageBlock.transform.position = newPos;		
		
		Platform.SystemAlert("store", Locale.GetString("restore_message"), "ok", "cancel", ok => {			
			if(ok) {				
				Block("loading");			
				UncleBill.RestoreAllPurchases(items => {
					UnBlock();				
					if(items != null) {
						foreach(var item in items) {							
							ShopItem shopItem = Platform.Info.GetShopItemByPriceID(item);
							// Only non-consumables are restored, and only when the first reward's
							// item is missing or at count 0, so an item already owned is not
							// granted twice.
							if(shopItem != null && !shopItem.consumable) {								
								var reward = shopItem.rewards[0];
								var invItem = Wallet.Get(reward.itemId);

								if(invItem == null || invItem.count == 0) {
									Debug.Log("UncleBill.UpdateInventory.. Restoring : " + shopItem.name);
									
									Wallet.Gain(shopItem);
								}	
							} else {								
								Debug.Log("UncleBill.UpdateInventory Skipping Item : " + item);
							}
						}									
						// The restored flag is saved and the restore button hidden only when the
						// store returns a list, even an empty one.
						PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);												
						btnRestore.SetActiveRecursively(false);
					}
				});			
			}
        });
	}
	
	
	private void Block(string msg) {
		MessageBlock.SetActiveRecursively(true);
		MessageBlock.transform.FindChild("msg").GetComponent<UISysFontLabel>().text = Locale.GetString(msg);
		TweenColor.Begin(MessageBlock, 0.3f, new Color32(0,0,0,171) );
	}
	
	private void UnBlock() {
		TweenColor t = TweenColor.Begin(MessageBlock, 0.3f, Color.clear);
		// When TweenColor.Begin returns a tween, deactivation waits until the fade has finished.
		if(t != null) {
			t.onFinished = delegate(UITweener tw) {
				MessageBlock.SetActiveRecursively(false);
			};
		}
	}

	public int getRestCount() {
		var packages = DataContainer<Data.Root>.Data.packageTables.packages;
		int rest = 0;
		foreach(Data.Package temp in packages) {
			// Counts packages that have a non-empty IAP id and are not in the wallet, leaving out
			// the all-packages item itself; owning the all-packages item does not lower the count.
			if( temp.iap != null && temp.iap.Length > 0 && Wallet.GetItemCount(temp.name) <= 0 && temp.name != Data.Const.iapAllPackages)
				rest++;
		}
		return rest;
	}
	

	protected override void Awake() {
		base.Awake();
		// Only a valid instance hides the block at startup.
		if(!IsValid())
			return;

		MessageBlock.SetActiveRecursively(false);
	}

	public GameObject MessageBlock;
	public System.Action<bool> buyCallback;
}
