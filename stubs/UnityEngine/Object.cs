// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextInstanceID = 1;

		internal bool m_destroyed;
		int m_instanceID;
		string m_name;

		public Object()
		{
			m_instanceID = s_nextInstanceID++;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public override string ToString()
		{
			return (name ?? "") + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return m_instanceID;
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return CompareObjects(this, (Object)other);
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		static bool CompareObjects(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull && bNull)
				return true;
			if (aNull || bNull)
				return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return CompareObjects(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !CompareObjects(a, b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Destroy takes effect at the end of the frame (or after t seconds).
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (go == null && c != null)
				go = c.gameObject;
			// For a child object this marks the root of its hierarchy, so the whole tree survives
			// a level load; Unity acts only on root objects and components on them and logs a
			// warning for any other.
			if (go != null)
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		// A copy with its own instance ID.
		internal Object MemberwiseCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_instanceID = s_nextInstanceID++;
			copy.m_destroyed = false;
			return copy;
		}

		// Instantiate: clones a GameObject (with its children and components) or a component's GameObject.
		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Instantiate(original, parent, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.m_components)
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
				result[i] = (T)all[i];
			return result;
		}
	}
}
