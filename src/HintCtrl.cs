/*
 * Keeps the hint count label in step with the wallet and spends one hint per successful hint
 * request to the puzzle.
 */
using System;
using UnityEngine;
using PriveLio;

public class HintCtrl : MonoBehaviour
{		
	public tk2dTextMesh textHints;
	public PuzzleCtrl puzzleCtrl;
	
	void Awake ()
	{
		Wallet.itemChangedCallback += OnChangeInventoryCount;
	}

	void OnDestroy ()
	{
		Wallet.itemChangedCallback -= OnChangeInventoryCount;
	}
	
	void Start ()
	{
		OnChangeInventoryCount (Wallet.Get("Hint"));
	}
	
	/// <summary>
	/// inventory 개수변경 메시지 받는 콜백
	/// </summary>
	/// <param name="item">
	/// A <see cref="InventoryItem"/>
	/// </param>
	/// <param name="offset">
	/// 변경된 Item수량
	/// A <see cref="System.Int32"/>
	/// </param>
	void OnChangeInventoryCount (InventoryItem item, int offset = 0)
	{
		// Every inventory change arrives here, so anything other than the "Hint" item is ignored.
		if (null == item || item.id  != "Hint")
		{
			return ;
		}

		int count = item.count;

		// A count of 3 shows "3 x", and zero shows "+" to invite a purchase.
		textHints.text = string.Format ("{0}", count == 0 ? "+" : count.ToString () + " x");
		textHints.Commit ();
	}
	
	
	
	void OnBtnUseHint (GameObject obj)
	{
		
		UnityEngine.Debug.Log("click");
		int hintCount = PriveLio.Wallet.GetItemCount ("Hint");
		
		// With no hints left, a confirmed alert opens the store popup and nothing is spent.
		if ( hintCount <= 0 )
		{
			
			Platform.SystemAlert ( "IDM_HINT", "IDM_HINT_NO", "IDM_YES", "IDM_NO"
				, (bool isOK) =>
			{
				if (isOK)
				{
						Scene.ShowPopup("StorePopup",null);						
				}
			}
				);
			return;
		}
		// A hint is taken from the wallet and saved only when the puzzle reports that it applied
		// one.
		if ( null != puzzleCtrl && puzzleCtrl.ProcessHint() )
		{
			Wallet.Use ("Hint", 1);
			Wallet.Save ();
		}
	}
}
