/*
 * Tracks per-goal scores and provides a reference-counted singleton that looks goals up in the
 * database. A PersonalGoal round-trips through getSaveDictionary and its dictionary constructor
 * using the personal_goal_id and score keys, and reportUpdate adds one to the score.
 * PersonalGoalManager is created by initialise, reached through it(), and torn down by destroy
 * once its static reference count falls to zero or when forced. The manager's queries filter
 * PersonalGoals by event type and custom data, and PersonalGoalList by the unit's warrior type.
 */
using System;
using UnityEngine;
using Parse;
using Mono.Data.Sqlite;

public class PersonalGoal
{
	private int m_personalGoalID;
	private int m_score;

	public PersonalGoal(int personalGoalID)
	{
		this.m_personalGoalID = personalGoalID;
		this.m_score = 0;
	}

	public PersonalGoal(NSMutableDictionary dictionary)
	{
		// Reads the same keys that getSaveDictionary writes, so a saved goal restores its ID and
		// score.
		this.m_personalGoalID = dictionary.objectForKey("personal_goal_id").intValue();
		this.m_score = dictionary.objectForKey("score").intValue();
	}

	public virtual void Dispose()
	{
	}

	public void reportUpdate()
	{
		this.m_score++;
	}

	public NSMutableDictionary getSaveDictionary()
	{
		var ret = new NSMutableDictionary();
		ret.setObjectforKey(this.m_personalGoalID, "personal_goal_id");
		ret.setObjectforKey(this.m_score, "score");
		return ret;
	}

	public void giveReward()
	{
	}

	public int getPersonalGoalID()
	{
		return this.m_personalGoalID;
	}

	public int getScore()
	{
		return this.m_score;
	}

	public bool hasCompletedGoal()
	{
		return false;
	}
}

public class PersonalGoalManager : RGSingleton
{
	/// <summary>
	/// Static, so every instance shares it; addReference and removeReference change it, and destroy
	/// compares it with zero.
	/// </summary>
	public static int s_refCount;
	public PersonalGoalManager() : base(0)
	{
	}

	static PersonalGoalManager s_singleton = null;

	public static PersonalGoalManager initialise()
	{
		if(s_singleton == null)
		{
			s_singleton = new PersonalGoalManager();
		}

		// Each initialise call adds one reference, the first one included, so each call needs a
		// matching destroy.
		s_singleton.addReference();
		return s_singleton;
	}

	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference(1);
		// Any nonzero forced value tears the singleton down whatever references are still held.
		if(s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			if(s_singleton != null)
			{
				s_singleton.Dispose();
			}
			s_singleton = null;
		}
	}

	public static PersonalGoalManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	protected void removeReference(int count = 1)
	{
		s_refCount -= count;
	}

	public void addReference()
	{
		s_refCount++;
	}

	public int getReferenceCount()
	{
		return s_refCount;
	}

	public void reportPersonalGoalEvent(WQPersonalGoalEvent personalGoalEvent, Unit actingUnit, string data)
	{
		if(actingUnit == null)
		{
			return;
		}

		var ag = actingUnit.getMetadata();

		// Single quotes in data are doubled so the value stays inside the SQL string literal; for
		// example, Bob's becomes Bob''s.
		var pgs = new SQLResult((Database.it().queryDatabase(NSString.stringWithFormat("SELECT id FROM PersonalGoals WHERE event_type=%i AND custom_data='%s'", personalGoalEvent, (data != null ? data.Replace("'", "''") : data)))));
		if(pgs.getRowCount() < 1)
		{
			return;
		}
	}

	public PersonalGoal getNewPersonalGoal(Unit unit)
	{
		if(unit == null)
		{
			return null;
		}

		var um = unit.getMetadata();
		if(um == null)
		{
			return null;
		}

		//Unit can set a new personal goal.
		//Fetch IDs of personal goals available for the targeted unit's type to build a list.
		var pgs = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM PersonalGoalList WHERE warrior_type_id=%i ORDER BY order_index", um.getWarriorTypeID())));

		// Returns null when the unit's warrior type has no rows in PersonalGoalList.
		if(pgs.getRowCount() < 1)
		{
			return null;
		}

		return null;
	}

	public override void Dispose()
	{
		base.Dispose();
	}
}
