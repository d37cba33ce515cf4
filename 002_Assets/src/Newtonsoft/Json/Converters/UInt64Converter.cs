/*
 * Json.NET converter that writes ulong values as JSON strings and parses them back, used only
 * where CanConvert matches the exact ulong type.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Shims;

namespace Newtonsoft.Json.Converters {
	/// <summary>
	/// Converter to serialize ulong-Values to strings and to deserialize from strings.
	/// <example>The UInt64MaxValue is serialized to 18446744073709551615 instead of -1. </example>
	/// </summary>
	[Preserve]
	public class UInt64Converter : JsonConverter {

		public UInt64Converter() {

		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var val = (ulong)value;
			writer.WriteToken(JsonToken.String, val.ToString(CultureInfo.CurrentCulture));
		}


		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			try {
				// A JSON null becomes 0 rather than a null reference.
				if (reader.TokenType == JsonToken.Null) {
					return (ulong)0;
				}
				ulong result;
				// The TryParse result is ignored, so text that is not a valid ulong, such as "-1"
				// or "abc", yields 0. A non-string token, such as a bare number, makes the cast
				// throw; the exception is written to the console and rethrown.
				ulong.TryParse((string)reader.Value, out result);
				return result;
			}
			catch (Exception e) {
				Console.WriteLine(e);
				throw;
			}
		}

		public override bool CanConvert(Type objectType) {

			// Exact type match only, so ulong? and the other integer types are not claimed by this
			// converter.
			return objectType == typeof(ulong);
		}

		public override bool CanRead {
			get { return true; }
		}

		public override bool CanWrite {
			get { return true; }
		}
	}
}
