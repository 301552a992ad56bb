using System.Xml.Serialization;

/// <summary>
/// A package's record in the old record file, read only by DataMigration.
/// </summary>
[XmlRoot("item")]
public class PackageRecord
{
	[XmlAttribute("name")]
	public string name { get; set; }

	[XmlAttribute("countClear")]
	public int countClear { get; set; }

	[XmlAttribute("countPerfect")]
	public int countPerfect { get; set; }

	[XmlAttribute("scoreCurrent")]
	public float scoreCurrent { get; set; }

	[XmlAttribute("clear")]
	public bool clear { get; set; }

	[XmlAttribute("perfect")]
	public bool perfect { get; set; }
}
