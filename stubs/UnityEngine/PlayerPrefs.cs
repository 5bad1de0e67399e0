// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// A dictionary kept in a file in Application.persistentDataPath; every Set writes it.
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, string> s_values;
		static string s_loadedFrom;

		static string FilePath()
		{
			// Unity keeps preferences in a platform store, such as the registry on Windows or a
			// plist on macOS, rather than in a text file under persistentDataPath.
			return Path.Combine(Application.persistentDataPath, FileName);
		}

		// One line a key: kind (i, f, s), tab, key, tab, value; tabs, newlines and backslashes escaped.
		static Dictionary<string, string> Values()
		{
			string path = FilePath();
			if (s_values != null && s_loadedFrom == path)
				return s_values;
			s_values = new Dictionary<string, string>();
			s_loadedFrom = path;
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3)
						continue;
					s_values[Unescape(parts[1])] = parts[0] + Unescape(parts[2]);
				}
			}
			return s_values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					if (n == 't')
						sb.Append('\t');
					else if (n == 'n')
						sb.Append('\n');
					else if (n == 'r')
						sb.Append('\r');
					else
						sb.Append(n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		// a new start of the program reads the preferences from the file again
		internal static void ResetState()
		{
			s_values = null;
			s_loadedFrom = null;
		}

		public static void Save()
		{
			Dictionary<string, string> values = Values();
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in values)
				sb.Append(pair.Value.Substring(0, 1)).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.Substring(1))).Append('\n');
			File.WriteAllText(FilePath(), sb.ToString(), Encoding.UTF8);
		}

		static void Set(string key, string kind, string value)
		{
			Values()[key] = kind + value;
			// Unity holds changes in memory until Save is called or the application quits, so
			// writing the file on each Set is a difference of this stub.
			Save();
		}

		static string Get(string key, string kind)
		{
			string value;
			if (Values().TryGetValue(key, out value) && value.StartsWith(kind))
				return value.Substring(1);
			return null;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, "s", value ?? "");
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key, "i");
			int result;
			return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0.0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value = Get(key, "f");
			float result;
			return value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = Get(key, "s");
			return value ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values().Remove(key))
				Save();
		}

		public static void DeleteAll()
		{
			Values().Clear();
			Save();
		}
	}
}
