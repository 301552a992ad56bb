/*
 * Generic scrolling list that pairs each model of type T with a generated row GameObject inside an
 * NGUI grid. The constructor either instantiates a prefab or builds a bare grid, and also picks up
 * the optional inner and outer frame sprites. Subclasses must call SetLayoutFunc before Add,
 * because Add hands every new row to that callback to be filled in. _itemList is the record of
 * model and view pairs. Add, the removals and Clear change it, UpdateGrid recomputes frame and
 * collider sizes from its count, and SetToTop resets the enclosing draggable panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PriveLio;

public class GridContainer<T> {

	/// <summary>
	/// Fills a freshly created row for its model and reports through clickable whether Add should
	/// attach a button.
	/// </summary>
	public delegate void LayoutFunc(T model, GameObject view, out bool clickable);
	protected struct Entry
	{
		public T model;
		public GameObject view;
		public Entry(T m, GameObject go){
			model = m;
			view = go;
		}
	}
	/// <summary>
	/// Kept in insertion order; GetModelAt and GetViewAt index into this order.
	/// </summary>
	protected List<Entry> _itemList = new List<Entry>();
	
	protected UIGrid _grid;
	protected UISlicedSprite _inner;
	protected UISlicedSprite _outer;
	protected UISprite _separator;
	/// <summary>
	/// Points at the sizer sprite of the most recently added row, or at whatever the layout
	/// callback assigns when useCustomSizer is set.
	/// </summary>
	public UIWidget _sizer;
	
	protected GameObject _gridRoot;
	
	protected Vector2 _size;
	public bool useCustomSizer = false;

	private LayoutFunc _layoutFunc;

	public GridContainer(GameObject parent, float cellWidth, float cellHeight, string prefabName)
	{
		// With a prefab name, the root comes from that prefab, which must contain a child named
		// grid. With null, a bare vertical grid is created that has no frames and no root
		// collider.
		if( prefabName != null ){
			GameObject prefab = PlatformUI.LoadPrefab(prefabName, false);
			_gridRoot = NGUITools.AddChild(parent, prefab);
			_grid = _gridRoot.transform.Find("grid").GetComponent<UIGrid>();
			NGUITools.AddWidgetCollider(_gridRoot);
		}
		else{
			_gridRoot = NGUITools.AddChild(parent);
			_gridRoot.name = "_gridContainer::" + typeof(T).FullName;
			_grid = _gridRoot.AddComponent<UIGrid>();
			_grid.arrangement = UIGrid.Arrangement.Vertical;
		}

		_gridRoot.AddComponent<UIDragPanelContents>();

		// Both frames are optional; their scale starts at one cell and is recomputed by
		// UpdateGrid.
		if( _gridRoot.transform.Find("inner") != null ){
			_inner = _gridRoot.transform.Find("inner").GetComponent<UISlicedSprite>();
			_inner.transform.SetLocalScaleXY( cellWidth, cellHeight);
		}
		if( _gridRoot.transform.Find("outer") != null ){
			_outer = _gridRoot.transform.Find("outer").GetComponent<UISlicedSprite>();
			_outer.transform.SetLocalScaleXY( cellWidth, cellHeight);
		}

		_grid.cellHeight = cellHeight;
		_grid.cellWidth = cellWidth;

		// override dragfinished handler
		UIDraggablePanel panel = NGUITools.FindInParents< UIDraggablePanel >(_grid.gameObject);
		if (panel != null){
			panel.onDragFinished = DragFinished;
		}
	}

	public UIGrid grid { get{ return _grid; } }

	public Bounds bounds {
		// Reads _outer, so it requires a prefab that supplied the outer frame.
		get{ return new Bounds(_outer.transform.localPosition, _outer.transform.localScale); }
	}
	
	private void DragFinished(){
		UIDraggablePanel panel = NGUITools.FindInParents< UIDraggablePanel >(_grid.gameObject);
		// A horizontal list too short to scroll springs back to the horizontal centre, relative
		// position 0.5.
		if( _grid.arrangement == UIGrid.Arrangement.Horizontal && !panel.shouldMoveHorizontally ){
			panel.SpringToRelative(0.5f, 0);
		}
	}

	public void SetLayoutFunc( LayoutFunc layoutFunc ){
		_layoutFunc = layoutFunc;
	}
	
	public void UpdateGrid() {
		if ( _grid.arrangement == UIGrid.Arrangement.Horizontal ){
			// Size covers every cell along the arrangement axis; for example, 3 vertical rows of
			// height 140 and width 500 give 500 by 420.
			_size.x = _grid.cellWidth * _itemList.Count;
			_size.y = _grid.cellHeight;
		}
		else{
			_size.x = _grid.cellWidth;
			_size.y = _grid.cellHeight * _itemList.Count;
		}
		
		_grid.Reposition();
		
		Vector2 inner = _size;
		// Centres the frames on rows that the grid lays out downward from the origin; for 3 rows
		// of 140 this gives -210 + 70 - 1.5 = -141.5.
		float y = -_size.y / 2 + _grid.cellHeight / 2;
		y -= 0.5f * _itemList.Count;

		// The inner frame gets 20 units of padding and the outer frame 50 in total, so 500 by 420
		// becomes 520 by 440 and then 550 by 470.
		inner += Vector2.one * 20;
		if( _inner ){
			_inner.transform.SetLocalPositionXY( 0, y );
			_inner.transform.SetLocalScaleXY( inner.x, inner.y );
		}
		
		inner += Vector2.one * 30;
		if( _outer ){
			_outer.transform.SetLocalPositionXY( 0, y );
			_outer.transform.SetLocalScaleXY( inner.x, inner.y );
		}

		BoxCollider col = _gridRoot.collider as BoxCollider;
		if( col != null )
		{
			col.center = new Vector3( 0, y );
			// The root collider covers the outer frame enlarged by a factor of 1.3.
			col.size = new Vector3( inner.x, inner.y ) * 1.3f;
		}
	}
	
	public void SetToTop(){
		UIDraggablePanel panel = NGUITools.FindInParents< UIDraggablePanel >(_grid.gameObject);
		Vector2 pos = Vector2.zero;
		// Requires an enclosing draggable panel; a horizontal list that cannot scroll resets to
		// the centre instead of the left edge.
		if( _grid.arrangement == UIGrid.Arrangement.Horizontal && !panel.shouldMoveHorizontally ){
			pos.x = 0.5f;
		}
		panel.relativePositionOnReset = pos;
		panel.ResetPosition();
	}

	private UIDraggablePanel GetDraggablePanel(){
		return NGUITools.FindInParents< UIDraggablePanel >(_grid.gameObject);
	}
	
	public void AddItemArray(T[] itemList)
	{
		foreach( var item in itemList ){
			Add( item );
		}
		UpdateGrid();
	}
	
	public GameObject Add(T item)
	{
		var goItem = NGUITools.AddChild(_grid.gameObject);

		// Without a custom sizer, each row gets a sprite that is almost invisible (alpha 1 of
		// 255). It fills the whole cell and becomes the button's tint target.
		if( !useCustomSizer ){
			// size sprite
			var szr = NGUITools.AddWidget<UISlicedSprite>(goItem);
			szr.gameObject.name = "sizer";
			szr.atlas = PlatformUI.Instance.platformAtlas;
			szr.spriteName = "white";
			szr.color = new Color32( 0, 0, 0, 1 );
			szr.transform.SetLocalScaleXY( _grid.cellWidth, _grid.cellHeight );
			szr.depth = 3;
			szr.MakePixelPerfect();
			_sizer = szr;
		}

		bool clickable = false;
		// _layoutFunc must be set before the first Add.
		_layoutFunc(item, goItem, out clickable);
        if (clickable)
        {
            UIButton button = goItem.AddComponent<UIButton>();
            button.pressed = new Color32(75, 75, 75, 255);
            if( _sizer != null ) button.tweenTarget = _sizer.gameObject;
        }
		// The collider is added after layout so that it fits the widgets the callback created.
		NGUITools.AddWidgetCollider(goItem);
		
		// Lets dragging on a row scroll the enclosing panel.
		goItem.AddComponent<UIDragPanelContents>();
		
		_itemList.Add( new Entry(item, goItem) );
		
		return goItem;
	}

	public void RemoveByModel(T m){
		// If no entry matches, FindIndex returns -1 and RemoveAt then throws.
		int idx = _itemList.FindIndex(item => item.model.Equals(m) );
		RemoveAt(idx);
	}
	
	public void RemoveByView(GameObject v){
		int idx = _itemList.FindIndex(item => item.view == v );
		RemoveAt(idx);
	}

	private void RemoveAt(int idx){
		// Destroying the view and removing the entry together keeps the list and the scene in
		// step.
		GameObject.Destroy(_itemList[idx].view);
		_itemList.RemoveAt(idx);
	}
	
	public void Clear(){
        _itemList.ForEach(item => GameObject.Destroy(item.view));
		_itemList.Clear();
	}

	public void Setseparator(UISprite sep){ _separator = sep; }
	
	public T GetModelAt( int idx  ){
		return _itemList[idx].model;
	}
	
	public GameObject GetViewAt( int idx ){
		return _itemList[idx].view;
	}
	
	public int Count { get{ return _itemList.Count; } }

	protected void AddHorizontalSeparator(GameObject parent){
		// separator sprite
		var sprite = NGUITools.AddWidget<UITiledSprite>(parent);
		sprite.atlas = PlatformUI.Instance.platformAtlas;
		sprite.spriteName = "white";
		sprite.color = new Color32( 70, 70, 70, 200 );
		// The separator is a 2-unit line across the full cell width at the bottom edge of the row.
		sprite.transform.SetLocalPositionXY( 0, -_grid.cellHeight/2);
		sprite.transform.SetLocalScaleXY( _grid.cellWidth, 2);
		sprite.gameObject.name = "separator";
		sprite.MakePixelPerfect();
	}
}
