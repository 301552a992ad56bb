// Stand-in for JsonFx.Json (reader, writer, writer settings), handing on to Newtonsoft.Json.
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JsonFx.Json {
	public class JsonWriterSettings {
		public bool PrettyPrint;
	}

	public static class JsonReader {
		public static T Deserialize<T>(string value){
			return JsonConvert.DeserializeObject<T>(value, new StringEnumConverter());
		}
	}

	public class JsonWriter : IDisposable {
		readonly StringWriter output;
		readonly JsonWriterSettings settings;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings){
			this.output = new StringWriter(output);
			this.settings = settings ?? new JsonWriterSettings();
		}

		public void Write(object value){
			var s = JsonSerializer.Create(new JsonSerializerSettings { Formatting = settings.PrettyPrint ? Formatting.Indented : Formatting.None });
			s.Converters.Add(new StringEnumConverter());
			s.Serialize(output, value);
		}

		public void Dispose(){ output.Flush(); }
	}
}
