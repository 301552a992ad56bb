// Stand-in for NGUI's UIGrid: lays its active children out in cells, in a row or a column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth;
	public float cellHeight;
	public bool sorted;

	// Left to right or top down from the grid's origin, by name when sorted; children hidden themselves are skipped.
	public void Reposition(){
		var list = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) list.Add(child);
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++) {
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * i, 0, z) : new Vector3(0, -cellHeight * i, z);
		}
	}
}
