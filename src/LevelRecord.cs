using System.Xml.Serialization;

/// <summary>
/// A level's record in the old record files, read only by DataMigration.
/// </summary>
[XmlRoot("item")]
public class LevelRecord
{
	[XmlAttribute("locked")]
	public bool locked { get; set; }

	[XmlAttribute("best")]
	public int best { get; set; }
}
