using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

#if UNITY_WEBPLAYER
using Debug = PriveLio.Dbg;
#endif

namespace PriveLio
{
	/// 인스턴스를 생성한뒤 Load()/LoadAsync() 로 초기화가 필요합니다.
    public class WalletInstance
    {
        /// 비트코인 개수
        private int _balance = 0;

        /// 온라인 인벤토리인지 로컬 인벤토리인지 구분
        private readonly bool _remote = false;
        private bool _loaded = false;

        private List<InventoryItem> _items = new List<InventoryItem>();
        private WalletInstance(bool sync)
        {
            _remote = sync;
            _loaded = false;

            // init dummy condition
            foreach (InventoryItem item in Platform.Info.inventoryItems)
            {
                if (!item.consumable)
                    continue;
                _items.Add(new InventoryItem(item.id));
            }
        }

        /// 온라인 인벤토리인지 로컬 인벤토리인지 구분
        public bool isRemote
        {
            get { return _remote; }
        }

        public bool loaded
        {
            get { return _loaded; }
        }

        public List<InventoryItem> inventory
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");
                return _items;
            }
        }

        /// 비트코인 개수
        public int balance
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");
                return _balance;
            }
        }

        public string balanceString
        {
            get
            {
                if (!_loaded)
                    Debug.LogError("Accessing Unloaded Wallet");
                return string.Format("{0:N0}", balance);
            }
        }

        /// 초기화해주는 정도의 역할만 합니다.
        public static WalletInstance Create()
        {
            WalletInstance wi = null;
            switch (SocialPlatforms.platformID)
            {
                case SocialPlatforms.PlatformID.Facebook:
                    wi = new WalletInstance(true);
                    break;
                case SocialPlatforms.PlatformID.Scoreoid:
                    wi = new WalletInstance(false);
                    break;
                case SocialPlatforms.PlatformID.PlayerPrefs:
                    wi = new WalletInstance(false);
                    break;
                default:
                    wi = new WalletInstance(false);
                    break;
            }
            return wi;
        }

        /// Local Wallet 만 처리 합니다.
		public bool Load()
        {
            if (_remote)
            {
                Debug.LogWarning("Wallet.Load() : Current Wallet is RemoteWallet. Please use LoadAsync.");
                return _loaded;
            }

            _loaded = true;

            if (PlayerPrefs.HasKey("wallet_balance"))
                _balance = PlayerPrefs.GetInt("wallet_balance");
            Wallet.FireCoinEvent(_balance);

            if (PlayerPrefs.HasKey("wallet_inventory"))
            {
                string jItemListString = PlayerPrefs.GetString("wallet_inventory");
                ArrayList jItemList = MiniJsonExtensions.arrayListFromJson(jItemListString);
                for (int i = 0; i < jItemList.Count; i += 2)
                {
                    string id = jItemList[i] as string;
                    int count = Convert.ToInt32(jItemList[i + 1]);

                    InventoryItem item = Get(id);
                    if (item == null)
                    {
                        InventoryItem invItem = Platform.Info.GetInventoryItemByID(id);
                        if (invItem != null)
                        {
                            item = new InventoryItem(id);
                            _items.Add(item);
                        }
                        else
                        {
                            Debug.LogWarning("Wallet.Load ItemID Not Found : " + id);
                            continue;
                        }
                    }
                    item.count = count;
                    Wallet.FireItemChangedEvent(item, count);
                }
            }
            Wallet.FireLoadingDoneEvent();
            return _loaded;
        }

        public void LoadAsync(Action<bool> callback)
        {
            if (!_remote)
            {
                Platform.SafeCallback(callback, Load());
                return;
            }

            if (!Social.localUser.authenticated)
            {
                Debug.LogError("Wallet.LoadAsync need to logged in to SocialPlatform");
                Platform.SafeCallback(callback, false);
                return;
            }

            Debug.Log("Loading Wallet From Server");
            Social.localUser.LoadUserData((Hashtable newData) =>
			{
                if (newData == null)
                {
					Platform.SafeCallback(callback, false);
					return;
                }

                _loaded = true;

                // NOTE: KISS Don't Use Wallet.Gain(ShopItem) for Gain Balance!
                if (newData.ContainsKey("wallet_balance"))
                {
                    int newBalance = (int)(double)newData["wallet_balance"];
                    _balance = 0;
                    Wallet.GainGameMoney(newBalance);
                }
                else
                {
                    Debug.LogError("Error loading wallet_balance");
                    _balance = 0;
                }
                Wallet.FireCoinEvent(_balance);

                if (newData.ContainsKey("wallet_inventory"))
                {
                    ArrayList jItemList = (ArrayList)newData["wallet_inventory"];
                    for (int i = 0; i < jItemList.Count; i += 2)
                    {
                        string id = jItemList[i] as string;
                        int count = Convert.ToInt32(jItemList[i + 1]);

                        InventoryItem item = Get(id);
                        if (item == null)
                        {
                            InventoryItem invItem = Platform.Info.GetInventoryItemByID(id);
                            if (invItem != null)
                            {
                                item = new InventoryItem(id);
                                _items.Add(item);
                            }
                            else
                            {
                                Debug.LogWarning("Wallet.Load ItemID Not Found : " + id);
                                continue;
                            }
                        }
                        item.count = count;
                        Wallet.FireItemChangedEvent(item, count);
                    }
                }
                else
                {
                    Debug.LogError("Error loading wallet_inventory");
                }
                Platform.SafeCallback(callback, true);
                Wallet.FireLoadingDoneEvent();
            });
        }

        static void OnSavedToServer(bool success)
        {
            Debug.Log("wallet save to server result : " + success);
        }

        public bool Save()
        {
            if (!_loaded)
            {
                Debug.LogError("Can't Save non initialized Wallet");
                return false;
            }

            Debug.Log("Saving Wallet  isRemote:" + _remote);

            ArrayList itemArray = new ArrayList();
            foreach (InventoryItem item in _items)
            {
                itemArray.Add(item.id);
                itemArray.Add(item.count);
            }

            if (_remote)
            {
                var localUser = Social.localUser;
                localUser.SetUserData("wallet_balance", _balance);
                localUser.SetUserData("wallet_inventory", itemArray);
                localUser.UpdateUserData(OnSavedToServer);
            }
            else
            {
                PlayerPrefs.SetInt("wallet_balance", _balance);
                string jItemList = MiniJSON.jsonEncode(itemArray);
                PlayerPrefs.SetString("wallet_inventory", jItemList);
            }
            return true;
        }

        public InventoryItem Get(string id)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");
            return _items.Find(item => item.id == id);
        }

        public int GetItemCount(string id)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            InventoryItem item = _items.Find(x => x.id == id);
            if (item == null)
                return 0;
            return item.count;
        }


        /// 게임머니만 증가시킵니다. UI 에서 Coin 이벤트를 처리.
        public void GainGameMoney(int earned)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            _balance += earned;

            Wallet.FireCoinEvent(earned);
        }

        public void Gain(ShopItem newItem)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            Debug.Log("wallet.Gain : " + newItem.id);

            InventoryItem item = null;
            foreach (ShopItem.Package reward in newItem.rewards)
            {
                if (!reward.IsCoin)
                {
                    item = reward.GetItem();
                    if (item == null)
                    {
                        item = new InventoryItem(reward.itemId);
                        _items.Add(item);
                    }
                    if (reward.IsInfinite)
                        item.count = reward.count;
                    else if (!item.IsInfinite)
                        item.count += reward.count;
                    Wallet.FireItemChangedEvent(item, reward.count);
                }
                else
                {
                    _balance += reward.count;
                    Wallet.FireCoinEvent(reward.count);
                }
            }
        }

        public void Refund(ShopItem newItem)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            Debug.Log("wallet.Refund : " + newItem.id);

            InventoryItem item = null;
            foreach (ShopItem.Package reward in newItem.rewards)
            {
                if (!reward.IsCoin)
                {
                    item = reward.GetItem();
                    if (item == null)
                        continue;

                    if (reward.IsInfinite)
                    {
                        InventoryItem invItem = Platform.Info.GetInventoryItemByID(reward.itemId);
                        if (invItem != null)
                            item.count = invItem.count;
                    }
                    else if (!item.IsInfinite)
                        item.count = Mathf.Max(item.count - reward.count, 0);

                    Wallet.FireItemChangedEvent(item, -reward.count);
                }
                else
                {
                    _balance = Mathf.Max(_balance - reward.count, 0);
                    Wallet.FireCoinEvent(-reward.count);
                }
            }
        }

        public void Gain(string inventoryItemId, int count)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            Debug.Log("wallet.Gain : " + inventoryItemId + "  count:" + count);

            InventoryItem item = Get(inventoryItemId);
            if (item == null)
            {
                item = new InventoryItem(inventoryItemId);
                _items.Add(item);
            }
            if (!item.IsInfinite)
                item.count += count;

            Wallet.FireItemChangedEvent(item, count);
        }

        public bool Use(string id, int count)
        {
            if (!_loaded)
                Debug.LogError("Accessing Unloaded Wallet");

            InventoryItem item = Get(id);
            if (item == null)
            {
                Debug.LogError("Wallet Error : Use of non-existing item [" + id + "]");
                return false;
            }
            if (item.count == 0)
            {
                return false;
            }
            if (item.IsInfinite)
                return true;

            item.count -= count;
            item.count = Mathf.Max(0, item.count);
            Wallet.FireItemChangedEvent(item, -count);
            return true;
        }

        public bool hasNonConsumable
        {
            get
            {
                foreach (InventoryItem item in _items)
                {
                    if (!item.consumable && item.count > 0)
                        return true;
                }
                return false;
            }
        }
    }
}
