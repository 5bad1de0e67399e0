// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;
		internal bool m_dontDestroyOnLoad;
		string m_tag = "Untagged";

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error for
		/// others.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		// An asset (a prefab template) is not in the scene: no lifecycle, not found by Find.
		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			m_isAsset = isAsset;
			m_transform = (Transform)CreateComponent(typeof(Transform));
			if (!isAsset)
				PlayerLoop.Register(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		// Unity 4's shortcuts to the object's components.
		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public string tag
		{
			get { return m_tag; }
			// Any string is taken as a tag here, unlike Unity, which rejects a tag that is not
			// defined in the project's tag list.
			set { m_tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_tag == tag;
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_isAsset || m_destroyed || !m_activeSelf)
					return false;
				Transform parent = m_transform.parent;
				return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			m_activeSelf = value;
			if (!m_isAsset)
				RefreshHierarchy();
		}

		// Runs Awake/OnEnable/OnDisable for this object and its children after an activation change.
		internal void RefreshHierarchy()
		{
			bool active = activeInHierarchy;
			Component[] components = m_components.ToArray();
			foreach (Component c in components)
			{
				if (!c.m_destroyed)
					c.RefreshLifecycle();
			}
			foreach (Transform child in m_transform.ChildrenSnapshot())
				child.gameObject.RefreshHierarchy();
		}

		internal Component CreateComponent(Type type)
		{
			GameObject previous = Component.s_constructingFor;
			Component.s_constructingFor = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
			finally
			{
				Component.s_constructingFor = previous;
			}
			c.m_gameObject = this;
			m_components.Add(c);
			return c;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return m_transform;
			Component c = CreateComponent(componentType);
			if (!m_isAsset)
				c.RefreshLifecycle();
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			object c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					found.Add(c);
			}
			return found.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Cast<T>(GetComponents(typeof(T)));
		}

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy)
				return null;
			Component c = GetComponent(type);
			if (c != null)
				return c;
			foreach (Transform child in m_transform.ChildrenSnapshot())
			{
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			object c = GetComponentInChildren(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					found.Add(c);
			}
			foreach (Transform child in m_transform.ChildrenSnapshot())
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), false));
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
		}

		public Component GetComponentInParent(Type type)
		{
			Transform t = m_transform;
			while (!ReferenceEquals(t, null))
			{
				if (t.gameObject.activeInHierarchy)
				{
					Component c = t.gameObject.GetComponent(type);
					if (c != null)
						return c;
				}
				t = t.parent;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			object c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		static T[] Cast<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int i = 0; i < components.Length; i++)
				result[i] = (T)(object)components[i];
			return result;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = EngineMessages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
				return false;
			bool received = EngineMessages.Send(this, methodName, parameter);
			foreach (Transform child in m_transform.ChildrenSnapshot())
			{
				if (child.gameObject.Broadcast(methodName, parameter))
					received = true;
			}
			return received;
		}

		// Finds an active object by name, or by a path "a/b" ("/a/b": a is a root).
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in PlayerLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.m_transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.parent;
					if (ReferenceEquals(t, null) || t.gameObject.name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && rooted && !ReferenceEquals(t.parent, null))
					match = false;
				if (match)
					return go;
			}
			return null;
		}
	}
}
