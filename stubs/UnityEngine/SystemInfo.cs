// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.IO;

namespace UnityEngine
{
	// A desktop machine; its identifier is made once and kept in persistentDataPath.
	public static class SystemInfo
	{
		static string s_deviceUniqueIdentifier;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_deviceUniqueIdentifier == null)
				{
					string path = Path.Combine(Application.persistentDataPath, "DeviceIdentifier.txt");
					if (File.Exists(path))
						s_deviceUniqueIdentifier = File.ReadAllText(path).Trim();
					if (string.IsNullOrEmpty(s_deviceUniqueIdentifier))
					{
						s_deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
						File.WriteAllText(path, s_deviceUniqueIdentifier);
					}
				}
				return s_deviceUniqueIdentifier;
			}
		}
	}
}
