/*
 * Root of the old XML record files: a records element whose record child lists each level's item.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("records")]
public class LevelRecords
{
	public LevelRecords() { list = new List<LevelRecord>(); }

	[XmlArray("record")]
	[XmlArrayItem("item")]
	public List<LevelRecord> list { get; set; }
}
