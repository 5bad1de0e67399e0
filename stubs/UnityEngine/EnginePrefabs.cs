// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	// Builds a prefab template (a GameObject tree outside the scene) from a layout file:
	//   # comment; blank lines ignored; 2 spaces (or a tab) a level
	//   RootName
	//     + ComponentType          a component of the object one level up
	//       field = value          a field or property of that component
	//     ChildName [(inactive)]   a child object
	//       tag = 2 / layer = 5    the object's own tag or layer
	//   values: numbers, true/false, "x, y, z", enum names, "@path/from/root" (an object, its Transform or component),
	//   "@path Component.method" (an EventDelegate); lists and arrays are comma-separated
	internal static class EnginePrefabs
	{
		class FieldLine
		{
			public Component component;
			public string field;
			public string value;
			public int line;
		}

		const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Load(string file)
		{
			string[] lines = File.ReadAllLines(file);
			string where = Path.GetFileName(file);
			List<GameObject> objects = new List<GameObject>();
			List<Component> components = new List<Component>();
			List<FieldLine> fields = new List<FieldLine>();
			GameObject root = null;
			for (int n = 0; n < lines.Length; n++)
			{
				string raw = lines[n];
				string text = raw.Trim();
				if (text.Length == 0 || text.StartsWith("#"))
					continue;
				int level = Level(raw);
				if (root == null)
				{
					root = NewObject(text, null);
					SetAt(objects, 0, root);
					SetAt(components, 0, null);
					continue;
				}
				level = Math.Max(level, 1);
				if (text.StartsWith("+"))
				{
					GameObject owner = At(objects, level - 1);
					if (owner == null)
					{
						Debug.LogError(where + ":" + (n + 1) + ": a component needs an object one level up");
						continue;
					}
					string typeName = text.Substring(1).Trim();
					Type type = EngineTypes.Find(typeName);
					Component c = null;
					if (type == null || !typeof(Component).IsAssignableFrom(type))
						Debug.LogError(where + ":" + (n + 1) + ": no component type named " + typeName);
					else if (type == typeof(Transform))
						c = owner.transform;
					else
						c = owner.CreateComponent(type);
					SetAt(components, level, c);
					SetAt(objects, level, null);
					continue;
				}
				Component target = At(components, level - 1);
				int eq = text.IndexOf('=');
				if (target != null && eq > 0)
				{
					FieldLine f = new FieldLine();
					f.component = target;
					f.field = text.Substring(0, eq).Trim();
					f.value = text.Substring(eq + 1).Trim();
					f.line = n + 1;
					fields.Add(f);
					continue;
				}
				if (eq > 0 && At(objects, level - 1) == null)
					continue;
				if (eq > 0 && SetObjectMember(At(objects, level - 1), text.Substring(0, eq).Trim(), text.Substring(eq + 1).Trim()))
					continue;
				GameObject parent = At(objects, level - 1);
				if (parent == null)
				{
					Debug.LogError(where + ":" + (n + 1) + ": an object needs a parent object one level up");
					continue;
				}
				GameObject child = NewObject(text, parent);
				SetAt(objects, level, child);
				SetAt(components, level, null);
			}
			if (root == null)
				return null;
			foreach (FieldLine f in fields)
				SetMember(f, root, where);
			return root;
		}

		// "tag = 2" or "layer = 5" directly under an object sets the object's own tag or layer
		static bool SetObjectMember(GameObject go, string field, string value)
		{
			if (field == "tag")
			{
				go.tag = value;
				return true;
			}
			if (field == "layer")
			{
				go.layer = int.Parse(value, CultureInfo.InvariantCulture);
				return true;
			}
			return false;
		}

		static int Level(string raw)
		{
			int level = 0;
			int spaces = 0;
			foreach (char c in raw)
			{
				if (c == '\t')
					level++;
				else if (c == ' ')
					spaces++;
				else
					break;
			}
			return level + spaces / 2;
		}

		static GameObject NewObject(string text, GameObject parent)
		{
			bool inactive = false;
			if (text.EndsWith("(inactive)"))
			{
				inactive = true;
				text = text.Substring(0, text.Length - "(inactive)".Length).Trim();
			}
			GameObject go = new GameObject(text, true);
			go.m_activeSelf = !inactive;
			if (parent != null)
			{
				go.transform.m_parent = parent.transform;
				parent.transform.m_children.Add(go.transform);
			}
			return go;
		}

		static T At<T>(List<T> list, int index) where T : class
		{
			return index >= 0 && index < list.Count ? list[index] : null;
		}

		static void SetAt<T>(List<T> list, int index, T value) where T : class
		{
			while (list.Count <= index)
				list.Add(null);
			list[index] = value;
			for (int i = index + 1; i < list.Count; i++)
				list[i] = null;
		}

		static void SetMember(FieldLine f, GameObject root, string where)
		{
			Type type = f.component.GetType();
			FieldInfo field = null;
			PropertyInfo property = null;
			// Any field, private or not, and any writable property can be set here, a property
			// through its setter. Unity's prefab loading fills only public or [SerializeField]
			// fields and never calls property setters.
			for (Type t = type; t != null && field == null && property == null; t = t.BaseType)
			{
				field = t.GetField(f.field, MemberFlags | BindingFlags.DeclaredOnly);
				if (field == null)
				{
					property = t.GetProperty(f.field, MemberFlags | BindingFlags.DeclaredOnly);
					if (property != null && !property.CanWrite)
						property = null;
				}
			}
			if (field == null && property == null)
			{
				Debug.LogError(where + ":" + f.line + ": " + type.Name + " has no field " + f.field);
				return;
			}
			Type memberType = field != null ? field.FieldType : property.PropertyType;
			object value;
			string problem;
			if (!Convert(f.value, memberType, root, out value, out problem))
			{
				Debug.LogError(where + ":" + f.line + ": " + type.Name + "." + f.field + ": " + problem);
				return;
			}
			try
			{
				if (field != null)
					field.SetValue(f.component, value);
				else
					property.SetValue(f.component, value, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(where + ":" + f.line + ": " + type.Name + "." + f.field + ": " + e.InnerException.Message);
			}
		}

		static bool Convert(string text, Type type, GameObject root, out object value, out string problem)
		{
			value = null;
			problem = null;
			CultureInfo inv = CultureInfo.InvariantCulture;
			try
			{
				if (type == typeof(string) || type == typeof(object))
				{
					value = text;
					return true;
				}
				if (text == "null" && !type.IsValueType)
					return true;
				if (type.IsEnum)
				{
					value = Enum.Parse(type, text);
					return true;
				}
				if (type == typeof(bool))
				{
					value = text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("yes", StringComparison.OrdinalIgnoreCase);
					return true;
				}
				if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color))
				{
					float[] v = new float[4];
					string[] parts = text.Split(',');
					for (int i = 0; i < parts.Length && i < 4; i++)
						v[i] = float.Parse(parts[i].Trim(), inv);
					if (type == typeof(Vector2))
						value = new Vector2(v[0], v[1]);
					else if (type == typeof(Vector3))
						value = new Vector3(v[0], v[1], v[2]);
					else if (type == typeof(Vector4))
						value = new Vector4(v[0], v[1], v[2], v[3]);
					else
						value = new Color(v[0], v[1], v[2], parts.Length > 3 ? v[3] : 1.0f);
					return true;
				}
				if (type.IsPrimitive || type == typeof(decimal))
				{
					value = System.Convert.ChangeType(text, type, inv);
					return true;
				}
				if (text.StartsWith("@") && type == typeof(EventDelegate))
					return Delegate(text.Substring(1).Trim(), root, out value, out problem);
				if (text.StartsWith("@") && !typeof(IList).IsAssignableFrom(type))
					return Reference(text.Substring(1).Trim(), type, root, out value, out problem);
				Type element = null;
				if (type.IsArray)
					element = type.GetElementType();
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					element = type.GetGenericArguments()[0];
				if (element != null)
				{
					string[] parts = text.Length == 0 ? new string[0] : text.Split(',');
					IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
					foreach (string part in parts)
					{
						object item;
						if (!Convert(part.Trim(), element, root, out item, out problem))
							return false;
						list.Add(item);
					}
					if (type.IsArray)
					{
						Array array = Array.CreateInstance(element, list.Count);
						list.CopyTo(array, 0);
						value = array;
					}
					else
						value = list;
					return true;
				}
			}
			catch (Exception e)
			{
				problem = "can't read '" + text + "' as " + type.Name + " (" + e.Message + ")";
				return false;
			}
			problem = "can't set a " + type.Name + " from '" + text + "'";
			return false;
		}

		// "@path/from/root Component.method": an EventDelegate calling that component's method (NGUI's onChange, onClick… lists)
		static bool Delegate(string text, GameObject root, out object value, out string problem)
		{
			value = null;
			int space = text.LastIndexOf(' ');
			int dot = text.LastIndexOf('.');
			if (space < 0 || dot < space)
			{
				problem = "an event needs '@path Component.method'";
				return false;
			}
			object target;
			Type type = EngineTypes.Find(text.Substring(space + 1, dot - space - 1));
			if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
			{
				problem = "no behaviour type named " + text.Substring(space + 1, dot - space - 1);
				return false;
			}
			if (!Reference(text.Substring(0, space).Trim(), type, root, out target, out problem))
				return false;
			value = new EventDelegate((MonoBehaviour)target, text.Substring(dot + 1));
			return true;
		}

		// "@path/from/root": the object there, its Transform, or its component of the member's type.
		static bool Reference(string path, Type type, GameObject root, out object value, out string problem)
		{
			value = null;
			problem = null;
			Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (t == null && (path == root.name || path.StartsWith(root.name + "/")))
				t = path == root.name ? root.transform : root.transform.Find(path.Substring(root.name.Length + 1));
			if (t == null)
			{
				problem = "no object at @" + path;
				return false;
			}
			// A path names an object, so if it has several components of the member's type, the
			// reference gets whichever one GetComponent returns, while a Unity prefab links one
			// particular component.
			if (type.IsAssignableFrom(typeof(GameObject)))
				value = t.gameObject;
			else if (type.IsAssignableFrom(typeof(Transform)))
				value = t;
			else
				value = t.gameObject.GetComponent(type);
			if (value == null)
			{
				problem = "no " + type.Name + " on @" + path;
				return false;
			}
			return true;
		}
	}
}
