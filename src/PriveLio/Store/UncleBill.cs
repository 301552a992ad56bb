using System;
using UnityEngine;

namespace PriveLio.Store
{
	/// 인앱 결제(BillingStore)와 광고 제거 여부.
	public static class UncleBill
	{
		/// 비소모품(광고 제거, 유료 패키지)을 하나라도 가졌으면 광고를 띄우지 않습니다.
		public static bool IsRich
		{
			get { return Wallet.instance != null && Wallet.instance.hasNonConsumable; }
		}

		/// 상점을 열기 전 결제 서비스 준비
		public static void PrepareToOpen(Action<bool> callback)
		{
			Platform.SafeCallback(callback, true);
		}

		public static void AskForBuy(string priceID, bool consumable, Action<bool> callback)
		{
			Debug.Log("UncleBill.AskForBuy : " + priceID);
			BillingStore.Purchase(priceID, consumable, (bool success) =>
			{
				Debug.Log("UncleBill.AskForBuy : " + priceID + " result : " + success);
				Platform.SafeCallback(callback, success);
			});
		}

		/// 스토어가 알려 준 비소모품 중 지갑에 없는 것을 되돌리고 저장한 뒤 priceID 들을 넘깁니다.
		public static void RestoreAllPurchases(Action<string[]> callback)
		{
			BillingStore.Restore((string[] priceIDs) =>
			{
				foreach (string priceID in priceIDs)
				{
					ShopItem item = Platform.Info.GetShopItemByPriceID(priceID);
					if (item != null && !item.consumable && Wallet.GetItemCount(item.rewards[0].itemId) <= 0)
						Wallet.Gain(item);
				}
				Wallet.Save();
				Platform.SafeCallback(callback, priceIDs);
			});
		}

		/// 스토어에서 keyword 로 만든 회사의 앱을 찾습니다.
		public static void SearchStore(string keyword)
		{
			Application.OpenURL("market://search?q=pub:" + keyword);
		}
	}
}
