// Stand-in for MiniJSON (JSON to Hashtable/ArrayList/double/string/bool/null and back), handing on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MiniJSON {
	// null when the text is not valid JSON
	public static object jsonDecode(string json){
		if (json == null) return null;
		try {
			using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None }) {
				var token = JToken.ReadFrom(reader);
				return reader.Read() ? null : Convert(token);
			}
		} catch (JsonException) { return null; }
	}

	public static string jsonEncode(object json){
		return JsonConvert.SerializeObject(json);
	}

	static object Convert(JToken t){
		switch (t.Type) {
		case JTokenType.Object:
			var h = new Hashtable();
			foreach (var p in (JObject)t) h[p.Key] = Convert(p.Value);
			return h;
		case JTokenType.Array: return new ArrayList(t.Select(Convert).ToList());
		case JTokenType.Integer:
		case JTokenType.Float: return t.Value<double>();
		case JTokenType.Boolean: return t.Value<bool>();
		case JTokenType.Null: return null;
		default: return t.ToString();
		}
	}
}

public static class MiniJsonExtensions {
	public static string toJson(this Hashtable obj){ return MiniJSON.jsonEncode(obj); }
	public static string toJson(this Dictionary<string, string> obj){ return MiniJSON.jsonEncode(obj); }
	public static ArrayList arrayListFromJson(this string json){ return MiniJSON.jsonDecode(json) as ArrayList; }
}
