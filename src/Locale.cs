using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using PriveLio;

/// <summary>
/// Texts by id from Resources "strings" (&lt;strings&gt;&lt;s id="..."&gt;text&lt;/s&gt;&lt;/strings&gt;).
/// </summary>
public static class Locale {
	public static LocaleType current = LocaleType.EN;

	static Dictionary<string, string> _strings;

	/// <summary>
	/// The text for id, or id itself when there is none.
	/// </summary>
	public static string GetString(string id){
		if (null == _strings) {
			_strings = new Dictionary<string, string>();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(((TextAsset)Resources.Load("strings", typeof(TextAsset))).text);
			foreach (XmlNode s in doc.SelectNodes("/strings/s"))
				_strings[s.Attributes["id"].Value] = s.InnerText;
		}
		string text;
		return _strings.TryGetValue(id, out text) ? text : id;
	}
}
