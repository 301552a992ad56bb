/*
 * Holds the time-attack data: TimeAttackTables is the read-only item list from Resources,
 * TimeAttackRecords holds the player's per-item counts, and TimeAttackContainer loads both through
 * TableRecord. After records load, Normalize matches them to table items by name, links each
 * record to its item through refer and rebuilds the name index, so the string indexer only works
 * after that step.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;


//
// TimeAttack Data
//
[XmlRoot("item")]
public class TimeAttackTable
{
	[XmlAttribute("name")]
	public string name { get; set; }

	[XmlAttribute("title")]
	public string title { get; set; }

	[XmlAttribute("time")]
	public int time { get; set; }

	public void dump() {
		Debug.Log ( string.Format("Dump TimeAttackTable : name({0})", name) );
	}
}

[XmlRoot("item")]
public class TimeAttackRecord
{
	[XmlAttribute("name")]
	public string name{ get; set; }

	[XmlAttribute("count")]
	public int count { get; set; }

	public static Action<TimeAttackRecord> onChange = null;

	/// <summary>
	/// Not serialized, so every loaded record has a null refer until TimeAttackRecords.Normalize
	/// sets it; calling the record's Normalize before that throws.
	/// </summary>
	[XmlIgnore]
	public TimeAttackTable refer{ get; set; }

	public TimeAttackRecord() {
		name = string.Empty;
		count = 0;
		refer = null;
	}

	public void Init()
	{
		count = 0;
	}

	public void Normalize() {
		name = refer.name;
	}

	public void dump() {
		Debug.Log ( string.Format("Dump TimeAttackRecord : name({0}), count({1})", name, count) );
	}
}


[XmlRoot("tables")]
public class TimeAttackTables
{
	public TimeAttackTables() { list = new List<TimeAttackTable>(); }

	[XmlArray("table")]
	[XmlArrayItem("item")]
	public List<TimeAttackTable> list { get; set; }

	public TimeAttackTable this[int nIndex]	{ get { return list[nIndex]; } }

	public void dump() {
		Debug.Log ( string.Format("Dump TimeAttackTables : list({0})", list.Count) );
		for ( int i = 0; i < list.Count; i++ ) {
			list[i].dump();
		}
	}
	
	public TimeAttackTable Find( string name )
	{
		return list.Find( (TimeAttackTable item)=>{
			if( item == null )
				return false;
			return (name == item.name);
		});
	}
}

[XmlRoot("records")]
public class TimeAttackRecords
{
	Hashtable table = new Hashtable();

	public TimeAttackRecords() { list = new List<TimeAttackRecord>(); }

	[XmlArray("record")]
	[XmlArrayItem("item")]
	public List<TimeAttackRecord> list { get; set; }

	public TimeAttackRecord this[int nIndex]	{ get { return list[nIndex]; } }
	public TimeAttackRecord this[string name]	{ 
		get { 
			if( name == null ) 
				return null;
			if( table.ContainsKey(name) == false )
				return null;
			return table[name] as TimeAttackRecord;
		} 
	}

	/// <summary>
	/// The result follows table order with one record per table item: a saved record is reused by
	/// name, a missing one starts with count 0, and saved records whose name matches no table item
	/// are dropped. Two table items with the same name make Hashtable.Add throw.
	/// </summary>
	public void	Normalize( TimeAttackTables tables ) {
		table.Clear();
		TimeAttackRecords records = new TimeAttackRecords();
		for( int i = 0; i < tables.list.Count; i++ ) {
			TimeAttackTable lhs = tables.list[i];
			TimeAttackRecord rhs = list.Find( (TimeAttackRecord item)=>{
				if( item == null )
					return false;
				return (lhs.name == item.name);
			});
			if( rhs == null )
				rhs = new TimeAttackRecord();
			rhs.refer = lhs;
			rhs.Normalize();
			records.list.Add( rhs );
			table.Add(rhs.name , rhs );
		}

		list.Clear();
		list.AddRange(records.list);
		records.list.Clear();
	}

	public void	Release() {
		list.Clear();
	}
	
	public void dump() {
		Debug.Log ( string.Format("Dump TimeAttackRecords : list({0})", list.Count) );
		for ( int i = 0; i < list.Count; i++ ) {
			list[i].dump();
		}
	}

	public void	Save(string fileName) {
		// Unlike TimeAttackContainer.Save, this writes a file (encrypted outside the editor)
		// rather than a PlayerPrefs string.
		TableRecord.SaveRecord(fileName, this, true , true, false);
	}
}

public class TimeAttackContainer {
	public static Action onChangeCount = null;

	public TimeAttackTables tables;
	public TimeAttackRecords records;

	string fileName = string.Empty;
	
	public TimeAttackContainer() {
	}

	void LoadPost()	{

	}

	public void Reset() {
		for( int i = 0; i < records.list.Count; i++ ) {
			records.list[i].Init();
		}
	}

	public void Load(string fileName) {
		// Calling again with the same name does nothing, so the same file is only reloaded after a
		// different name has been loaded in between.
		if( this.fileName == fileName )
			return;
		this.fileName = fileName;
		Load();
	}

	void Load() {
		if ( fileName == string.Empty )
			return;

		tables = TableRecord.LoadTable<TimeAttackTables>( fileName + "_tables" );

		string personalData = Application.persistentDataPath + "//" + fileName + "_records.xml";

		// Records come from PlayerPrefs first; the file read below runs only when that attempt
		// ended with a file exception, which can happen when it falls back to the ".bak" file.
		records = TableRecord.LoadRecord<TimeAttackRecords>( personalData, true, true, true);

		if( TableRecord.lastException == true )
			records = TableRecord.LoadRecord<TimeAttackRecords>(personalData, true, true , false);

		Normalize();
		LoadPost();
	}

	public void Save() {
		// The record is stored under a PlayerPrefs key with persistentDataPath removed: fileName
		// "stage" gives the key "//stage_records.xml", plus a ".bak" copy under the same key with
		// ".bak" appended.
		TableRecord.SaveRecord(Application.persistentDataPath + "//" + fileName + "_records.xml", records, true , true, true);
	}

	void Normalize() {
		records.Normalize( tables );
	}
	
	public void dump() {
		tables.dump ();
		records.dump ();
	}
}
