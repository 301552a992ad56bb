/*
 * Draws a spinning pie marker for a cell shared by several flow holes, with one colored slice per
 * hole, turning at a random speed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using PriveLio;

public class WindMill : MonoBehaviour
{
	public List<tk2dSprite> listSprite;
	[NonSerialized]
	public Cell cell;

	public void Init()
	{
		cell = null;
		for (int i = 0; i < listSprite.Count; ++i)
		{
			listSprite[i].renderer.enabled = false;
		}
	}

	public void SetData(Cell cell)
	{
		this.cell = cell;
		int len = cell.listFlowHole.Count;
		for (int i = 0; i < listSprite.Count; ++i)
		{
			if(i >= len)
				listSprite[i].renderer.enabled = false;
			else
			{
				// Each slice uses a sprite chosen by the hole count, and slices are spread evenly,
				// e.g. three holes sit at 0, 120 and 240 degrees. Holes beyond the sprite list are
				// not drawn.
				listSprite[i].spriteName = string.Format("128circle_{0}piece", len);
				listSprite[i].color = Data.Const.FlowColors[cell.listFlowHole[i].flowIndex];
				listSprite[i].renderer.enabled = true;
				listSprite[i].transform.localEulerAngles = Vector3.back * (360f / len * i);
			}
		}
		StartCoroutine(Wheeling());
	}

	IEnumerator Wheeling()
	{
		transform.localEulerAngles += Vector3.back * UnityEngine.Random.Range(0f, 360f);
		// The marker starts at a random angle and turns each frame at 20 to 60 degrees per second,
		// in a randomly chosen direction.
		var angle1 = UnityEngine.Random.Range(-20f, -60f);
		var angle2 = UnityEngine.Random.Range(+20f, +60f);
		var angle = UnityEngine.Random.value < 0.5f ? angle1 : angle2;
		while(true)
		{
			yield return 0;
			transform.localEulerAngles += Vector3.back * Time.deltaTime * angle;
		}
	}
}
