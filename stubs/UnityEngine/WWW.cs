// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	// Reads local files (file:// addresses and plain paths) at once; any other address fails, as with no network.
	// An asset bundle (.unity3d: art) that isn't there loads as a blank bundle.
	public class WWW : IDisposable
	{
		string m_url;
		byte[] m_bytes;
		string m_error;
		AssetBundle m_assetBundle;

		public WWW(string url)
		{
			m_url = url;
			string path = LocalPath(url);
			if (url == null || url.Length == 0)
				m_error = "Empty URL";
			else if (path == null)
				m_error = "Cannot connect to destination host (no network)";
			else if (!File.Exists(path) && path.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase))
				m_bytes = new byte[0];
			else if (!File.Exists(path))
				m_error = "Couldn't open file " + path;
			else
				m_bytes = File.ReadAllBytes(path);
		}

		internal static string LocalPath(string url)
		{
			if (url == null)
				return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				return Uri.UnescapeDataString(url.Substring(7));
			if (url.Contains("://") || url.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
				return null;
			return url;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return true; }
		}

		public float progress
		{
			get { return 1.0f; }
		}

		public string error
		{
			get { return m_error; }
		}

		public byte[] bytes
		{
			get { return m_bytes ?? new byte[0]; }
		}

		public string text
		{
			get { return m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes); }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.name = m_url == null ? "" : Path.GetFileNameWithoutExtension(m_url);
				return t;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_bytes == null)
					return null;
				if (m_assetBundle == null)
					m_assetBundle = new AssetBundle(m_url);
				return m_assetBundle;
			}
		}

		public void Dispose()
		{
		}
	}
}
