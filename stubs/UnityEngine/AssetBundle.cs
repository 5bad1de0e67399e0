// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// The bundles hold art (models): each asset loads as a blank placeholder, a model as an empty GameObject template with an Animation
	// holding blank clips (a name and a length, no motion) for the animations a figure plays.
	public class AssetBundle : Object
	{
		static readonly string[] s_placeholderClips = { "idle", "move", "attack", "gethit", "death", "critical_death", "knockdown", "knockdown_idle", "standup", "resurrect", "webbed", "web" };
		const float PlaceholderClipLength = 1.0f;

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
				Animation animation = model.AddComponent<Animation>();
				foreach (string clipName in s_placeholderClips)
				{
					AnimationClip clip = new AnimationClip();
					clip.name = clipName;
					clip.length = PlaceholderClipLength;
					animation.AddClip(clip, clipName);
				}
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
