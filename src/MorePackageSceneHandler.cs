/*
 * Builds the store list of purchasable packages and sells them through the store handler.
 * DoDataExchange counts the packages still for sale, places the all-packages offer and a separate
 * ItemWidget above the list, then creates a widget 2 units below the previous one for each offer.
 * Only some widgets become scroll stops. Entering the scene picks the banner, shows the top menu
 * and subscribes to purchase results, and leaving undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using PriveLio;
using PriveLio.Extension;

public class MorePackageSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	
	public ScrollView scrollView;
	
	#region PrivateProperties

	List<PackageWidgetHandler> widgets = new List<PackageWidgetHandler>();

	public GameObject ItemWidget;
	public GameObject Banner;


	#endregion
	
	#region IHandlerBase Members
	
	public void DoDataExchange ()
	{
		bool isWidget = false;
		foreach (PackageWidgetHandler widget in widgets)
		{
			Destroy(widget.gameObject);
		}
		widgets.Clear();  	
		scrollView.items.Clear();

		Package[] packages = DataContainer<Root>.Data.packageTables.packages;
		// Counts packages with an in-app id that the player owns neither by themselves nor through
		// the all-packages purchase; the all-packages entry counts too if it has an id.
		int iapCnt = 0;
		Vector3 pos = new Vector3(0f, 6f, 0f);
		for( int i = 0; i < packages.Length; i++)
		{
			if ( packages [i].iap == null || packages [i].iap.Length <= 0 )
			{
				continue;
			}
			if ( Wallet.GetItemCount(packages[i].name) > 0 || Wallet.GetItemCount(Const.iapAllPackages) > 0 )
			{
				continue;
			}
			iapCnt++;
		}
		// With one offer or none, ItemWidget moves 2 units lower, to y=4.
		if(iapCnt<=1)
		{
			ItemWidget.transform.localPosition = new Vector3(pos.x, pos.y-2, pos.z);
			Debug.LogError("case up");
		}
		Debug.Log("inap : "+iapCnt);

		for( int i = 0; i < packages.Length; i++)
		{

			// The all-packages entry skips the ownership checks while any offer remains; when it
			// is the only offer it leaves a 2-unit gap instead of a widget.
			if(packages[i].name.ToString().Trim() == Const.iapAllPackages.ToString().Trim() && iapCnt!=0)
			{
				if(packages[i].name.ToString().Trim() == Const.iapAllPackages.ToString() && iapCnt==1)
				{
					pos.y-=2;
					continue;	
				}
			}
			else
			{
				if ( packages [i].iap == null || packages [i].iap.Length <= 0 )
				{
					continue;
				}
				if ( Wallet.GetItemCount(packages[i].name) > 0 || Wallet.GetItemCount(Const.iapAllPackages) > 0 )
				{
					continue;
				}
			}

			// ItemWidget takes the slot just before the first ordinary package, and every later
			// widget moves 2 units down.
			if(!isWidget && packages[i].name.ToString().Trim() != Const.iapAllPackages.ToString().Trim())
			{
				ItemWidget.transform.localPosition = pos;
				pos.y-=2;
				isWidget = true;
			}
			PackageWidgetHandler widget = Widget.Create<PackageWidgetHandler>();
			widget.transform.parent = scrollView.itemRoot.transform;
			widget.transform.localPosition = pos;
			widget.SetData( packages[i] );
			widgets.Add( widget );
			pos.y -= 2;

			// The first three widgets never become scroll stops.
			if (widgets.Count < 4)
			{
				continue;
			}
			scrollView.items.Add (widget.gameObject);
		}

		// Example with 12 widgets: widgets 4 to 12 are added, the last three are dropped, leaving
		// 4 to 9; walking back from the end keeps every fifth plus the first, so widgets 4 and 9
		// remain as stops.
		for( int i = 0; i < 3; i++ )
		{
			if( scrollView.items.Count <= 0 )
			{
				break;
			}
			scrollView.items.RemoveAt( scrollView.items.Count - 1 );
		}

		int cntLevel = 0;
		for( int i = scrollView.items.Count - 1; i >= 0; i-- )
		{
			if( i == 0 )
			{
				break;
			}
			if( (cntLevel%5)!= 0 )
			{
				scrollView.items.RemoveAt( i );
			}
			cntLevel++;
		}
		scrollView.SetScrollIndex( 0, 0f );
	}
	#endregion
	
	#region IGameState implementation
	public void OnEnterScene (GameObject lastScene)
	{
		Wallet.itemChangedCallback += OnMsgItemChange;

		// The hint banner appears once all packages are owned or the store reports nothing left;
		// otherwise the store banner appears.
		if (Wallet.GetItemCount ("all_packages") > 0 || SingletonMonoBehaviour<StoreProcessHandler>.Instance.getRestCount() == 0)
		{
			Banner.SendMessage ("setHintBanner");
		}
		else
		{
			Banner.SendMessage ("setStoreBanner");
		}

		Scene.ShowOverlay("TopMenu", true, false);
		
		// Purchase results reach GoToPackage only while this scene is active.
		SingletonMonoBehaviour<StoreProcessHandler>.Instance.buyCallback += GoToPackage;
	}
		
	public void OnLeaveScene ()
	{
		Wallet.itemChangedCallback -= OnMsgItemChange;	
		Scene.ShowOverlay("TopMenu",false,false);
		
		SingletonMonoBehaviour<StoreProcessHandler>.Instance.buyCallback -= GoToPackage;
	}	
	#endregion
	
	#region IHandlerBase Members
	
	public void OnClick_package (PackageWidgetHandler package)
	{
		if (false == scrollView.marginLock)
		{
			return ;
		}
		if( package.data.iap != null && package.data.iap.Length > 0 )
		{
			// A purchase starts only for a package with an in-app id that is not owned directly or
			// through the all-packages purchase.
			if ( Wallet.GetItemCount(package.data.name) <= 0 && Wallet.GetItemCount(Const.iapAllPackages) <= 0 )
			{
				ShopItem i = PlatformInfo.Instance.GetShopItemByID( package.data.iap );
				SingletonMonoBehaviour<StoreProcessHandler>.Instance.ProcessBuyItem(i, true, transform.position);
			}
		}
	}
	#endregion

	#region ScrollView Delegate
	void OnMsgScrollBegin (GameObject obj)
	{
		Camera     cam = GetComponentInChildren<Camera>();
		Vector3    pos = cam.ScreenToWorldPoint(Input.mousePosition);
		pos.z = scrollView.transform.position.z - 1f;
		Ray        ray = new Ray(pos, Vector3.forward);
		tk2dButton btn = tk2dButton.HitTest(ray);
		if (null != btn && btn.enabled)
		{
			btn.StartCoroutine(btn.coHandleButtonPress(-1));
		}		
	}
	
	void OnMsgScrollEnd (GameObject obj)
	{
	}	
	#endregion

	void GoToPackage(bool isBack)
	{
		// Goes back only when the purchase result asks for it.
		if(isBack)
		{
			Scene.Back(0.5f);
		}
	}

	public void ActionAllPackage()
	{
		ShopItem i = PlatformInfo.Instance.GetShopItemByID("all_packages_bill");
		SingletonMonoBehaviour<StoreProcessHandler>.Instance.ProcessBuyItem(i, true, transform.position);
	}

	void OnMsgItemChange (InventoryItem item, int count)
	{
		if (item.name == Const.iapAdFree || PriveLio.Store.UncleBill.IsRich)
		{
			Debug.Log("Destroy Bannnnners");
			AdlibHelper.destroyBanner();
		}
	}		
}
