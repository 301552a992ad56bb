using System.IO;
using UnityEngine;

/// <summary>
/// The level data, read from Resources "Data/puzzle" on first use, with the saved records.
/// </summary>
public static class DataContainer<T> where T : class {
	static T data;

	public static T Data {
		get {
			if(data == null) {
				TextAsset asset = (TextAsset)Resources.Load("Data/puzzle");
				using(MemoryStream stream = new MemoryStream(asset.bytes))
					data = (T)new DataBuilder().Deserialize(stream, null, typeof(T));
				global::Data.Root root = data as global::Data.Root;
				if(root != null)
					root.LoadContext();
			}
			return data;
		}
	}
}
