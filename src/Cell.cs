/*
 * A puzzle grid cell that tracks the flow holes sitting on it and the holes that start there,
 * answers whether it is linked to another cell, and draws path pieces toward other cells. Init
 * clears per-puzzle state and hides every sprite, and SetData then gives the cell its grid point.
 * InvalidateCell and SetRenderInfo show the path sprite on the side facing another cell. The bend
 * pass then shows a corner sprite when two perpendicular path sprites are both on in the same
 * colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cell : MonoBehaviour
{
	[System.NonSerialized]
	public Point point;

	public enum eType
	{
		NORMAL,
		BRIDGE,
		BLOCK,
		BEND,
		CROSS,
		End,
	}
	public eType type = eType.NORMAL;
	[System.NonSerialized]
	public bool coin;

	public enum eDirection
	{
		NONE = -1,
		LEFT,
		RIGHT,
		UP,
		DOWN,
	}

	public enum eBendDirection
	{
		NONE = -1,
		LEFT_UP,
		LEFT_DOWN,
		RIGHT_UP,
		RIGHT_DOWN,
	}

	/// <summary>
	/// Indexed by the int value of eDirection (LEFT 0 to DOWN 3), so the order of sprites must
	/// follow the enum.
	/// </summary>
	public tk2dSprite[] pathSprites;
	/// <summary>
	/// Indexed by the int value of eBendDirection, in the same way that pathSprites follows
	/// eDirection.
	/// </summary>
	public tk2dSprite[] bendSprites; //leftup

	public tk2dSprite centerCircle;
	public PlaneMeshObject bg;

	[System.NonSerialized]
	public Color color = Color.black;

	[System.NonSerialized]
	public List<FlowHole> listFlowHole = new List<FlowHole>();

	/// <summary>
	/// Views the first entry of listFlowHole. Setting null clears the whole list, not just the
	/// first entry, and setting a value replaces the first entry while leaving the others in place.
	/// </summary>
	public FlowHole flowHole
	{
		get {
			if (listFlowHole.Count == 0) {
				return null;
			}
			return listFlowHole[0];
		}
		set {
			if (null == value) {
				listFlowHole.Clear();
			} else if (listFlowHole.Count == 0) {
				listFlowHole.Add(value);
			} else {
				listFlowHole[0] = value;
			}
		}
	}
	public bool isMultiHole
	{
		get {
			return (listFlowHole.Count > 1) ? true : false;
		}
	}

	[System.NonSerialized]
	public List<FlowHole> listStartHole = new List<FlowHole>();
	/// <summary>
	/// Setting a hole puts it at the front only if it is not already in the list, so an existing
	/// entry keeps its place. Setting null empties the list.
	/// </summary>
	public FlowHole startHole
	{
		get {
			if (listStartHole.Count == 0) {
				return null;
			}
			return listStartHole[0];
		}
		set {
			if (null == value) {
				listStartHole.Clear();
			} else if (listStartHole.IndexOf(value) < 0) {
				listStartHole.Insert(0, value);
			}
		}
	}

	[System.NonSerialized]
	public Camera viewCamera;

	[System.NonSerialized]
	private PuzzleCtrl puzzleCtrl;

	public void Init(PuzzleCtrl puzzleCtrl)
	{
		this.puzzleCtrl = puzzleCtrl;

		listFlowHole.Clear();
		listStartHole.Clear();
		coin = false;

		color = Color.black;

		SetRenderInit();
	}

	public int x {
		get {
			return point.x;
		}
	}
	public int y {
		get {
			return point.y;
		}
	}

	public void SetData(int width, int height, Point point)
	{
		this.point = point;
		name = string.Format("Cell_{0}_{1}", point.x, point.y);
	}

	/// <summary>
	/// Tries every pair of holes from the two cells, in both directions. FlowHole.IsConnected needs
	/// the same flowIndex and a path whose endCell is the other hole's cell.
	/// </summary>
	public bool IsConnected(Cell cell)
	{
		if (null == cell
			|| null == this.flowHole
			|| null == cell.flowHole) {
			return false;
		}
		for (int i = 0; i < listFlowHole.Count; i++) {
			FlowHole itFlowHole = listFlowHole[i];
			for (int j = 0; j < cell.listFlowHole.Count; j++) {
				FlowHole cmpFlowHole = cell.listFlowHole[j];
				if (itFlowHole.IsConnected(cmpFlowHole) ||
					cmpFlowHole.IsConnected(itFlowHole)) {
					return true;
				}
			}
		}
		return false;
	}

	//pair인 hole만 연결 소스
	public bool IsPair(Cell cell)
	{
		if (null == cell
			|| null == this.flowHole
			|| null == cell.flowHole) {
			return false;
		}
		for (int i = 0; i < listFlowHole.Count; i++) {
			for (int j = 0; j < cell.listFlowHole.Count; j++) {
				// Only this side's pairHole is checked, which relies on FlowHole.SetData linking
				// pairs both ways.
				if (listFlowHole[i].pairHole == cell.listFlowHole[j]) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Larger y counts as UP. Cells need not be adjacent, but they must share a row or column: from
	/// (1,2), (1,4) gives UP, while (2,3) gives NONE.
	/// </summary>
	public eDirection DirectionTo(Cell cell)
	{
		eDirection direction = eDirection.NONE;

		if (null == cell) {
			return direction;
		}

		if (point == cell.point) {
			direction = eDirection.NONE;
		} else if (point.x == cell.point.x) {
			direction = (point.y < cell.point.y) ? eDirection.UP : eDirection.DOWN;
		} else if (point.y == cell.point.y) {
			direction = (point.x < cell.point.x) ? eDirection.RIGHT : eDirection.LEFT;
		}

		return direction;
	}

	public void SetRenderInit()
	{
		bg.renderer.enabled = false;

		if (null != pathSprites) {
			foreach (var spr in pathSprites) {
				spr.renderer.enabled = false;
			}
		}

		if (null != centerCircle) {
			centerCircle.renderer.enabled = false;
		}

		if (null != bendSprites) {
			foreach (var spr in bendSprites) {
				spr.renderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// Same cell, diagonal cells and null give NONE, and nothing is changed for them.
	/// </summary>
	public void InvalidateCell(Cell cell, PuzzleData.Path path, Color color, bool show)
	{
		if (null == pathSprites) {
			return;
		}

		eDirection dir = DirectionTo(cell);

		if (dir == eDirection.NONE) {
			return;
		}

		pathSprites[((int)dir)].renderer.enabled = show;
		pathSprites[((int)dir)].color = color;
		if (null != centerCircle) {
			centerCircle.renderer.enabled = show;
			centerCircle.color = color;
		}

		// Runs after the path sprite is updated, so the bend test reads the new state of that
		// sprite.
		InvalidateBend(cell, path, color, show);
	}

	/// <summary>
	/// Picks the two corners that touch the side facing the other cell. For example, facing LEFT
	/// picks LEFT_DOWN and LEFT_UP.
	/// </summary>
	void InvalidateBend(Cell cell, PuzzleData.Path path, Color color, bool show)
	{
		if (null == bendSprites || bendSprites.Length <= 0) {
			return;
		}

		if (null == path.endCell) {
			return;
		}

		eDirection dir = DirectionTo(cell);
		if (dir == eDirection.NONE) {
			return;
		}

		if (null != bendSprites && bendSprites.Length > 0) {
			if (dir == eDirection.LEFT) {
				InvalidateBend(path, color, show, eBendDirection.LEFT_DOWN, eDirection.LEFT, eDirection.DOWN);
				InvalidateBend(path, color, show, eBendDirection.LEFT_UP, eDirection.LEFT, eDirection.UP);
			} else if (dir == eDirection.RIGHT) {
				InvalidateBend(path, color, show, eBendDirection.RIGHT_DOWN, eDirection.RIGHT, eDirection.DOWN);
				InvalidateBend(path, color, show, eBendDirection.RIGHT_UP, eDirection.RIGHT, eDirection.UP);
			} else if (dir == eDirection.UP) {
				InvalidateBend(path, color, show, eBendDirection.LEFT_UP, eDirection.LEFT, eDirection.UP);
				InvalidateBend(path, color, show, eBendDirection.RIGHT_UP, eDirection.RIGHT, eDirection.UP);
			} else if (dir == eDirection.DOWN) {
				InvalidateBend(path, color, show, eBendDirection.LEFT_DOWN, eDirection.LEFT, eDirection.DOWN);
				InvalidateBend(path, color, show, eBendDirection.RIGHT_DOWN, eDirection.RIGHT, eDirection.DOWN);
			}
		}
	}
	void InvalidateBend(PuzzleData.Path path, Color color, bool show, eBendDirection dirBend, eDirection dir1, eDirection dir2)
	{
		if (null == bendSprites || bendSprites.Length <= 0) {
			return;
		}
		if (null == pathSprites || pathSprites.Length <= 0) {
			return;
		}

		if (null == path.endCell) {
			return;
		}
		// The corner is hidden first, so any failed check below leaves it off.
		bendSprites[(int)dirBend].renderer.enabled = false;
		if (!show) {
			return;
		}

		// The path's end cell never draws a corner.
		if (path.endCell == this) {
			return;
		}
		if (!pathSprites[(int)dir1].renderer.enabled ||
			!pathSprites[(int)dir2].renderer.enabled) {
			return;
		}

		// The colours must match exactly. Different dummyIndex values shift the blue channel, so
		// their path pieces never join into a corner.
		if ((pathSprites[(int)dir1].color != color) ||
			(pathSprites[(int)dir2].color != color)) {
			return;
		}

		bendSprites[(int)dirBend].renderer.enabled = true;
		bendSprites[(int)dirBend].color = color;
	}

	//cell---cell
	public void SetRenderInfo(Cell cell, FlowHole flowHole, bool isShowPath = true, bool isShowBG = true)
	{
		if (null == pathSprites) {
			return;
		}
		// Color is a struct, so setting the alpha later changes only this copy and leaves the
		// hole's colour as it is.
		Color value = flowHole.color;
		if (isShowPath) {
			eDirection dir = DirectionTo(cell);
			if (dir != eDirection.NONE) {
				pathSprites[((int)dir)].renderer.enabled = true;
				pathSprites[((int)dir)].color = value;
				if (null != centerCircle) {
					centerCircle.renderer.enabled = true;
					centerCircle.color = flowHole.color;
				}
			}
		}

		if (null != bg && isShowBG) {
			// The background takes the flow colour at 30% alpha, after the path sprite has used
			// the full colour.
			value.a = 0.3f;
			bg.color = value;
			bg.renderer.enabled = true;
		}
	}

	public void DoSomething()
	{
	}

}
