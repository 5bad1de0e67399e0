// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Loads the files under <program folder>/Resources. Art that isn't there loads as a blank placeholder.
	public static class Resources
	{
		static Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		static string Root()
		{
			return Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + ":" + path;
			Object found;
			if (s_loaded.TryGetValue(key, out found) && found)
				return found;
			found = null;
			foreach (string file in Files(path))
			{
				Object asset = LoadFile(file, Path.GetFileName(path));
				if (asset != null && type.IsInstanceOfType(asset))
				{
					found = asset;
					break;
				}
			}
			if (found == null)
			{
				// An untyped Load of missing art gets a placeholder only when the path's first
				// folder is a known art folder. For example, "Textures/Wall" gives a blank
				// Texture2D and "Data/Wall" gives null. Unity returns null for any missing asset.
				Type art = type != typeof(Object) ? type : ArtTypeForPath(path);
				if (art != null && IsArt(art))
					found = Placeholder(art, Path.GetFileName(path));
			}
			if (found != null)
				s_loaded[key] = found;
			return found;
		}

		/// <summary>
		/// Frees nothing, unlike Unity; every loaded asset stays cached in s_loaded.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}

		// The files named <path>.<any extension> (or <path> itself), prefabs first.
		static List<string> Files(string path)
		{
			List<string> files = new List<string>();
			string full = Path.Combine(Root(), path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir) || name.Length == 0)
				return files;
			if (File.Exists(full))
				files.Add(full);
			string[] candidates = Directory.GetFiles(dir, name + ".*");
			Array.Sort(candidates, StringComparer.Ordinal);
			foreach (string file in candidates)
			{
				if (Path.GetFileNameWithoutExtension(file) != name || file.EndsWith(".meta"))
					continue;
				if (file.EndsWith(".prefab"))
					files.Insert(0, file);
				else
					files.Add(file);
			}
			return files;
		}

		static Object LoadFile(string file, string name)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			switch (ext)
			{
				case ".prefab":
					return EnginePrefabs.Load(file);
				case ".png":
				case ".jpg":
				case ".jpeg":
				case ".tga":
				case ".psd":
				case ".gif":
				case ".bmp":
					// Image files give a blank 2x2 Texture2D rather than the file's pixels, which
					// Unity would import.
					return Placeholder(typeof(Texture2D), name);
				case ".wav":
				case ".mp3":
				case ".ogg":
				case ".aif":
				case ".aiff":
				case ".caf":
					return Placeholder(typeof(AudioClip), name);
				case ".ttf":
				case ".otf":
				case ".fontsettings":
					return Placeholder(typeof(Font), name);
				case ".mat":
					return Placeholder(typeof(Material), name);
				case ".shader":
					return Placeholder(typeof(Shader), name);
				case ".fbx":
				case ".obj":
					return Placeholder(typeof(Mesh), name);
				default:
					return new TextAsset(name, File.ReadAllBytes(file));
			}
		}

		static bool IsArt(Type type)
		{
			return typeof(Texture).IsAssignableFrom(type) || type == typeof(Material) || type == typeof(Shader) || type == typeof(Font) || type == typeof(AudioClip) || type == typeof(Mesh);
		}

		// The kind of art a folder holds, for an untyped Load.
		static Type ArtTypeForPath(string path)
		{
			string first = path.Split('/')[0].ToLowerInvariant();
			switch (first)
			{
				case "textures":
				case "alphatextures":
				case "images":
				case "sprites":
					return typeof(Texture2D);
				case "materials":
					return typeof(Material);
				case "shaders":
					return typeof(Shader);
				case "fonts":
					return typeof(Font);
				case "audio":
				case "sounds":
				case "sound":
				case "music":
				case "sfx":
					return typeof(AudioClip);
				case "meshes":
				case "models":
					return typeof(Mesh);
				default:
					return null;
			}
		}

		internal static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(Texture2D) || type == typeof(Texture))
				o = new Texture2D(2, 2);
			else if (type == typeof(Material))
				o = new Material(Shader.Find("Placeholder"));
			else if (type == typeof(Shader) || type == typeof(Font) || type == typeof(AudioClip) || type == typeof(Mesh))
				o = (Object)Activator.CreateInstance(type);
			else
				return null;
			o.name = name;
			return o;
		}
	}
}
