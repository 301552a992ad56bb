// Stand-in for PlayerPrefsSerializer: keeps an object's fields as JSON in a PlayerPrefs string.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class PlayerPrefsSerializer {
	// false: only [Serializable] types may be kept, as with a binary formatter
	public static bool handleNonSerializable;

	public static void Save(string key, object value){
		// This stores JSON, while the library stores base64 BinaryFormatter output, so neither
		// reads the other's saves.
		PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value, Settings()));
	}

	public static T Load<T>(string key){
		if (!PlayerPrefs.HasKey(key)) return default(T);
		return JsonConvert.DeserializeObject<T>(PlayerPrefs.GetString(key), Settings());
	}

	static JsonSerializerSettings Settings(){
		return new JsonSerializerSettings { ContractResolver = new FieldResolver(), TypeNameHandling = TypeNameHandling.Auto };
	}

	// every instance field (private ones too), no properties
	class FieldResolver : DefaultContractResolver {
		protected override JsonObjectContract CreateObjectContract(Type type){
			if (!handleNonSerializable && !type.IsSerializable)
				throw new SerializationException(type + " is not serializable (set PlayerPrefsSerializer.handleNonSerializable)");
			var c = base.CreateObjectContract(type);
			if (c.DefaultCreator == null || c.DefaultCreatorNonPublic) { c.DefaultCreator = () => FormatterServices.GetUninitializedObject(type); c.DefaultCreatorNonPublic = false; }
			return c;
		}

		protected override List<MemberInfo> GetSerializableMembers(Type type){
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization){
			var p = base.CreateProperty(member, memberSerialization);
			p.Readable = p.Writable = true;
			return p;
		}
	}
}
