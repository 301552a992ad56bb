/*
 * Converts a shop item to and from XML. Export writes scalar fields as attributes and writes name
 * and description through their own Export. It also writes a rewards list and a prices list, whose
 * entries are both named reward. Import reads them back by name and rebuilds the rewards and
 * prices arrays sized by the child count, reusing existing entries by index.
 */
using System;
using System.Xml;
using UnityEngine;
public static class ShopItemExtentions
{
    public static void Export(this PriveLio.ShopItem item, ref XmlDocument doc, ref XmlElement elm)
    {
        elm.SetAttribute("id", item.id.ToString());
        elm.SetAttribute("type", item.type.ToString());
        elm.SetAttribute("consumable", item.consumable.ToString());

        XmlElement nameNode = doc.CreateElement("name");
        elm.AppendChild(nameNode);
        item.name.Export(ref doc, ref nameNode);

        XmlElement descNode = doc.CreateElement("description");
        elm.AppendChild(descNode);
        item.description.Export(ref doc, ref descNode);

        elm.SetAttribute("showCount", item.showCount.ToString());
        elm.SetAttribute("enabled", item.enabled.ToString());
        elm.SetAttribute("shopCategory", item.shopCategory.ToString());

        XmlElement rewardsNode = doc.CreateElement("rewards");
        elm.AppendChild(rewardsNode);
        for (int i = 0; i < item.rewards.Length; i++)
        {
            XmlElement rewardNode = doc.CreateElement("reward");
            rewardsNode.AppendChild(rewardNode);
            rewardNode.SetAttribute("itemId", item.rewards[i].itemId.ToString());
            rewardNode.SetAttribute("count", item.rewards[i].count.ToString());
        }

        XmlElement pricesNode = doc.CreateElement("prices");
        elm.AppendChild(pricesNode);
        for (int i = 0; i < item.prices.Length; i++)
        {
            // Price entries reuse the element name reward. Import reads children by position, so
            // the name is never checked.
            XmlElement rewardNode = doc.CreateElement("reward");
            pricesNode.AppendChild(rewardNode);
            rewardNode.SetAttribute("name", item.prices[i].name.ToString());
            rewardNode.SetAttribute("priceID", item.prices[i].priceID.ToString());
        }


    }
    public static void Import(this PriveLio.ShopItem item, ref XmlDocument doc, ref XmlNode elm)
    {
        item.id = elm.Attributes["id"].InnerText;
        // The type and shopCategory values are written with ToString and read back with
        // StringEnumConversion.Convert for the matching enum type.
        item.type = StringEnumConversion.Convert<PriveLio.ShopItem.Type>(elm.Attributes["type"].InnerText);
        item.consumable = elm.Attributes["consumable"].InnerText.ToBoolean();

        XmlNode nameNode = elm["name"];
        item.name.Import(ref doc, ref nameNode);

        XmlNode descNode = elm["description"];
        item.description.Import(ref doc, ref descNode);

        item.showCount = elm.Attributes["showCount"].InnerText.ToBoolean();
        item.enabled = elm.Attributes["enabled"].InnerText.ToBoolean();
        item.shopCategory = StringEnumConversion.Convert<PriveLio.ShopItem.Category>(elm.Attributes["shopCategory"].InnerText);

        XmlNode rewardsNode = elm["rewards"];
        // The array length follows the XML. With 3 reward children and 2 existing rewards, entries
        // 0 and 1 start from the existing rewards and entry 2 is a new Package.
        PriveLio.ShopItem.Package[] rewards = new PriveLio.ShopItem.Package[rewardsNode.ChildNodes.Count];
        // ChildNodes counts every child node, so a non-element child such as a comment has no
        // attributes and throws when read as a reward.
        for (int i = 0; i < rewardsNode.ChildNodes.Count; i++)
        {
            rewards[i] = i < item.rewards.Length ? item.rewards[i] : new PriveLio.ShopItem.Package();
            XmlNode rewardNode = rewardsNode.ChildNodes[i];
            rewards[i].itemId = rewardNode.Attributes["itemId"].InnerText;
            rewards[i].count = rewardNode.Attributes["count"].InnerText.ToInt32();
        }
        // The new array is assigned only after the loop, so a throw partway through leaves
        // item.rewards pointing at the old array.
        item.rewards = rewards;

        XmlNode pricesNode = elm["prices"];
        PriveLio.Price[] prices = new PriveLio.Price[pricesNode.ChildNodes.Count];
        for (int i = 0; i < pricesNode.ChildNodes.Count; i++)
        {
            prices[i] = i < item.prices.Length ? item.prices[i] : new PriveLio.Price();
            XmlNode rewardNode = pricesNode.ChildNodes[i];
            prices[i].name = rewardNode.Attributes["name"].InnerText;
            prices[i].priceID = rewardNode.Attributes["priceID"].InnerText;
        }
        item.prices = prices;
    }
}
