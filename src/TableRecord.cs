/*
 * Loads and saves XmlSerializer-based data: read-only tables come from Resources text assets,
 * while records go to PlayerPrefs strings or to files that are DES-encrypted outside the editor.
 * Load is the shared parse step and turns empty or unparsable XML into a fresh instance.
 * LoadRecord and SaveRecord pair up through a ".bak" copy, written after each successful save and
 * read back when the primary copy is missing or broken. The static lastException flag is reset by
 * each LoadRecord or SaveRecord call and lets callers check afterwards whether a file operation
 * threw.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;

public class TableRecord {

	/// <summary>
	/// Shared by all calls, so it only describes the most recent LoadRecord or SaveRecord and must
	/// be read right after it.
	/// </summary>
	public static bool lastException = false;
	public static void	Swap<T>(ref T lhs, ref T rhs) {
		T temp = lhs;
		lhs = rhs;
		rhs = temp;
	}
	public static string MD5(string password) {
		// Encoding.Default depends on the platform, so the same path can hash differently on
		// different systems.
		byte[] textBytes = System.Text.Encoding.Default.GetBytes(password);
		try {
			System.Security.Cryptography.MD5CryptoServiceProvider cryptHandler;
			cryptHandler = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] hash = cryptHandler.ComputeHash(textBytes);
			string ret = String.Empty;
			// Each byte becomes two lowercase hex digits, zero-padded below 16 (10 gives "0a"), so
			// the result is always 32 characters.
			foreach (byte a in hash) {
				if (a < 16)
					ret += "0" + a.ToString("x");
				else
					ret += a.ToString("x");
			}
			return ret;
		}
		catch {
			throw;
		}
	}
	public static bool	Load<T>(string xmlData, ref T tables) where T : class, new() {
		// Null or empty input counts as success and yields a new T; only a deserialization error
		// returns false, also with a new T.
		if (xmlData != null && xmlData.Length > 0) {
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
			try {
				StringReader streamReader = new System.IO.StringReader(xmlData);
				tables = serializer.Deserialize(streamReader) as T;
			}
			catch (Exception e) {
				Debug.Log("Load Exception " + e.Message.ToString());
				tables = new T();
				return false;
			}
		}
		else
			tables = new T();
		return true;
	}

	public static T 	LoadTable<T>(string xmlFile) where T : class, new() {
		string xmlData =  String.Empty;
		// A missing asset leaves xmlData empty, so Load hands back a new, empty T instead of null.
		TextAsset asset = (TextAsset)Resources.Load(xmlFile);
		if (null != asset)
		{
			xmlData = asset.text;
		}

		T tables = null;
		Load<T>(xmlData, ref tables);
		// 리소스는 메모리에서 정리한다.
		Resources.UnloadAsset(asset);
		return tables;
	}

	public static T		LoadRecord<T>(string xmlFile, bool backup = true, bool encrypt = true , bool playerPref = false) where T : class, new() {
		// In the editor records are always plain and unbacked, so the editor cannot parse a file
		// that was encrypted on a device.
		if( Application.isEditor ) {
			backup = false;
			encrypt = false;
		}

		lastException = false;
		string xmlData = String.Empty;
		bool again = false;

		if( playerPref ) {
			
			// PlayerPrefs keys drop the persistentDataPath prefix, matching the key SaveRecord
			// writes; the MD5 of the full path is only a fallback lookup, and SaveRecord never
			// writes that key.
			string key = xmlFile.Replace(Application.persistentDataPath, string.Empty);

			if (PlayerPrefs.HasKey(key))
			{
				xmlData = PlayerPrefs.GetString(key);
			}
			else 
			{
				string hashKey = MD5(xmlFile);
				if( PlayerPrefs.HasKey(hashKey) ) {
					xmlData = PlayerPrefs.GetString( hashKey );
				}
				else {
					again = true;
				}
			}
		}
		else
		{
			if( File.Exists( xmlFile ) == true ) {
				try {
					if ( encrypt == false ) {
						StreamReader sr = new StreamReader (xmlFile);
						xmlData = sr.ReadToEnd();
						sr.Close();
					}
					else {
						using (FileStream  fs = File.Open(xmlFile, FileMode.Open, FileAccess.Read)) {
							DESCryptoServiceProvider des = new DESCryptoServiceProvider();
							des.Key = System.Text.Encoding.ASCII.GetBytes("KEY_HERE");
							des.IV = System.Text.Encoding.ASCII.GetBytes("IV__HERE");
							CryptoStream cs = new CryptoStream(fs, des.CreateDecryptor(), CryptoStreamMode.Read);
							StreamReader sr = new StreamReader(cs, System.Text.Encoding.UTF8);
							xmlData = sr.ReadToEnd();
							sr.Close();
							fs.Close();
						}
					}
				}
				catch( Exception e ) {
					Debug.Log("LoadRecord Exception " + xmlFile + "  " + e.Message.ToString());
					again = true;
					// Only this file branch sets lastException; a missing PlayerPrefs key or
					// missing file just marks the read for a backup retry.
					lastException = true;
				}
			}
			else {
				again = true;
			}
		}
		// When again is already set, Load is skipped and this fresh T is returned unless the
		// backup retry below replaces it.
		T tables = new T();
		if( again == false && Load<T>(xmlData, ref tables) == false ) {
			again = true;
		}
		// Any failure retries once with ".bak". Passing backup false stops the recursion there.
		// A PlayerPrefs record reads the ".bak" key SaveRecord wrote, else the backup file.
		if( again == true && backup == true ) {
			return LoadRecord<T>(xmlFile + ".bak", false, encrypt , playerPref && PlayerPrefs.HasKey(xmlFile.Replace(Application.persistentDataPath, string.Empty) + ".bak"));
		}
		return tables;
	}
	public static bool	SaveRecord<T>(string xmlFile, T records, bool backup = true, bool encrypt = true, bool playerPref = false) where T : class, new()  {
		if( Application.isEditor ) {
			backup = false;
			encrypt = false;
		}
		lastException = false;

		XmlDocument xmlDoc = new System.Xml.XmlDocument();
		System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

		string xmlData = String.Empty;
		try {
			if ( playerPref == true ) {
				using ( StringWriter sw = new StringWriter())
				{
					using (XmlTextWriter writer = new XmlTextWriter(sw))
					{
						xmlSerializer.Serialize(writer, records);
						xmlDoc.Save( writer );
						writer.Close();
						xmlData = sw.ToString();
						sw.Close();
						// The key loses the persistentDataPath prefix here, so the ".bak" key
						// built below from xmlFile is the same stripped key that LoadRecord
						// checks.
						xmlFile = xmlFile.Replace(Application.persistentDataPath, string.Empty);
					
						PlayerPrefs.SetString(xmlFile, xmlData);
					}
				}
			}
			else {
				if( encrypt == false ) {
					using (XmlTextWriter writer = new XmlTextWriter(xmlFile , null)) {
						xmlSerializer.Serialize(writer, records);
						xmlDoc.Save( writer );
						writer.Close();
					}
				}
				else {
					FileStream fs = new FileStream(xmlFile, FileMode.Create, FileAccess.Write);
					DESCryptoServiceProvider des = new DESCryptoServiceProvider();
					des.Key = System.Text.Encoding.ASCII.GetBytes("KEY_HERE");
					des.IV = System.Text.Encoding.ASCII.GetBytes("IV__HERE");
					CryptoStream cs = new CryptoStream(fs, des.CreateEncryptor(), CryptoStreamMode.Write);
					using (XmlTextWriter writer = new XmlTextWriter(cs, null)) {
						xmlSerializer.Serialize(writer, records);
						xmlDoc.Save( writer  );
						writer.Close();
						cs.Close();
						fs.Close();
					}
				}
			}
		}
		catch( Exception e ) {
			Debug.Log("SaveRecord Exception " + e.Message.ToString());
			lastException = true;
			return false;
		}

		if( lastException == false && backup == true ) {
			if( playerPref == true ) {
				string key = xmlFile + ".bak";
				PlayerPrefs.SetString(key, xmlData );
			}
			else {
				try {
					// The backup copies the file bytes as written, encrypted or not, and a failed
					// copy is only logged: the save still returns true.
					File.Copy(xmlFile, xmlFile + ".bak", true);
				}
				catch( Exception e ) {
					Debug.Log("SaveBackup Exception " + e.Message.ToString());
				}
			}
		}

		return true;
	}
}
