using System.Collections.Generic;
using System.IO;
using UnityEngine;

// runs the units' actions one after another: each waits until it is ready (the dungeon idle), then runs until it reports done
public class Choreographer
{
	static Choreographer s_singleton = null;

	private eChoreographerType m_type;
	private List<IChoreographedAction> m_queue = new List<IChoreographedAction>();
	private IChoreographedAction m_currentAction;

	public static Choreographer initialise(eChoreographerType type)
	{
		if (s_singleton == null)
		{
			s_singleton = new Choreographer();
			s_singleton.m_type = type;
		}
		return s_singleton;
	}

	public static void destroy()
	{
		s_singleton = null;
	}

	public static Choreographer it()
	{
		return s_singleton;
	}

	public static string getRecordingFilePath(int slotIndex)
	{
		return Path.Combine(Application.persistentDataPath, NSString.stringWithFormat("choreography%i.rec", slotIndex));
	}

	public eChoreographerType getType()
	{
		return m_type;
	}

	// an action from the game's own logic: always queued
	public void queueChoreographedAction(IChoreographedAction action)
	{
		if (action == null || !action.isValid())
		{
			return;
		}
		m_queue.Add(action);
	}

	// an action the player asked for: taken only when no other such action is going on (a unit turning to face its target
	// may go first)
	public void requestChoreographedAction(IChoreographedAction action)
	{
		if (action == null || !action.isValid())
		{
			return;
		}
		if (!action.isTrivial() && isBusy())
		{
			return;
		}
		m_queue.Add(action);
	}

	private bool isBusy()
	{
		if (m_currentAction != null && !m_currentAction.isTrivial())
		{
			return true;
		}
		foreach (IChoreographedAction queued in m_queue)
		{
			if (!queued.isTrivial())
			{
				return true;
			}
		}
		return false;
	}

	public bool isIdle()
	{
		return m_currentAction == null && m_queue.Count == 0;
	}

	public void requestAnimationEvent(AnimationEvent animationEvent, Unit unit)
	{
		if (unit != null)
		{
			unit.onAnimationEvent(animationEvent);
		}
	}

	public void update(float timeStep)
	{
		if (m_currentAction == null)
		{
			if (m_queue.Count == 0 || !m_queue[0].isReady())
			{
				return;
			}
			m_currentAction = m_queue[0];
			m_queue.RemoveAt(0);
		}

		if (m_currentAction.execute(timeStep))
		{
			m_currentAction = null;
		}
	}
}
