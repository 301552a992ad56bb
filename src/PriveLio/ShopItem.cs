namespace PriveLio
{
	/// 상점 상품. prices 는 스토어별 칸(0 기본, 1 Google, 2 Tstore, 3 Olleh), 없는 칸은 0 을 씁니다.
	public class ShopItem
	{
		/// Virtual 은 코인, Cash 는 스토어 결제, Action 은 prices[0] 의 name(대상 GameObject)에 priceID(메서드)를 보냅니다.
		public enum Type { Virtual, Cash, Action }
		public enum Category { Item, Coin, Reward }

		public class Package
		{
			/// 코인 보상의 itemId
			public const string coinId = "coin";

			public string itemId;
			public int count;

			public bool IsCoin
			{
				get { return itemId == coinId; }
			}

			public bool IsInfinite
			{
				get { return count < 0; }
			}

			/// 지갑에 있는 아이템(없으면 null)
			public InventoryItem GetItem()
			{
				return Wallet.Get(itemId);
			}
		}

		public string id;
		public Type type;
		public bool consumable;
		public LocalizedString name = new LocalizedString();
		public LocalizedString description = new LocalizedString();
		public bool showCount;
		public bool enabled = true;
		public Category shopCategory;
		public Package[] rewards = new Package[0];
		public Price[] prices = new Price[0];

		/// 켜져 있고, 비소모품이면 아직 갖고 있지 않을 때
		public bool IsSellable
		{
			get
			{
				if (!enabled)
					return false;
				if (consumable || rewards.Length == 0)
					return true;
				return Wallet.GetItemCount(rewards[0].itemId) <= 0;
			}
		}

		public bool IsCoinPrice()
		{
			return type == Type.Virtual;
		}

		public bool IsCashPrice()
		{
			return type == Type.Cash;
		}

		Price CurrentPrice()
		{
			int index = 1;
			switch (Platform.Info.storeType)
			{
				case PlatformInfo.StoreType.Tstore:
					index = 2;
					break;
				case PlatformInfo.StoreType.OllehStore:
					index = 3;
					break;
			}
			if (index >= prices.Length)
				index = 0;
			return prices[index];
		}

		public string GetPrice()
		{
			return CurrentPrice().name;
		}

		public string GetPriceID()
		{
			return CurrentPrice().priceID;
		}

		public string GetActionTarget()
		{
			return prices[0].name;
		}

		public string GetActionMethod()
		{
			return prices[0].priceID;
		}
	}
}
