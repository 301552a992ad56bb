/*
 * Shows the wallet's coin balance as "x" plus the number, updating on every coin callback while
 * the object exists.
 */
using UnityEngine;
using PriveLio;

public class CoinCtrl : MonoBehaviour
{
	public tk2dTextMesh textMoney;
	
	#region UnityEngine.MonoBehaviour Method
	void Awake ()
	{
		Wallet.coinCallback += OnChangeCoinCount;
	}
	
	void OnDestroy ()
	{
		Wallet.coinCallback -= OnChangeCoinCount;
	}
	
	void Start ()
	{
		OnChangeCoinCount (0);
	}
	#endregion
	
	#region Private Method
	void OnChangeCoinCount (int offset)
	{
		// The offset is not used; the full balance is reread each time, so the Start call with 0
		// still shows the right total.
		int coin = Wallet.balance;
		
		textMoney.text = string.Format ("x{0}", coin);
		textMoney.Commit ();
	}
	#endregion
	
}
