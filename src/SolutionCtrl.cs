/*
 * Shows how many Solution items the wallet holds and spends one to reveal the current level's
 * solution. It listens to wallet changes from Awake until OnDestroy. A level is charged only once,
 * because its record keeps the solution flag.
 */
using UnityEngine;
using Data;
using PriveLio;

public class SolutionCtrl : MonoBehaviour 
{
	public tk2dTextMesh textSolutions;
	public PuzzleCtrl puzzleCtrl;
	void Awake()
	{
		Wallet.itemChangedCallback += OnChangeInventoryCount;
		
	}
	
	void OnDestroy()
	{
		Wallet.itemChangedCallback -= OnChangeInventoryCount;
	}
	
	void Start()
	{
		OnChangeInventoryCount(Wallet.Get("Solution"));
	}
	
	void OnChangeInventoryCount(InventoryItem item, int offset = 0)
	{
		if(item == null || item.id != "Solution") return;
		
		int count = item.count;
		// A count of 0 shows + instead of x 0.
		textSolutions.text = string.Format("{0}", count != 0 ? "x " + count : "+");
		textSolutions.Commit();
	}
	
	void OnBtnUseSolution(GameObject obj)
	{
		if(!DataContainer<Data.Root>.Data.currentLevel.record.solution)
		{
			int itemCount = Wallet.GetItemCount("Solution");
			// With no items left, an alert offers the solution store instead of revealing.
			if(itemCount <= 0)
			{
				Platform.SystemAlert("IDM_SOLUTION", "IDM_SOLUTION_NO", "IDM_YES", "IDM_NO", (isOK) => {
					if(isOK)
					{
						Scene.ShowPopup("StorePopupSolution");
					}
				});
				return;
			}
			DataContainer<Data.Root>.Data.currentLevel.record.solution = true;
			DataContainer<Data.Root>.Data.currentLevel.SaveContext();
			Wallet.Use("Solution", 1);
			Wallet.Save();
		}
		puzzleCtrl.solution = true;
	}
}
