// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_enableCalled;
		internal bool m_started;

		internal override void RefreshLifecycle()
		{
			if (m_destroyed || m_gameObject == null || m_gameObject.m_isAsset)
				return;
			if (!m_awoken && m_gameObject.activeInHierarchy)
			{
				m_awoken = true;
				EngineMessages.Lifecycle(this, "Awake");
				if (m_destroyed)
					return;
			}
			bool want = enabled && m_gameObject.activeInHierarchy;
			if (want && !m_enableCalled)
			{
				m_enableCalled = true;
				EngineMessages.Lifecycle(this, "OnEnable");
			}
			else if (!want && m_enableCalled)
			{
				m_enableCalled = false;
				EngineMessages.Lifecycle(this, "OnDisable");
			}
			if (!m_gameObject.activeInHierarchy)
				PlayerLoop.StopCoroutines(this, null);
		}

		internal override void DestroyComponent()
		{
			if (m_destroyed)
				return;
			if (m_enableCalled)
			{
				m_enableCalled = false;
				EngineMessages.Lifecycle(this, "OnDisable");
			}
			if (m_awoken)
				EngineMessages.Lifecycle(this, "OnDestroy");
			m_destroyed = true;
			PlayerLoop.StopCoroutines(this, null);
			PlayerLoop.CancelInvokes(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time, -1.0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			PlayerLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			PlayerLoop.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			PlayerLoop.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return PlayerLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return PlayerLoop.IsInvoking(this, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			// A null routine gives null here with no message, whereas Unity's StartCoroutine
			// throws a NullReferenceException for a null routine.
			if (routine == null)
				return null;
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, methodName);
			PlayerLoop.AddCoroutine(c);
			c.Advance();
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object result;
			if (!EngineMessages.Call(this, methodName, value, value != null, out result))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine(result as IEnumerator, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			PlayerLoop.StopCoroutines(this, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			PlayerLoop.StopCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, null);
		}
	}
}
