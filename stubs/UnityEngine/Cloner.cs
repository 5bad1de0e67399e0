// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// Instantiate: copies a GameObject tree, its components and their field values; references inside the tree point to the copy.
	internal static class Cloner
	{
		class ReferenceComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b)
			{
				return ReferenceEquals(a, b);
			}

			public int GetHashCode(object o)
			{
				return RuntimeHelpers.GetHashCode(o);
			}
		}

		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go == null && component != null)
				go = component.gameObject;
			if (go == null)
				return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(new ReferenceComparer());
			GameObject clone = CloneTree(go, map);
			foreach (KeyValuePair<object, object> pair in map)
			{
				Component source = pair.Key as Component;
				if (source != null && !(source is Transform))
					CopyFields(source, (Component)pair.Value, map);
			}
			clone.name = go.name + "(Clone)";
			if (parent != null)
				clone.transform.SetParent(parent, false);
			if (placed)
			{
				clone.transform.position = position;
				clone.transform.rotation = rotation;
			}
			Activate(clone);
			clone.RefreshHierarchy();
			if (component != null)
				return (Object)map[component];
			return clone;
		}

		static Object CloneAsset(Object original)
		{
			Object clone;
			Material material = original as Material;
			if (material != null)
				clone = new Material(material);
			else
				clone = original.MemberwiseCopy();
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject clone = new GameObject(source.name, true);
			clone.m_activeSelf = source.m_activeSelf;
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed)
					continue;
				Component copy = clone.CreateComponent(c.GetType());
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).enabled = b.enabled;
				map[c] = copy;
			}
			foreach (Transform child in source.transform.ChildrenSnapshot())
			{
				if (child.gameObject.m_destroyed)
					continue;
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.m_parent = clone.transform;
				clone.transform.m_children.Add(childClone.transform);
			}
			return clone;
		}

		static void Activate(GameObject clone)
		{
			clone.m_isAsset = false;
			PlayerLoop.Register(clone);
			foreach (Transform child in clone.transform.ChildrenSnapshot())
				Activate(child.gameObject);
		}

		static void CopyFields(Component source, Component target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FieldFlags))
				{
					// Every instance field is copied here, private ones too, except readonly,
					// const and [NonSerialized] ones. Unity copies only serialized fields (public
					// or [SerializeField]), so a private field without that attribute keeps its
					// initial value in a Unity clone but not in this one.
					if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0)
						continue;
					bool copied;
					object value = CopyValue(f.GetValue(source), map, out copied);
					if (copied)
						f.SetValue(target, value);
				}
			}
		}

		static bool Copyable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string))
				return true;
			if (typeof(Object).IsAssignableFrom(type))
				return true;
			return type.IsClass && !type.IsGenericType && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type);
		}

		static object CopyValue(object value, Dictionary<object, object> map, out bool copied)
		{
			copied = true;
			if (value == null)
				return null;
			Type type = value.GetType();
			if (value is Object)
			{
				object mapped;
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string)
				return value;
			if (type.IsArray && type.GetArrayRank() == 1 && Copyable(type.GetElementType()))
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					bool elementCopied;
					copy.SetValue(CopyValue(source.GetValue(i), map, out elementCopied), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Copyable(type.GetGenericArguments()[0]))
			{
				IList source = (IList)value;
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object element in source)
				{
					bool elementCopied;
					copy.Add(CopyValue(element, map, out elementCopied));
				}
				return copy;
			}
			if (Copyable(type))
			{
				// a serialized object's references into the tree point to the copy too (e.g. an EventDelegate's target)
				object copy = s_memberwiseClone.Invoke(value, null);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(FieldFlags))
					{
						object mapped;
						object fieldValue = f.IsLiteral ? null : f.GetValue(value);
						if (fieldValue is Object && map.TryGetValue(fieldValue, out mapped))
							f.SetValue(copy, mapped);
					}
				}
				return copy;
			}
			copied = false;
			return null;
		}
	}
}
