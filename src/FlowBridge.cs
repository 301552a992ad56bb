/*
 * Holds one cell and sits 1.5 units forward of that cell's local position at unit scale; Init
 * clears the cell reference.
 */
using UnityEngine;

public class FlowBridge : MonoBehaviour
{
	[System.NonSerialized] 
	public Cell      cell;
	public tk2dSprite  inPath;
	public tk2dSprite  outPath;
	
	public void Init ()
	{
		cell = null;
	}
	
	public void SetData (Cell cell)
	{	
		this.cell = cell;
		transform.localPosition = cell.transform.localPosition + Vector3.forward * 1.5f;
		transform.localScale = Vector3.one;
	}

}
