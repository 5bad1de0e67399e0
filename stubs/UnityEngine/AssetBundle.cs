// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.IO;

namespace UnityEngine
{
	// The bundles hold art (meshes): each asset loads as a blank placeholder of the type asked for.
	public class AssetBundle : Object
	{
		internal AssetBundle(string url)
		{
			name = url == null ? "" : Path.GetFileNameWithoutExtension(url);
		}

		public Object Load(string name, Type type)
		{
			if (type == typeof(GameObject))
				return new GameObject(name, true);
			return Resources.Placeholder(type, name);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_destroyed = true;
		}
	}
}
