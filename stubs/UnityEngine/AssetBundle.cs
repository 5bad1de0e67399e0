// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// The bundles hold art (models): each asset loads as a blank placeholder, a model as an empty GameObject template with an Animation.
	public class AssetBundle : Object
	{
		Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();

		internal AssetBundle(string url)
		{
			name = url == null ? "" : Path.GetFileNameWithoutExtension(url);
		}

		public Object Load(string name)
		{
			return Load(name, typeof(GameObject));
		}

		public Object Load(string name, Type type)
		{
			string key = type.FullName + ":" + name;
			Object asset;
			if (m_loaded.TryGetValue(key, out asset))
				return asset;
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				// a model comes with its (legacy) Animation component, as Unity imports it
				GameObject model = new GameObject(name, true);
				model.AddComponent<Animation>();
				asset = model;
			}
			else
				asset = Resources.Placeholder(type, name);
			m_loaded[key] = asset;
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			m_destroyed = true;
		}
	}
}
