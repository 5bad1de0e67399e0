// Stand-in for the Unity engine (UnityEngine): the host's handle on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		class PendingInvoke
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float repeatRate;
		}

		class PendingDestroy
		{
			public Object target;
			public float due;
		}

		// Application.LoadLevel hands the level index to this at the end of the frame.
		public static Action<int> SceneLoader;
		public static List<string> SceneNames = new List<string>();
		public static bool QuitRequested;

		static List<GameObject> s_objects = new List<GameObject>();
		static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		static List<PendingDestroy> s_destroys = new List<PendingDestroy>();
		static int s_pendingLevel = -1;
		static string s_pendingLevelName;

		// One frame: pending Start, Update, Invoke timers, coroutines, LateUpdate, end-of-frame destroys, scene load.
		public static void Step(float deltaTime)
		{
			// Step sends no FixedUpdate and no OnGUI, so behaviours that rely on them never get
			// called here, whereas Unity sends FixedUpdate at a fixed time step and OnGUI during
			// each frame.
			Time.Advance(deltaTime);

			List<MonoBehaviour> behaviours = ActiveBehaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
				{
					mb.m_started = true;
					EngineMessages.Lifecycle(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
					EngineMessages.Lifecycle(mb, "Update");
			}

			RunInvokes();

			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)
				{
					c.Stop();
					continue;
				}
				if (c.IsReady())
					c.Advance();
			}

			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				if (mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
					EngineMessages.Lifecycle(mb, "LateUpdate");
			}

			RunDestroys();
			Input.EndFrame();

			if (s_pendingLevel >= 0)
				RunLevelLoad();
		}

		// A fresh engine: destroys every object and clears the queues, Time, QuitRequested and input.
		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && ReferenceEquals(go.transform.parent, null))
					DestroyNow(go);
			}
			s_objects.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_pendingLevel = -1;
			s_pendingLevelName = null;
			QuitRequested = false;
			Application.ResetState();
			PlayerPrefs.ResetState();
			Time.ResetState();
			Input.ResetState();
			UICamera.ResetState();
		}

		static List<MonoBehaviour> ActiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
						list.Add(mb);
				}
			}
			return list;
		}

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static GameObject[] SceneObjects()
		{
			return s_objects.ToArray();
		}

		internal static void AddCoroutine(Coroutine c)
		{
			s_coroutines.Add(c);
		}

		internal static void RemoveCoroutine(Coroutine c)
		{
			s_coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (ReferenceEquals(c.m_owner, owner) && (methodName == null || c.m_methodName == methodName))
					c.Stop();
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (ReferenceEquals(c.m_owner, owner) && ReferenceEquals(c.m_routine, routine))
					c.Stop();
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			PendingInvoke p = new PendingInvoke();
			p.owner = owner;
			p.methodName = methodName;
			p.due = Time.time + time;
			p.repeatRate = repeatRate;
			s_invokes.Add(p);
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			for (int i = s_invokes.Count - 1; i >= 0; i--)
			{
				PendingInvoke p = s_invokes[i];
				if (ReferenceEquals(p.owner, owner) && (methodName == null || p.methodName == methodName))
					s_invokes.RemoveAt(i);
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (PendingInvoke p in s_invokes)
			{
				if (ReferenceEquals(p.owner, owner) && (methodName == null || p.methodName == methodName))
					return true;
			}
			return false;
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke p in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(p))
					continue;
				if (p.owner.m_destroyed)
				{
					s_invokes.Remove(p);
					continue;
				}
				if (Time.time < p.due)
					continue;
				if (p.repeatRate < 0.0f)
					s_invokes.Remove(p);
				else
					p.due = Math.Max(p.due + p.repeatRate, Time.time + 0.0001f);
				object result;
				if (!EngineMessages.Call(p.owner, p.methodName, null, false, out result))
					Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.methodName + " couldn't be called.");
			}
		}

		internal static void ScheduleDestroy(Object target, float t)
		{
			PendingDestroy p = new PendingDestroy();
			p.target = target;
			p.due = Time.time + t;
			s_destroys.Add(p);
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy p in s_destroys.ToArray())
			{
				if (Time.time < p.due)
					continue;
				s_destroys.Remove(p);
				if (!p.target.m_destroyed)
					DestroyNow(p.target);
			}
		}

		internal static void DestroyNow(Object target)
		{
			GameObject go = target as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				Transform parent = go.transform.m_parent;
				if (!ReferenceEquals(parent, null))
					parent.m_children.Remove(go.transform);
				go.transform.m_parent = null;
				return;
			}
			Component c = target as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				c.DestroyComponent();
				c.m_destroyed = true;
				c.gameObject.m_components.Remove(c);
				return;
			}
			target.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed)
				return;
			foreach (Component c in go.m_components.ToArray())
				c.DestroyComponent();
			foreach (Transform child in go.transform.ChildrenSnapshot())
				DestroyGameObject(child.gameObject);
			go.m_destroyed = true;
			foreach (Component c in go.m_components)
				c.m_destroyed = true;
			s_objects.Remove(go);
		}

		internal static void LoadLevel(int index, string name)
		{
			s_pendingLevel = index;
			s_pendingLevelName = name;
		}

		static void RunLevelLoad()
		{
			int index = s_pendingLevel;
			string name = s_pendingLevelName;
			s_pendingLevel = -1;
			s_pendingLevelName = null;
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && ReferenceEquals(go.transform.m_parent, null) && !go.m_dontDestroyOnLoad)
					DestroyNow(go);
			}
			Application.SetLoadedLevel(index, name);
			Time.LevelLoaded();
			if (SceneLoader != null)
				SceneLoader(index);
		}

		internal static void Quit()
		{
			if (QuitRequested)
				return;
			QuitRequested = true;
			// Only OnApplicationQuit is sent, to behaviours on active objects, and the objects
			// stay alive with QuitRequested left for the host to read; Unity follows
			// OnApplicationQuit with OnDisable and OnDestroy as it tears the scene down.
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				if (!mb.m_destroyed)
					EngineMessages.Lifecycle(mb, "OnApplicationQuit");
			}
		}
	}
}
