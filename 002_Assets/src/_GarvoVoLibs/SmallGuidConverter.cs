/*
 * Json.NET converter that writes a Guid as its 16 bytes in Base64, with / and + swapped for _ and
 * - and the padding dropped. Guid.Empty is written as "_".
 */
using System;
using Newtonsoft.Json;

namespace _GarvoVoLibs
{
	public class SmallGuidConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Guid guid = (Guid) value;
			string enc = "_";
			if (guid != Guid.Empty)
			{
				enc = Encode(guid);
			}
			writer.WriteValue(enc);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string str = reader.Value.ToString();
			Guid guid = Guid.Empty;
			// A 22-character encoding never equals "_", so this sentinel cannot clash with a real
			// id.
			if (str != "_")
			{
				guid = Decode(str);
			}

			return guid;
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Guid);
		}

		private static string Encode(Guid guid)
		{
			string encoded = Convert.ToBase64String(guid.ToByteArray());
			encoded = encoded
				.Replace("/", "_")
				.Replace("+", "-");
			// 16 bytes encode to 24 Base64 characters ending in "==", so the first 22 hold all the
			// data; Decode appends "==" again.
			return encoded.Substring(0, 22);
		}

		private static Guid Decode(string value)
		{
			value = value.Replace("_", "/").Replace("-", "+");
			byte[] buffer = Convert.FromBase64String(value + "==");
			return new Guid(buffer);
		}
	}
}
