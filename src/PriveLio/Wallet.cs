/*
 * Static front for the wallet: every read and change forwards to the single WalletInstance.
 * Platform.InitSocialPlatform creates that instance only when asked to load the wallet; until then
 * instance is null and the forwarding members throw. The Fire methods raise coin and item events
 * for subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
	/// 지갑. Platform.InitSocialPlatform 이 instance 를 만들고 읽어 들입니다.
	public static class Wallet
	{
		internal static WalletInstance instance;

		public static event Action<InventoryItem, int> itemChangedCallback;
		public static event Action<int> coinCallback;

		public static int balance
		{
			get { return instance.balance; }
		}

		public static string balanceString
		{
			get { return instance.balanceString; }
		}

		public static List<InventoryItem> inventory
		{
			get { return instance.inventory; }
		}

		public static InventoryItem Get(string id)
		{
			return instance.Get(id);
		}

		public static int GetItemCount(string id)
		{
			return instance.GetItemCount(id);
		}

		public static void Gain(string id, int count)
		{
			instance.Gain(id, count);
		}

		public static void Gain(ShopItem item)
		{
			instance.Gain(item);
		}

		public static void GainGameMoney(int amount)
		{
			instance.GainGameMoney(amount);
		}

		public static bool Use(string id, int count)
		{
			return instance.Use(id, count);
		}

		public static bool Save()
		{
			return instance.Save();
		}

		/// <summary>
		/// Raising with no subscribers does nothing; offset is passed through as given.
		/// </summary>
		public static void FireCoinEvent(int offset)
		{
			if (coinCallback != null)
				coinCallback(offset);
		}

		public static void FireItemChangedEvent(InventoryItem item, int offset)
		{
			if (itemChangedCallback != null)
				itemChangedCallback(item, offset);
		}

		/// <summary>
		/// Only logs the loaded balance and item count; it raises no event.
		/// </summary>
		public static void FireLoadingDoneEvent()
		{
			Debug.Log("Wallet loaded : balance " + instance.balance + ", items " + instance.inventory.Count);
		}
	}
}
