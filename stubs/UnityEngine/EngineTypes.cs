// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Looks a type up by name (full or short) over all loaded assemblies.
	internal static class EngineTypes
	{
		static Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

		internal static Type Find(string name)
		{
			Type found;
			if (s_cache.TryGetValue(name, out found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = a.GetType(name, false);
				if (found != null)
					break;
			}
			if (found == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = a.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
						{
							found = t;
							break;
						}
					}
					if (found != null)
						break;
				}
			}
			if (found != null)
				s_cache[name] = found;
			return found;
		}
	}
}
