/*
 * Keeps a stack of states with the top at index 0, and only that top state receives taps, updates
 * and draws. Pushing suspends the old top before inserting the new one and calling its onPush.
 * Popping calls onPop, disposes the state if destroyOnPop is true, then resumes the state
 * underneath.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ExtensionMethods;

public class StateStack<T> where T : class, IState
{
	protected List<T> m_stack   = new List<T>();

	public StateStack() { }

	public virtual void Dispose() {
		clear(0);
	}

	public void pushState( T newState )
	{
		if ( m_stack.Count > 0 ) {
			m_stack[0].onSuspend();
		}
		
		m_stack.Insert( 0, newState );
		
		newState.onPush();
	}
	
	public void popState() {
		T currentState = m_stack[0];
		
		m_stack.RemoveAt( 0 );
		
		T newState = null;
		if ( m_stack.Count > 0 ) {
			newState = m_stack[0];
		}
		
		currentState.onPop ();

		if ( currentState.destroyOnPop () ) {
			currentState.Dispose();
			currentState = null;
		}
		
		currentState = m_stack.Count > 0 ? m_stack[0] : null;
		// Resume runs only when a state is left underneath the popped one.
		if ( currentState != null && currentState == newState ) {
			currentState.onResume();
		}
	}
	
	public bool onTap(Vector4 worldPos)
	{
		return m_stack[0].onTap(worldPos);
	}

	public virtual void update (float timeStep)
	{
		m_stack[0].update( timeStep );	
	}

	public void draw ()
	{
		m_stack[0].draw ();
	}

	public T getState(){
		return m_stack[0];
	}
	
	public uint getSize(){
		return (uint)m_stack.Count;
	}

	public void clear(int statesToKeep = 0)
	{
		// Removes from the top without calling onPop or onResume; clear(1) on three states removes
		// two and keeps the bottom one.
		int maxStates = m_stack.Count - statesToKeep;
		for (int i = 0; i < maxStates; ++i)
		{
			T currentState = m_stack[0];
			
			m_stack.RemoveAt( 0 );

			if ( currentState.destroyOnPop() )			{
				currentState.Dispose();
				currentState = null;
			}
		}
	}
	public NSMutableArray getStateArray()
	{
		NSMutableArray Array = new NSMutableArray();

		foreach(T state in m_stack)
		{
			Array.Add(state.getSaveName());
		}
		return Array;
	}
}
