// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Finds and calls script methods by name (any access level), as Unity's messages do.
	internal static class EngineMessages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static Dictionary<string, MethodInfo[]> s_cache = new Dictionary<string, MethodInfo[]>();

		// The methods of that name with 0 or 1 parameter, most derived first.
		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (s_cache.TryGetValue(key, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
						continue;
					bool hidden = false;
					foreach (MethodInfo other in list)
					{
						if (other.GetParameters().Length == m.GetParameters().Length && m.GetBaseDefinition() == other.GetBaseDefinition())
							hidden = true;
					}
					if (!hidden)
						list.Add(m);
				}
			}
			found = list.ToArray();
			s_cache[key] = found;
			return found;
		}

		internal static bool Has(object target, string name)
		{
			return Methods(target.GetType(), name).Length > 0;
		}

		// Calls the method on one target; answers false if it has no such method.
		internal static bool Call(object target, string name, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo[] methods = Methods(target.GetType(), name);
			MethodInfo chosen = null;
			object[] args = null;
			if (hasValue && value != null)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
					{
						chosen = m;
						args = new object[] { value };
						break;
					}
				}
			}
			if (chosen == null)
			{
				foreach (MethodInfo m in methods)
				{
					if (m.GetParameters().Length == 0)
					{
						chosen = m;
						break;
					}
				}
			}
			if (chosen == null && hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						chosen = m;
						args = new object[] { value };
						break;
					}
				}
			}
			if (chosen == null)
			{
				// A null or absent value that fits no method logs nothing here and just gives
				// false, while Unity logs an error that the function requires a parameter.
				if (methods.Length > 0 && value != null)
					Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the parameter doesn't match");
				return false;
			}
			try
			{
				result = chosen.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		// A lifecycle message (Awake, Start, Update, …): no parameter. An IEnumerator result runs as a coroutine.
		internal static void Lifecycle(MonoBehaviour target, string name)
		{
			object result;
			if (Call(target, name, null, false, out result))
			{
				System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
				if (routine != null)
					target.StartCoroutine(routine);
			}
		}

		// SendMessage to every script on the object.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			if (!go.activeInHierarchy)
				return false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || c.m_destroyed)
					continue;
				object result;
				if (Call(mb, name, value, true, out result))
				{
					received = true;
					System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
					if (routine != null)
						mb.StartCoroutine(routine);
				}
			}
			return received;
		}
	}
}
