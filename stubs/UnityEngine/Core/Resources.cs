// Stand-in for Unity's Resources and TextAsset: files under EngineHost.ResourcesPath, prefabs the host registered (the engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		public string text { get; }
		internal TextAsset(string name, byte[] bytes) {
			this.name = name;
			this.bytes = bytes;
			text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path) => Load(path, typeof(Object));
		// a file named path with any extension becomes a TextAsset; otherwise the prefab registered at path (or its component of that type)
		public static Object Load(string path, Type systemTypeInstance) {
			var type = systemTypeInstance ?? typeof(Object);
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				var file = Path.Combine(EngineHost.ResourcesPath, path);
				var dir = Path.GetDirectoryName(file);
				if (Directory.Exists(dir)) {
					var found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*");
					Array.Sort(found, StringComparer.Ordinal);
					foreach (var f in found)
						if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(file) && !f.EndsWith(".meta"))
							return new TextAsset(Path.GetFileName(file), File.ReadAllBytes(f));
				}
			}
			if (!prefabs.TryGetValue(path, out var go) || !go) return null;
			if (type.IsAssignableFrom(typeof(GameObject))) return go;
			return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		}

		// live scene objects, inactive ones too; prefab assets are left out
		public static Object[] FindObjectsOfTypeAll(Type type) => Object.Find(type, true).ToArray();
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
