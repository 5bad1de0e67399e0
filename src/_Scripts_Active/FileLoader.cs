/*
 * Loads a NSMutableDictionary from game data, the persistent data folder, raw bytes or
 * PlayerPrefs. It also holds the static Rijndael Encrypt/Decrypt pair (256-bit key, CBC, ISO10126
 * padding) that FileSaver uses too. Encrypted sources hold Base64 text, which Decrypt turns back
 * into the XML that loadFromXml parses; plain sources are read as XML or as a contents file.
 * getDictionary returns whatever the last load left, which is null before any load.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class FileLoader
{
	/// <summary>
	/// Null until a load assigns it; read back through getDictionary.
	/// </summary>
	private NSMutableDictionary m_dictionary;

	public FileLoader()
	{
		m_dictionary = null;
	}

	public virtual void Dispose()
	{
	}
	
	/// <summary>
	/// Encrypts the UTF-8 bytes of toEncrypt and returns Base64 text. The key is keyExtra followed
	/// by the built-in key text, cut to 32 characters, so Decrypt must get the same keyExtra. The
	/// combined text must be at least 32 characters, and single-byte in UTF-8, to give the 32 bytes
	/// a 256-bit key needs.
	/// </summary>
	public static string Encrypt(string toEncrypt, string keyExtra)
	{
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes((keyExtra + "KEY_PLACEHOLDER_0123456789ABCDEF").Substring(0, 32));
		byte[] toEncryptBytes = UTF8Encoding.UTF8.GetBytes(toEncrypt);
		
		var rmCrypto = new RijndaelManaged();
		rmCrypto.KeySize = 256;
		rmCrypto.Key = keyArray;
		rmCrypto.IV = System.Text.Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");
		rmCrypto.Mode = CipherMode.CBC;
		// ISO10126 padding always adds 1 to 16 bytes. So 20 input bytes give 32 encrypted bytes
		// and 44 Base64 characters, and a 16-byte input also grows to 32.
		rmCrypto.Padding = PaddingMode.ISO10126;
		var cTransform = rmCrypto.CreateEncryptor();
		byte[] resultArray;
		using (var ms = new MemoryStream())
		using (var cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Write))
		{
			cs.Write(toEncryptBytes, 0, toEncryptBytes.Length);
			// The last padded block is written only on FlushFinalBlock, so it must come before
			// ToArray.
			cs.FlushFinalBlock();
			resultArray = ms.ToArray();
		}
		return Convert.ToBase64String(resultArray, 0, resultArray.Length);
	}
	
	/// <summary>
	/// Reverses Encrypt with the same key rule, IV, mode and padding. Empty input, or any failure
	/// such as bad Base64, a wrong key or bad padding, is logged and yields an empty string instead
	/// of an exception.
	/// </summary>
	public static string Decrypt(string toDecrypt, string keyExtra)
	{
		if (string.IsNullOrEmpty(toDecrypt))
		{
			Debug.LogError("Trying to decrypt empty string");
			return string.Empty;
		}
		try
		{
			byte[] keyArray = UTF8Encoding.UTF8.GetBytes((keyExtra + "KEY_PLACEHOLDER_0123456789ABCDEF").Substring(0, 32));
			byte[] toDecryptBytes = Convert.FromBase64String(toDecrypt);
			
			var rmCrypto = new RijndaelManaged();
			rmCrypto.KeySize = 256;
			rmCrypto.Key = keyArray;
			rmCrypto.IV = System.Text.Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");
			rmCrypto.Mode = CipherMode.CBC;	
			rmCrypto.Padding = PaddingMode.ISO10126;
			var cTransform = rmCrypto.CreateDecryptor();
			string resultArray;
			using (var ms = new MemoryStream())
			{
				using (var cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Write))
				{
					cs.Write(toDecryptBytes, 0, toDecryptBytes.Length);
					cs.FlushFinalBlock();
				}
				// Disposing the CryptoStream closes ms, but MemoryStream.ToArray still works on a
				// closed stream, so reading here after the inner using works.
				resultArray = Encoding.UTF8.GetString(ms.ToArray());
			}
			return resultArray;
		}
		catch (Exception e)
		{
			Debug.LogError("Error during decrypion : "+e.ToString());
			Debug.LogError("Source text was : "+toDecrypt);
			return string.Empty;
		}
	}

	/// <summary>
	/// Resolves filename through AssetManager; a null path returns with m_dictionary unchanged.
	/// keyExtra is empty, so the data must have been written by Encrypt with an empty keyExtra.
	/// </summary>
	public void loadFromGameData(string filename, string extension, bool decrypt = true)
	{
		string path = AssetManager.getFilePath(filename, extension);
		if (path == null)
			return;
		if (decrypt)
		{
			m_dictionary = new NSMutableDictionary();
			m_dictionary.loadFromXml(Decrypt(File.ReadAllText(path), string.Empty));
		}
		else
			m_dictionary = NSMutableDictionary.dictionaryWithContentsOfFile(path);
	}
	/// <summary>
	/// Expects UTF-8 Base64 text as produced by FileSaver.saveFileToByteArray. Null input sets the
	/// dictionary to null, unlike the file loaders, which keep the old one when the source is
	/// missing.
	/// </summary>
	public void loadFromBytes(byte[] bytes)
	{
		if (bytes == null)
		{
			m_dictionary = null;
			return;
		}
		
		m_dictionary = new NSMutableDictionary();
		m_dictionary.loadFromXml(Decrypt(UTF8Encoding.UTF8.GetString(bytes), string.Empty));
	}
	/// <summary>
	/// filename is relative to Application.persistentDataPath, where FileSaver.saveFile writes; a
	/// missing file leaves m_dictionary as it was.
	/// </summary>
	public void loadFromFile(string filename, bool decrypt = true)
	{
		string persistentDataPath = Application.persistentDataPath;
		string fullPath = Path.Combine(persistentDataPath, filename);
		if (!File.Exists(fullPath))
			return;
		
		if (decrypt)
		{
			m_dictionary = new NSMutableDictionary();
			m_dictionary.loadFromXml(Decrypt(File.ReadAllText(fullPath), string.Empty));
		}
		else
			m_dictionary = new NSMutableDictionary().initWithContentsOfFile(fullPath);
		
	}
	public void loadFromURL(NSURL url, bool decrypt)
	{
		throw new System.Exception();
	}
	/// <summary>
	/// With decrypt, a missing PlayerPrefs key leaves m_dictionary untouched. Without decrypt, an
	/// existing dictionary is reused and loadFromXml runs on it instead of on a new one.
	/// </summary>
	public void loadFromUserDefaults(string key, bool decrypt=true)
	{
		if (decrypt)
		{
			if (PlayerPrefs.HasKey(key))
			{
				m_dictionary = new NSMutableDictionary();
				m_dictionary.loadFromXml(Decrypt(PlayerPrefs.GetString(key), string.Empty));
			}
		}
		else
		{
			if (m_dictionary == null)
				m_dictionary = new NSMutableDictionary();
			m_dictionary.loadFromXml(PlayerPrefs.GetString(key));
		}
	}
	public NSMutableDictionary getDictionary() { return m_dictionary; }
}
