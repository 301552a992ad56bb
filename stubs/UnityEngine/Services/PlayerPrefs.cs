// Stand-in for Unity's PlayerPrefs: one JSON file in Application.persistentDataPath (the engine is not available here).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";
		static readonly object sync = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		// loaded on first use (again if the data folder changed)
		static Dictionary<string, object> Values {
			get {
				string path = Path.Combine(Application.persistentDataPath, FileName);
				if (values == null || path != loadedFrom) {
					loadedFrom = path;
					values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : null;
					values = values ?? new Dictionary<string, object>();
				}
				return values;
			}
		}

		static void Set(string key, object value) {
			lock (sync) {
				var v = Values;
				if (v.TryGetValue(key, out object old) && Equals(old, value)) return;
				v[key] = value;
				// Every change is written to disk at once; Unity keeps changes in memory until
				// PlayerPrefs.Save or the application quits.
				Write();
			}
		}

		static object Get(string key) {
			lock (sync) return Values.TryGetValue(key, out object o) ? o : null;
		}

		static void Write() {
			string tmp = loadedFrom + ".tmp";
			File.WriteAllText(tmp, JsonConvert.SerializeObject(values, Formatting.Indented));
			if (File.Exists(loadedFrom)) File.Delete(loadedFrom);
			File.Move(tmp, loadedFrom);
		}

		public static bool HasKey(string key) { lock (sync) return Values.ContainsKey(key); }
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void SetInt(string key, int value) => Set(key, (long)value);
		// a key of another type gives the default, as in Unity
		public static string GetString(string key, string defaultValue = "") => Get(key) is string s ? s : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => Get(key) is long l ? (int)l : defaultValue;

		public static void DeleteKey(string key) {
			lock (sync) if (Values.Remove(key)) Write();
		}
	}
}
