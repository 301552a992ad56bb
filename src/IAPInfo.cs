/*
 * Fills a shop button's labels once in Start, using the shop item looked up by shopId. textLabel
 * gets a reward line. The price goes to the tk2dTextMesh when isCustom is set and to the
 * UISysFontLabel otherwise. The price entry is picked by store type and locale.
 */
using UnityEngine;
using PriveLio;

public class IAPInfo : MonoBehaviour
{
	public string shopId;
	public bool isCustom = false;
	public tk2dTextMesh textLabel;
	public UISysFontLabel sysFontLabel;
	public tk2dTextMesh sysFontLabel2;

	void Start()
	{
		// Only the label in use is shown. The unused one is hidden if assigned, but the one in use
		// must be assigned.
		if( isCustom ) {
			if( sysFontLabel != null ) sysFontLabel.gameObject.SetActive(false);
			sysFontLabel2.gameObject.SetActive(true);
		} else {
			if( sysFontLabel2 != null ) sysFontLabel2.gameObject.SetActive(false);
			sysFontLabel.gameObject.SetActive(true);
		}


		ShopItem item = AutoActivatorSingleton<PlatformInfo>.Instance.GetShopItemByID(shopId);
		if(textLabel != null && item != null){
			// Non-virtual items read "Buy". Virtual items read "Get" and drop the plural s when
			// the count is 1: one Hint gives "Get 1 Hint".
			textLabel.text = string.Format("Buy {0} {1}s", item.rewards[0].count, item.rewards[0].itemId );
			if( item.type == ShopItem.Type.Virtual ) {
				textLabel.text = string.Format("Get {0} {1}s", item.rewards[0].count, item.rewards[0].itemId );
				if( item.rewards[0].count == 1 ) {
					textLabel.text = string.Format("Get {0} {1}", item.rewards[0].count, item.rewards[0].itemId );
				}
			}
			textLabel.Commit();
		}

		if( item != null ) {
			int priceIndex = 0;
			// Google and any unlisted store use entry 1, Tstore uses 2 and OllehStore uses 3. KR
			// locale on a non-Google store forces 2. An index past the end falls back to 0, so
			// Olleh with three prices uses 0.
			switch( Platform.Info.storeType ) {
			case PlatformInfo.StoreType.GoogleStore:
			default:
				priceIndex = 1;
				break;
			case PlatformInfo.StoreType.Tstore:
				priceIndex = 2;
				break;
			case PlatformInfo.StoreType.OllehStore:
				priceIndex = 3;
				break;


			}
			if( Locale.current == LocaleType.KR && AutoActivatorSingleton<PlatformInfo>.Instance.storeType != PlatformInfo.StoreType.GoogleStore) {
				priceIndex = 2;
			}
				
			if( priceIndex >= item.prices.Length ) priceIndex = 0;

			if (item.type == ShopItem.Type.Virtual && !isCustom ) {
				sysFontLabel.text = string.Format("(Coin {0})", item.prices[priceIndex].name);
			} else { 
				if ( isCustom ) {
					sysFontLabel2.text = string.Format("({0})", item.prices[priceIndex].name);
					sysFontLabel2.Commit ();
				} else {
					sysFontLabel.text = string.Format("({0})", item.prices[priceIndex].name);
				}
			}

		}

		if( isCustom && item != null ) {
			// For custom labels, this replaces the text set above with GetPrice. Tstore and Olleh
			// prefix it with a backslash. Google in KR uses prices[2] instead.
			string p = item.GetPrice();
			if( Platform.Info.storeType == PlatformInfo.StoreType.Tstore || Platform.Info.storeType == PlatformInfo.StoreType.OllehStore ) {
				p = "\\" + p;
			}
			if( Platform.Info.storeType == PlatformInfo.StoreType.GoogleStore && Locale.current == LocaleType.KR ) {
				p = "\\" + item.prices[2].name;
			}

			sysFontLabel2.text = string.Format("({0})", p );
			sysFontLabel2.Commit();
		}
	}

	void Update()
	{
	}
}
