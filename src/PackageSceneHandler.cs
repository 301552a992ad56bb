/*
 * Lists the packages the player can open now, those with no in-app id or already owned, as a
 * scrolling column starting at y=6 and stepping 2 units down. The more-packages button is then
 * placed under the last widget and relabelled when nothing is left to buy. Clicking a package
 * stores it as the current package and opens the level scene. The scroll page is restored from,
 * and saved to, the package tables' record.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using PriveLio;
using PriveLio.Extension;

public class PackageSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	#region PrivateProperties
	
	[HideInInspector]
	[SerializeField]
	tk2dSprite scroll_MorePackages;
	 
	public ScrollView scrollView;
	public GameObject Banner;
	List<PackageWidgetHandler> widgets = new List<PackageWidgetHandler>();

	
	#endregion
	
	#region IHandlerBase Members
	
	public void DoDataExchange ()
	{
		foreach (PackageWidgetHandler widget in widgets)
		{
			Destroy(widget.gameObject);
		}
		widgets.Clear();  	
		scrollView.items.Clear();


		
		Package[] packages = DataContainer<Root>.Data.packageTables.packages;
		Vector3 pos = new Vector3(0f, 6f, 0f);
		for( int i = 0; i < packages.Length; i++)
		{
			// The all-packages purchase is never listed as a playable package.
			if(packages[i].name == Const.iapAllPackages)
			{
				continue;
			}

			// Paid packages are hidden until the player owns them directly or through the
			// all-packages purchase.
			if (packages[i].iap != null && packages[i].iap.Length > 0 && Wallet.GetItemCount(packages[i].name) <= 0 && Wallet.GetItemCount(Const.iapAllPackages) <= 0)
			{
				continue;
			} 

			PackageWidgetHandler widget = Widget.Create<PackageWidgetHandler>();
			widget.transform.parent = scrollView.itemRoot.transform;
			widget.transform.localPosition = pos;
			widget.SetData( packages[i] );
			widgets.Add( widget );
			pos.y -= 2;

			// As in the more-packages list, scroll stops start at the fourth widget.
			if (widgets.Count < 4)
			{
				continue;
			}
			scrollView.items.Add (widget.gameObject);
		}

		// Example with 8 widgets: widgets 4 to 8 are added and the last three dropped, leaving 4
		// and 5; both survive the thinning loop, since it keeps the last item and stops at the
		// first.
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

		scrollView.SetScrollIndex (DataContainer<Data.Root>.Data.packageTables.record.page, 0f);
				
		// By now pos is 2 units below the last widget, which is where the more-packages button
		// goes.
		IsMorePackageView(pos);
	}
	#endregion
	
	#region IGameState implementation
	public void OnEnterScene (GameObject lastScene)
	{
		Scene.ShowOverlay("TopMenu", true, false);
		Wallet.itemChangedCallback += OnMsgItemChange;
	
		if (Wallet.GetItemCount ("all_packages") > 0 || SingletonMonoBehaviour<StoreProcessHandler>.Instance.getRestCount() == 0)
		{
			Banner.SendMessage ("setHintBanner");
		}
		else
		{
			Banner.SendMessage ("setPackageBanner");
		}
	}
		
	public void OnLeaveScene ()
	{
		Wallet.itemChangedCallback -= OnMsgItemChange;
		Scene.ShowOverlay("TopMenu",false,false);
	}	
	#endregion
		

	#region Private Methods
	/// <summary>
	/// Counts paid packages other than the all-packages entry that are not owned; when none remain
	/// or all packages are owned, the button text changes to "More hints".
	/// </summary>
	void IsMorePackageView(Vector3 pos)
	{
		Package[] packages = DataContainer<Root>.Data.packageTables.packages;
		int iapCnt = 0;
		for( int i = 0; i < packages.Length; i++)
		{
			Package current = packages[i];
			if(current.iap != null && current.iap.Length > 0)
			{
				if(Wallet.GetItemCount(current.name) <= 0 && current.name != Const.iapAllPackages)
				{
					iapCnt++;
				}
			}
		}
		if(Wallet.GetItemCount (Const.iapAllPackages) > 0 || iapCnt == 0)
		{
			scroll_MorePackages.transform.Find("TextMorePackages").GetComponent<tk2dTextMesh>().text = "More hints";
			scroll_MorePackages.transform.Find("TextMorePackages").GetComponent<tk2dTextMesh>().Commit();
		}

		// With three widgets at y=6, 4 and 2, pos.y is 0, so the button sits at y=0.5; pos is a
		// copy, so the caller's value does not change.
		pos.y += 0.5f;
		scroll_MorePackages.transform.localPosition = pos;
	}
	#endregion
	
	#region IHandlerBase Members
	
	public void OnClick_package (PackageWidgetHandler package)
	{
		if (false == scrollView.marginLock)
		{
			return ;
		}
		Debug.Log ("OnClick_package");
		DataContainer<Root>.Data.currentPackage = package.data;
		Scene.ChangeTo ("LevelScene", 0.5f);
	}
	#endregion
	
	void OnClick_scroll_MorePackages ()
	{
		Scene.ChangeTo ("MorePackageScene", 0.5f);
	}
	
	#region ScrollView Delegate
	void OnMsgScrollBegin (GameObject obj)
	{
		// Unlike the level screen, this version uses the scroll view sent with the message and
		// stops if there is none.
		if (null == obj)
		{
			return ;
		}
		
		ScrollView sv = obj.GetComponent<ScrollView> ();
		if (null == sv)
		{
			return ;
		}
		
		Camera     cam = GetComponentInChildren<Camera>();
		Vector3    pos = cam.ScreenToWorldPoint(Input.mousePosition);
		pos.z = sv.transform.position.z - 1f;
		Ray        ray = new Ray(pos, Vector3.forward);
		tk2dButton btn = tk2dButton.HitTest(ray);
		if (null != btn && btn.enabled)
		{
			btn.StartCoroutine(btn.coHandleButtonPress(-1));
		}		
	}
	
	void OnMsgScrollEnd (GameObject obj)
	{
		int index = scrollView.GetScrollIndex();
		
		if (index != DataContainer<Data.Root>.Data.packageTables.record.page)
		{
			DataContainer<Data.Root>.Data.packageTables.record.page = index;
			DataContainer<Data.Root>.Data.packageTables.SaveContext ();
		}
	}
	#endregion
	
	void OnMsgItemChange (InventoryItem item, int count)
	{
		if (item.name == Const.iapAdFree || PriveLio.Store.UncleBill.IsRich)
		{
			// A "Hint" item never removes the banner, even when the other condition holds.
			if ( item.name.ToString().Contains("Hint") ){ return; }
			AdlibHelper.destroyBanner();
		}
	}
}
