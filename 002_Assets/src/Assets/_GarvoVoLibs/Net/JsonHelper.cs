/*
 * Wraps Json.NET around one shared settings object that uses automatic type names and writes ulong
 * values as strings. The string methods go through JsonConvert with these settings. Conversion
 * from a JToken instead uses a serializer built from the same settings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Assets._GarvoVoLibs.Net {
	public static class JsonHelper {
		private static JsonSerializerSettings settings;
		private static JsonSerializer standardJsonSerializer;

		static JsonHelper() {
			// TypeNameHandling.Auto writes a $type entry only when a value's runtime type differs
			// from its declared type, so polymorphic members round-trip.
			settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

			standardJsonSerializer = JsonSerializer.Create(settings);

			settings.Converters.Add(new Newtonsoft.Json.Converters.UInt64Converter());
		}

		public static T Deserialize<T>(string json) {
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		public static string Serialize(object obj) {
			return JsonConvert.SerializeObject(obj, Formatting.None, settings);
		}


		public static string SerializePretty(object obj) {
			return JsonConvert.SerializeObject(obj, Formatting.Indented, settings);
		}

		/// <summary>
		/// Reads an already parsed JSON tree through a JTokenReader, so it converts to the target
		/// type without a trip back to text; the reader is disposed afterwards.
		/// </summary>
		public static object Deserialize(JToken token, Type type) {
			object result;
			using (JTokenReader reader = new JTokenReader(token)) {
				result = JsonHelper.standardJsonSerializer.Deserialize(reader, type);
			}
			return result;
		}
	}
}
