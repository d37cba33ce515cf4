/*
 * Converts between byte arrays and Base64 text; malformed input makes FromBase64String throw a
 * FormatException.
 */
using System;

namespace ZFLib.Net {
	public static class ByteToStringToByte {
		public static byte[] StringToByteArray(string str) {
			return Convert.FromBase64String(str);
		}

		public static string ByteArrayToString(byte[] arr) {
			return Convert.ToBase64String(arr);
		}
	}
}
