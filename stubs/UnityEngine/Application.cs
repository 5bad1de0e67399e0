// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.IO;

namespace UnityEngine
{
	// A desktop player: the data folders sit under the program's folder.
	public static class Application
	{
		static int s_loadedLevel;
		static string s_loadedLevelName = "";

		public static bool runInBackground;

		/// <summary>
		/// These are fixed answers, a Windows player in English, whatever the machine, unlike
		/// Unity, which reports the real platform and system language.
		/// </summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.WindowsPlayer; }
		}

		public static bool isMobilePlatform
		{
			get { return false; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		/// <summary>
		/// This is the program's own folder, unlike a Unity Windows player, whose dataPath is the
		/// _Data folder beside the executable.
		/// </summary>
		public static string dataPath
		{
			get { return BaseDirectory(); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(BaseDirectory(), "StreamingAssets"); }
		}

		public static string persistentDataPath
		{
			get { return Folder("UNITY_PERSISTENT_DATA_PATH", "persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return Folder("UNITY_TEMPORARY_CACHE_PATH", "cache"); }
		}

		static string BaseDirectory()
		{
			return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		static string Folder(string variable, string name)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(BaseDirectory(), name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static int loadedLevel
		{
			get { return s_loadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		// The level loads at the end of the frame, through PlayerLoop.SceneLoader.
		public static void LoadLevel(int index)
		{
			string name = index >= 0 && index < PlayerLoop.SceneNames.Count ? PlayerLoop.SceneNames[index] : "";
			PlayerLoop.LoadLevel(index, name);
		}

		public static void LoadLevel(string name)
		{
			int index = PlayerLoop.SceneNames.IndexOf(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			PlayerLoop.LoadLevel(index, name);
		}

		public static void Quit()
		{
			PlayerLoop.Quit();
		}

		// No browser or mail program here: the address goes to the log.
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		internal static void SetLoadedLevel(int index, string name)
		{
			s_loadedLevel = index;
			s_loadedLevelName = name ?? "";
		}

		internal static void ResetState()
		{
			s_loadedLevel = 0;
			s_loadedLevelName = "";
			runInBackground = false;
		}
	}
}
