/*
 * Holds a flow's drawn route as an ordered list of cells and keeps each cell's list of crossing
 * start holes, and its rendering, in step with that route. The path's owning hole is read from its
 * first cell. Trimming unmarks the hole from every cell it drops, and the Invalidate and Refresh
 * methods repaint cells from a chosen index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class PuzzleData
{
	[Serializable]
	public class Path : List<Cell>
	{
		public Cell startCell { get { return Count > 0 ? this[0] : null; } }
		public Cell endCell { get { return Count > 0 ? this[Count - 1] : null; } }

		public List<Point> ToListPoint()
		{
			var list = new List<Point>();
			foreach(Cell cell in this)
			{
				list.Add(cell.point);
			}
			return list;
		}

		public bool Trim(Cell cell, FlowHole startHole)
		{
			if(Count <= 0) return false;
			var index = IndexOf(cell);
			if(index < 0) return false;
			return Trim(index, startHole);
		}

		//0 ~ Count - 1
		public bool Trim(int index, FlowHole startHole)
		{
			if(Count <= 0) return false;
			if(index < 0 || index >= Count) return false;
			// With a start hole, the cut fails unless the cell at index already lists that hole;
			// if it does, the hole is unmarked from that cell to the end before the cells are
			// removed.
			if(null != startHole)
			{
				var cell = this[index];
				if(cell.listStartHole.IndexOf(startHole) < 0)
					return false;

				InitItem(index, startHole);        
			}

			// Cutting at index keeps entries 0 to index-1, so a 5-cell path cut at 2 keeps 2
			// cells.
			if(0 == index)
				Clear();
			else RemoveRange(index, Count - index);
			return true;
		}

		public void InitItem(int index, FlowHole startHole)
		{
			for (int i = index; i < Count; ++i)
			{
				var cell = this[i];

				cell.listStartHole.Remove(startHole);          
			}
		}

		public int IndexOf(Cell cell)
		{
			int i = 0;
			while(i < Count)
			{
				if(this[i] != cell)
				{
					// Instead of stepping by one, this skips ahead by the grid distance between
					// the target and the current cell. When consecutive entries are adjacent
					// cells, the target cannot be fewer entries away than that, so a target 3
					// cells from entry 0 jumps straight to entry 3.
					i += Mathf.Abs(cell.point.x - this[i].point.x) + Mathf.Abs(cell.point.y - this[i].point.y);
				}
				else
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns -1 unless this path belongs to its start hole. A normal cell is cut where it is
		/// touched; a special cell is crossed freely unless the drag comes along the path, and is
		/// cut only when it comes from its own predecessor, otherwise one past it.
		/// </summary>
		public int GetCutIndex(Cell cell, Cell prevCell)
		{
			if(null == startCell || null == startCell.flowHole) return -1;

			var startHole = startCell.flowHole;
			if(null == startHole || startHole.path != this)
				return -1;

			var index = IndexOf(cell);
			if(index < 0) return index;
			if(Cell.eType.NORMAL != cell.type && null != prevCell)
			{

				if(prevCell.listStartHole.IndexOf(startHole) < 0)
					return -1;
				// The index moves one past the cell when prevCell is an End cell, when the entry
				// before the cell is an End cell, or when prevCell is not that entry; at index 0
				// only the first test applies.
				if(!(Cell.eType.End != prevCell.type
				   && (0 >= index || Cell.eType.End != this[index - 1].type)
				   && (0 >= index || prevCell == this[index - 1])))
				{
					index = index + 1;
				}
			}

			return index;
		}

		public void InvalidateBackground(bool show, int index = 0)
		{
			if(null == startCell || null == startCell.flowHole) return;
			var startHole = startCell.flowHole;
			if(null == startHole) return;

			for (int i = index; i < Count; ++i)
			{
				var cell = this[i];

				// Cells crossed by no hole keep their background. Otherwise the color averages the
				// crossing holes' colors, with alpha 0.2 plus 0.1 per hole counted, so two holes
				// give 0.4; with show false this path's own hole is left out.
				if(cell.listStartHole.Count <= 0) continue;
				
				int count = 0;
				Color color = Color.black;
				foreach(var hole in cell.listStartHole)
				{
					if(!show && hole == startHole) continue;
					var c = hole.color;
					color.r += c.r; color.g += c.g; color.b += c.b;
					count ++;
				}
				color.r /= count;
				color.g /= count;
				color.b /= count;
				color.a = 0.2f + count * 0.1f;
				cell.bg.color = color;
				cell.bg.renderer.enabled = (show || count > 0);
			}
		}

		public void InvalidatePath(bool show, int index = 0)
		{
			if(null == startCell || null == startCell.flowHole) return;
			var startHole = startCell.flowHole;
			if(null == startHole) return;

			var color = startHole.color;
			for (int i = index; i < Count; ++i)
			{
				var cell = this[i];
				Cell prevCell = (i > 0) ? this[i - 1] : null;
				
				if(null != prevCell)
				{
					prevCell.InvalidateCell(cell, this, color, show);
					if(i == index && null != prevCell.centerCircle)
						prevCell.centerCircle.renderer.enabled = true;
				}
				
				cell.InvalidateCell(prevCell, this, color, show);
			}
		}
		
		public void Refresh(FlowHole startHole, bool isShowPath, bool isShowBG, int index = -1)
		{        
			Cell prevCell = null;
			for (int i = 0; i < Count; ++i)
			{
				// A non-negative index stops before that entry, so index 3 refreshes entries 0 to
				// 2; -1 refreshes them all.
				if(index >= 0 && i >= index) 
					break;
				
				var cell = this[i];
				cell.SetRenderInit();
				cell.SetRenderInfo(prevCell, startHole, isShowPath, isShowBG);
				if(null != prevCell)
				{
					prevCell.SetRenderInfo(cell, startHole, isShowPath, isShowBG);
				}
				prevCell = cell;
			}
		}
	}
}
