/*
 * Serializes an inventory item to and from XML. The id, count, consumable and hidden values become
 * attributes, while name and description become child elements filled by their own Export and
 * Import. Import reads the same names that Export writes, so both must change together.
 */
using System.Xml;

public static class InventoryItemExtentions
{
    public static void Export(this PriveLio.InventoryItem item, ref XmlDocument doc, ref XmlElement elm)
    {
        elm.SetAttribute("id", item.id.ToString());

        XmlElement nameNode = doc.CreateElement("name");
        elm.AppendChild(nameNode);
        item.name.Export(ref doc, ref nameNode);

        XmlElement descNode = doc.CreateElement("description");
        elm.AppendChild(descNode);
        item.description.Export(ref doc, ref descNode);

        elm.SetAttribute("count", item.count.ToString());
        elm.SetAttribute("consumable", item.consumable.ToString());
        elm.SetAttribute("hidden", item.hidden.ToString());

    }
    public static void Import(this PriveLio.InventoryItem item, ref XmlDocument doc, ref XmlNode elm)
    {
        item.id = elm.Attributes["id"].InnerText;

        XmlNode nameNode = elm["name"];
        item.name.Import(ref doc, ref nameNode);

        XmlNode descNode = elm["description"];
        item.description.Import(ref doc, ref descNode);

        // The Attributes indexer returns null for a missing name, so a missing count, consumable
        // or hidden attribute throws on InnerText.
        item.count      = elm.Attributes["count"].InnerText.ToInt32();
        item.consumable = elm.Attributes["consumable"].InnerText.ToBoolean();
        item.hidden = elm.Attributes["hidden"].InnerText.ToBoolean();

    }
}
