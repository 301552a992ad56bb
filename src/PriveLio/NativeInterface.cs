/*
 * Passes device and app queries through to the Android helper, and builds a device identifier that
 * is XOR-encoded, Base64-encoded and cached.
 */
using System;

using UnityEngine;
using PriveLio.Native;

namespace PriveLio
{
public static class NativeInterface
{
	public static bool IsMusicPlaying() { return AndroidExt.IsMusicPlaying(); }

	//
	// http://en.wikipedia.org/wiki/List_of_ISO_639-1_codes
	//
	public static string GetCurrentLocaleID ()
	{
		return AndroidExt.GetCurrentLocaleID();
	}

	public static string GetBundleVersion() { return AndroidExt.GetBundleVersion(); }

	public static string GetBundleIdentifier() { return AndroidExt.GetBundleIdentifier(); }

	public static bool CanOpenURL(string url) { return AndroidExt.CanOpenURL(url);}

	static string encodedDUID = null;
	/// <summary>
	/// Each character is XORed with the key character at the same index modulo the key length, and
	/// the low byte is kept. The bytes are then Base64-encoded, so a 3-character text gives 4
	/// output characters.
	/// </summary>
	private static string EncodeWithKey(string text, string key)
	{
		byte[] dat = new byte[text.Length];
		for (int idx = 0; idx < text.Length; idx++)
		{
			dat[idx] = (byte)(text[idx] ^ key[idx % key.Length]);
		}
		return Convert.ToBase64String(dat, 0, dat.Length);
	}
	
	public static string DeviceUniqueIdentifier()
	{	
		// The identifier is encoded on the first call only, and later calls return the cached
		// string.
		if (encodedDUID == null)
				encodedDUID = EncodeWithKey(SystemInfo.deviceUniqueIdentifier, "ENCODING_KEY_PLACEHOLDER");
		return encodedDUID;
	}

}
}
