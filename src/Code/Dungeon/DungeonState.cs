/*
 * Base class for the dungeon's stack of states. Each subclass supplies its name, and that name
 * serves as its IState name, its save name and the "type" entry of its dictionary. The virtual
 * hooks for push, pop, suspend, resume, update, draw and tap do nothing by default.
 */
using UnityEngine;

public abstract class DungeonState : IState
{
	protected NSMutableDictionary m_dictionary = null;

	public DungeonState()
	{
		m_dictionary = new NSMutableDictionary();
	}

	public DungeonState(NSMutableDictionary dict)
	{
		// A null dictionary is replaced with an empty one, so m_dictionary is never null.
		m_dictionary = (dict != null) ? dict : new NSMutableDictionary();
	}

	public abstract string getNameDungeonState();

	public string getNameIState()
	{
		return getNameDungeonState();
	}

	public string getSaveName()
	{
		return getNameDungeonState();
	}

	public virtual bool respondsToDungeonState(string typeName)
	{
		// Subclasses answer true for their own name and fall back to this method, which answers
		// false for everything else.
		return false;
	}

	public bool respondsToIState(string typeName)
	{
		return respondsToDungeonState(typeName);
	}

	public NSMutableDictionary getDictionary()
	{
		// The "type" key is written on every read, so the dictionary can be passed back to
		// DungeonStateFactory.createObject to rebuild the same kind of state.
		m_dictionary.setObjectforKey(getNameDungeonState(), "type");
		return m_dictionary;
	}

	public virtual void Dispose()
	{
	}

	public virtual bool onTap(Vector4 worldPos)
	{
		return false;
	}

	public virtual bool destroyOnPop()
	{
		return true;
	}

	// whether the unit groups hear of this state starting and ending
	public virtual bool broadcastOnPush()
	{
		return false;
	}

	public virtual bool broadcastOnPop()
	{
		return false;
	}

	public virtual void onPush()
	{
	}

	public virtual void onPop()
	{
	}

	public virtual void onSuspend()
	{
	}

	public virtual void onResume()
	{
	}

	public virtual void update(float timeStep)
	{
	}

	public virtual void draw()
	{
	}
}
