/*
 * Builds the level-select screen for the current package. DoDataExchange first lays out one stage
 * widget per level in pages of 30, then builds a scroll anchor, page dot and optional title per
 * page from the resulting widget count, so the two calls must stay in that order. Stage widgets
 * are reused between refreshes, while dots, titles and anchors are destroyed and rebuilt each
 * time. Scroll callbacks keep the large dot and the package's saved page in step, and a stage
 * click stores the level and switches to the puzzle scene.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Data;
using PriveLio;
using PriveLio.Extension;

public class LevelSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	#region PublicProperties
	/// <summary>
	/// A page is a grid of 5 columns by 6 rows, so each page holds 30 stages.
	/// </summary>
	public const int width = 5;
	public const int height = 6;
	public const int group = 30;
	#endregion
	
	#region PrivateProperties
	
	[HideInInspector]
	[SerializeField]
	GameObject parentScrollPages;
	
	[HideInInspector]
	[SerializeField]
	tk2dTextMesh stageName;

	public ScrollView scrollView;
	
	List<StageWidgetHandler> widgets = new List<StageWidgetHandler>();
	List<PageCommentWidgetHandler> listPageComment = new List<PageCommentWidgetHandler>();
	List<DotWidgetHandler> listDot = new List<DotWidgetHandler>();

	#endregion
	
	#region IHandlerBase Members
	
	public void DoDataExchange ()
	{
		CreateWidget ();
		CreatePage ();
	}
	
	#endregion
	
	#region Private Methods
	
	/// <summary>
	/// Reuses the widget at this index when one exists, otherwise creates one and appends it, so
	/// indices match level numbers.
	/// </summary>
	StageWidgetHandler GetRecycledWidget (int index)
	{
		StageWidgetHandler widget = null;
		
		if( index < widgets.Count ){
			widget = widgets[index];
		}else{
			widget = Widget.Create<StageWidgetHandler>();
			widgets.Add( widget );
		}
		return widget;
	}
	
	
	void CreateWidget ()
	{
		Package package = DataContainer<Root>.Data.currentPackage;
		// The package colour array supplies four bytes in order red, green, blue, alpha.
		stageName.color = new Color32( package.color[0], package.color[1], package.color[2], package.color[3] );
		stageName.text = package.display;
		stageName.Commit();

		// Each page is shifted 15 units to the right, which matches the anchor spacing in
		// CreatePage.
		float term = 15f;
		for ( int i = 0; i < package.levelTables.levels.Length; i++ )
		{
			Level data = package.levelTables.levels[i];
			data.num = i;
			StageWidgetHandler widget = GetRecycledWidget (i);
			widget.transform.parent = scrollView.itemRoot.transform;
			var newPos = Vector3.zero;
			// For level 37: column 37%5=2 gives x=0, plus 15 for page 1, so x=15; row (37%30)/5=1
			// gives y=-2.2*(1-2.5)=3.3, so rows run from 5.5 down to -5.5.
			newPos.x = 2.2f * ( (i % width)-2f ) + term*(i/group);
			newPos.y = -2.2f*( ((i%group)/width)-2.5f );
			widget.transform.localPosition = newPos;
			widget.SetData (data);
		}

		// Widgets left over from a package with more levels are destroyed and removed, so the list
		// length equals the level count.
		while( widgets.Count > package.levelTables.levels.Length)
		{
			for(int i = package.levelTables.levels.Length; i < widgets.Count; i++)
			{				
				Destroy(widgets[i].gameObject);
			}			
			widgets.RemoveRange(package.levelTables.levels.Length, widgets.Count -  package.levelTables.levels.Length);
		}
	}

	void CreatePage ()
	{
		Package package = DataContainer<Root>.Data.currentPackage;
		
		foreach (PageCommentWidgetHandler c in listPageComment)
		{
			Destroy(c.gameObject);
		}
		listPageComment.Clear ();

		foreach (DotWidgetHandler d in listDot)
		{
			Destroy(d.gameObject);
		}
		listDot.Clear ();

		foreach (GameObject item in scrollView.items)
		{
			Destroy(item);
		}
		scrollView.items.Clear();

		float term = 15f;
		// Rounds up: 65 widgets give 2 full pages plus 1 partial page, so 3 pages.
		int pageMaxCount = widgets.Count/group;
		if(widgets.Count%group != 0) pageMaxCount++;
		for(int i = 0; i < pageMaxCount; i++)
		{
			GameObject target = new GameObject("scroll_dummy_" + i.ToString());
			target.transform.parent = scrollView.itemRoot.transform;
			// These empty objects are the scroll stops, one per page at the same 15-unit spacing
			// as the stage grid.
			target.transform.localPosition = Vector3.right * i * term;
			scrollView.items.Add( target );


			
			DotWidgetHandler dotWidget = Widget.Create<DotWidgetHandler>();
			dotWidget.transform.parent = parentScrollPages.transform;
			// Centres the dots around zero, 0.7 apart; with 3 pages, i=0,1,2 give x=-0.7, 0 and
			// 0.7.
			var setPos = Vector3.left * ((pageMaxCount-1)/2f - i%pageMaxCount) * 0.7f;
			dotWidget.SetData( setPos );
			listDot.Add( dotWidget );

			// A page without a title gets no comment; it keeps its scroll anchor and dot.
			if( package.levelTables.pages==null || (i > package.levelTables.pages.Length-1) || package.levelTables.pages[i] == null ) continue;
			
			PageCommentWidgetHandler comment = Widget.Create<PageCommentWidgetHandler>();
			comment.transform.parent = scrollView.itemRoot.transform;
			var position = Vector3.up * 7.1f + Vector3.left *5.6f + Vector3.right * i * term;
			string title = package.levelTables.pages[i].title;
			comment.SetData( title, position, true );			
			listPageComment.Add( comment );
		}
		// Restores the package's saved page without animation, then enlarges the matching dot.
		scrollView.SetScrollIndex (DataContainer<Data.Root>.Data.currentPackage.record.page, 0f);
		RefreshScrollPage (scrollView);
	}
	 
	#endregion

	#region IGameState implementation
	public void OnEnterScene (GameObject lastScene)
	{
		Wallet.itemChangedCallback += OnMsgItemChange;
		Scene.ShowOverlay("TopMenu",true,false);
	}
		
	public void OnLeaveScene ()
	{
		Wallet.itemChangedCallback -= OnMsgItemChange;
		Scene.ShowOverlay("TopMenu",false,false);
	}	
	#endregion
	
	#region IHandlerBase Members
	
	public void OnClick_stage (StageWidgetHandler handler)
	{
		// Clicks are acted on only while the scroll view's marginLock is true.
		if (false == scrollView.marginLock)
		{
			return ;
		}
		DataContainer<Root>.Data.currentLevel = handler.data;
		Scene.ChangeTo ("PuzzlePlayScene", 0.5f);
	}
	
	#endregion
	
	#region ScrollView Delegate
	void OnMsgScrollBegin (GameObject obj)
	{
		Camera     cam = GetComponentInChildren<Camera>();
		// Casts a ray along +z from the touch point, just in front of the scroll view, and presses
		// any enabled button it hits.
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
		RefreshScrollPage (scrollView);
		int index = scrollView.GetScrollIndex();
		// The package context is saved only when the page has actually changed.
		if (index != DataContainer<Root>.Data.currentPackage.record.page )
		{
			DataContainer<Root>.Data.currentPackage.record.page = index;
			DataContainer<Root>.Data.currentPackage.SaveContext ();
		}
	}
	
	void RefreshScrollPage (ScrollView scrollView)
	{
		int index = scrollView.GetScrollIndex();
		for (int i = 0; i < listDot.Count; i++)
		{
			listDot[i].transform.localScale = (i==index)? Vector3.one * 1 : Vector3.one * 0.5f;
		}
	}
	
	void OnMsgItemChange (InventoryItem item, int count)
	{
		// The banner is removed when the changed item is the ad-free purchase or whenever
		// UncleBill.IsRich is set.
		if (item.name == Const.iapAdFree || PriveLio.Store.UncleBill.IsRich)
		{
			AdlibHelper.destroyBanner();
		}
	}	
	#endregion
}
