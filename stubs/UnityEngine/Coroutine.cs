// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal int m_yieldFrame;
		internal float m_resumeTime;
		internal Coroutine m_waitingFor;
		internal WWW m_www;
		List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		// Ready to run its next step this frame (after Update).
		internal bool IsReady()
		{
			if (m_done || m_waitingFor != null)
				return false;
			if (Time.frameCount <= m_yieldFrame)
				return false;
			if (m_www != null && !m_www.isDone)
				return false;
			return Time.time >= m_resumeTime;
		}

		// Runs the routine to its next yield and notes what it waits for.
		internal void Advance()
		{
			if (m_done)
				return;
			m_waitingFor = null;
			m_www = null;
			m_resumeTime = 0.0f;
			m_yieldFrame = Time.frameCount;
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (m_done)
				return;
			if (!more || m_owner.m_destroyed)
			{
				Finish();
				return;
			}
			object current = m_routine.Current;
			m_yieldFrame = Time.frameCount;
			// WaitForSeconds, WWW, Coroutine and IEnumerator get their own waits. Any other
			// yielded value, a WaitForEndOfFrame among them, resumes only on the next frame after
			// Update, while Unity resumes WaitForEndOfFrame at the end of the same frame.
			if (current is WaitForSeconds)
				m_resumeTime = Time.time + ((WaitForSeconds)current).m_seconds;
			else if (current is WWW)
				m_www = (WWW)current;
			else if (current is Coroutine)
				WaitFor((Coroutine)current);
			else if (current is IEnumerator)
			{
				Coroutine child = new Coroutine(m_owner, (IEnumerator)current, null);
				PlayerLoop.AddCoroutine(child);
				child.Advance();
				WaitFor(child);
			}
		}

		void WaitFor(Coroutine other)
		{
			if (other.m_done)
				return;
			m_waitingFor = other;
			other.m_waiters.Add(this);
		}

		void Finish()
		{
			m_done = true;
			PlayerLoop.RemoveCoroutine(this);
			foreach (Coroutine waiter in m_waiters.ToArray())
			{
				if (waiter.m_waitingFor == this)
				{
					waiter.m_waitingFor = null;
					waiter.Advance();
				}
			}
			m_waiters.Clear();
		}

		internal void Stop()
		{
			m_done = true;
			PlayerLoop.RemoveCoroutine(this);
		}
	}
}
