/*
 * Extension methods that Base64-encode and decode a string's bytes in a chosen encoding, and parse
 * text as bool or int, throwing on malformed input.
 */
using System;
using System.Text;

public static class StringExtensions {
	public static string Base64Encode(this string s, Encoding encoding) {
		return Convert.ToBase64String(encoding.GetBytes(s));
	}

	public static string Base64Decode(this string s, Encoding encoding) {
		return encoding.GetString(Convert.FromBase64String(s));
	}

	public static bool ToBoolean(this string s) {
		return bool.Parse(s);
	}

	public static int ToInt32(this string s) {
		return int.Parse(s);
	}
}
