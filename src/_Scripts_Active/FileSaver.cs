/*
 * Serialises a NSMutableDictionary to XML and stores it, encrypted with FileLoader.Encrypt or as
 * plain XML. The target is a byte array, a file under Application.persistentDataPath, or
 * PlayerPrefs, in the forms the matching FileLoader methods read back.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using ExtensionMethods;

public class FileSaver
{
	private NSMutableDictionary m_dictionary;

	public FileSaver()
	{
		m_dictionary = new NSMutableDictionary().initWithCapacity(0);
	}

	/// <summary>
	/// Keeps the caller's dictionary reference; Dispose releases it, so this saver then owns it.
	/// </summary>
	public FileSaver(NSMutableDictionary dictionary)
	{
		m_dictionary = dictionary;
	}

	public virtual void Dispose()
	{
		m_dictionary.release();
	}

	public NSMutableDictionary getDictionary() { return m_dictionary; }
	
	/// <summary>
	/// Returns the UTF-8 bytes of the encrypted Base64 text. If that text has no character other
	/// than '\0', it logs and returns null instead; the loop stops at the first other character.
	/// </summary>
	public byte[] saveFileToByteArray()
	{
		string encrypted = FileLoader.Encrypt(m_dictionary.toXmlString(), string.Empty);
		
		bool bODataToSave = false;
		for (int i = 0; i < encrypted.Length && !bODataToSave; ++i)
		{
			if (encrypted[i] != '\0')
				bODataToSave = true;
		}
		
		if(bODataToSave)
			return UTF8Encoding.UTF8.GetBytes(encrypted);
		Debug.LogError("Preventing all nulls being written to save file");
		return null;
	}
	
	public void saveFile(string filename, bool encrypt = true)
	{
		string persistentDataPath = Application.persistentDataPath;
		string fullPath = Path.Combine(persistentDataPath, filename);
		if (encrypt)
		{
			string encrypted = FileLoader.Encrypt(m_dictionary.toXmlString(), string.Empty);
			
			bool bODataToSave = false;
			for (int i = 0; i < encrypted.Length && !bODataToSave; ++i)
			{
				if (encrypted[i] != '\0')
					bODataToSave = true;
			}
			
			if(bODataToSave)
				File.WriteAllText(fullPath, encrypted);
			else
				Debug.LogError("Preventing all nulls being written to save file");
		}
		else
		{
			// Before plain XML is overwritten, the current file's text is copied to a second file
			// whose path is formatted from fullPath, keeping one earlier version.
			string prevFilePath = NSString.stringWithFormat("%.prev", fullPath);
			if (File.Exists(fullPath))
				File.WriteAllText(prevFilePath, File.ReadAllText(fullPath));
			File.WriteAllText(fullPath, m_dictionary.toXmlString());
		}
	}
	
	/// <summary>
	/// The encrypt flag must match the decrypt flag given to FileLoader.loadFromUserDefaults for
	/// the same key.
	/// </summary>
	public void saveToUserDefaults(string key, bool encrypt = true)
	{
		if (encrypt)
			PlayerPrefs.SetString(key, FileLoader.Encrypt(m_dictionary.toXmlString(), string.Empty));
		else
			PlayerPrefs.SetString(key, m_dictionary.toXmlString());
	}
}
