/*
 * XML root that XmlSerializer maps to a "record" element holding "item" entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("records")]
public class PackageRecords
{
	public PackageRecords() { list = new List<PackageRecord>(); }

	[XmlArray("record")]
	[XmlArrayItem("item")]
	public List<PackageRecord> list { get; set; }
}
