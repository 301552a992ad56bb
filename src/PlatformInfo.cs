/*
 * Loads the app's platform settings once, when the component wakes, from an XML text asset. Name,
 * bundle data, store and social platform come from the root's attributes, and arrays of inventory
 * items, shop items, leaderboards and achievements come from its child elements. Other code reads
 * these fields and the lookup methods through Platform.Info. It also records when the previous run
 * happened, saving the current start time in PlayerPrefs for the next run.
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using PriveLio;

/// <summary>
/// Platform configuration, read in Awake from Resources "platformConfig/platformInfo" (XML).
/// </summary>
public class PlatformInfo : AutoActivatorSingleton<PlatformInfo> {
	public enum StoreType { GoogleStore, Tstore, OllehStore, AppleStore, AmazonStore }

	public class LeaderboardInfo {
		public string id;
		public string title;
		public string scoreSuffix_single;
		public string scoreSuffix_plural;
	}

	public LocalizedString appName = new LocalizedString();
	public string bundleVersion;
	public string bundleIdentifier;
	public StoreType storeType;
	public SocialPlatforms.PlatformID socialPlatform;
	public InventoryItem[] inventoryItems;
	public ShopItem[] shopItems;
	public LeaderboardInfo[] leaderboards;
	public AchievementDescription[] achievements;
	/// 지난번 실행한 시각 (처음이면 지금)
	public DateTime lastPlayed;

	protected override void Awake() {
		base.Awake();
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(((TextAsset)Resources.Load("platformConfig/platformInfo")).text);
		XmlElement root = doc.DocumentElement;

		XmlNode node = root["appName"];
		appName.Import(ref doc, ref node);
		// Each root attribute read here must exist; a missing one gives a null attribute, and
		// InnerText then throws.
		bundleVersion = root.Attributes["bundleVersion"].InnerText;
		bundleIdentifier = root.Attributes["bundleIdentifier"].InnerText;
		storeType = StringEnumConversion.Convert<StoreType>(root.Attributes["storeType"].InnerText);
		socialPlatform = StringEnumConversion.Convert<SocialPlatforms.PlatformID>(root.Attributes["socialPlatform"].InnerText);

		// Every child node of the container becomes one array entry, so the container should hold
		// only item elements.
		XmlNodeList list = root["inventoryItems"].ChildNodes;
		inventoryItems = new InventoryItem[list.Count];
		for (int i = 0; i < list.Count; i++) {
			node = list[i];
			// A null id makes the constructor skip its lookup in Platform.Info, which is still
			// being built here; Import then fills the fields.
			inventoryItems[i] = new InventoryItem(null);
			inventoryItems[i].Import(ref doc, ref node);
		}

		list = root["shopItems"].ChildNodes;
		shopItems = new ShopItem[list.Count];
		for (int i = 0; i < list.Count; i++) {
			node = list[i];
			shopItems[i] = new ShopItem();
			shopItems[i].Import(ref doc, ref node);
		}

		list = root["leaderboards"].ChildNodes;
		leaderboards = new LeaderboardInfo[list.Count];
		for (int i = 0; i < list.Count; i++) {
			XmlAttributeCollection a = list[i].Attributes;
			leaderboards[i] = new LeaderboardInfo();
			leaderboards[i].id = a["id"].InnerText;
			leaderboards[i].title = a["title"].InnerText;
			leaderboards[i].scoreSuffix_single = a["scoreSuffix_single"].InnerText;
			leaderboards[i].scoreSuffix_plural = a["scoreSuffix_plural"].InnerText;
		}

		list = root["achievements"].ChildNodes;
		achievements = new AchievementDescription[list.Count];
		for (int i = 0; i < list.Count; i++) {
			XmlAttributeCollection a = list[i].Attributes;
			achievements[i] = new AchievementDescription(a["id"].InnerText, a["title"].InnerText, null,
				a["achieved"].InnerText, a["unachieved"].InnerText, a["hidden"].InnerText.ToBoolean(), a["points"].InnerText.ToInt32());
		}

		// Reads the stored start of the previous run before overwriting it with now; on a first
		// run lastPlayed stays now. The value is kept as DateTime ticks in text and parsed back
		// with long.Parse.
		lastPlayed = DateTime.Now;
		if (PlayerPrefs.HasKey("PlatformInfo.lastPlayed"))
			lastPlayed = new DateTime(long.Parse(PlayerPrefs.GetString("PlatformInfo.lastPlayed")));
		PlayerPrefs.SetString("PlatformInfo.lastPlayed", DateTime.Now.Ticks.ToString());
	}

	public InventoryItem GetInventoryItemByID(string id) {
		return Array.Find(inventoryItems, item => item.id == id);
	}

	public ShopItem GetShopItemByID(string id) {
		return Array.Find(shopItems, item => item.id == id);
	}

	public ShopItem GetShopItemByPriceID(string priceId) {
		// Returns the first shop item that has any price whose priceID matches, or null when none
		// does.
		return Array.Find(shopItems, item => Array.Exists(item.prices, p => p.priceID == priceId));
	}
}
