//-------------------------------------------------------------------
//
// IUnitSkillMove
//
//-------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// Holds a unit's movement state: the steps left and whether it is pinned. Subclasses supply path
/// generation and the pinning check.
/// </summary>
public abstract class IUnitSkillMove : IUnitSkill
{
	//-------------------------------------------------------------------------
	// IUnitSkillMove Factory Methods
	//-------------------------------------------------------------------------
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(),
	                                                                           create,
	                                                                           null,
	                                                                           null);
	
	//-------------------------------------------------------------------
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return null; //use subclass
	}
	
	//-------------------------------------------------------------------------
	// IUnitSkillMove Public Static Functions
	//-------------------------------------------------------------------------
	public static string getNameStatic()
	{
		return "move";
	}
	
	//-------------------------------------------------------------------------
	// IUnitSkillMove Public Functions
	//-------------------------------------------------------------------------
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	//-------------------------------------------------------------------------
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
		{
			return (true);
		}
		
		return (IUnitTalentRespondsToIUnitTalent(typeName));
	}
	
	//-------------------------------------------------------------------------
	public override void Dispose()
	{
		base.Dispose();
	}

	//-------------------------------------------------------------------------
	public void setLeaveDungeonTalent(UnitTalentLeaveDungeon talent)
	{
		m_leaveDungeonTalent = talent;
	}

	//-------------------------------------------------------------------------
	public override void prepareForSave()
	{
		// Writes steps and pinned under the keys the constructor reads, so a saved skill reloads
		// them; pinned is stored as a bool number and read back as non-zero.
		getDictionary().setObjectforKey(NSNumber.numberWithInt(m_stepsRemaining), "steps");
		getDictionary().setObjectforKey(NSNumber.numberWithBool(m_pinned), "pinned");
	}
	
	//-------------------------------------------------------------------------
	public override void addToUnit(Unit owner)
	{
		base.addToUnit(owner);
		
		// Joining a unit resets steps to its movement property, replacing the count the
		// constructor loaded. It also caches the leave-dungeon talent that setStepsRemaining uses.
		m_stepsRemaining = owner.getProperty(eCharacterProperty.eMovement);

		m_leaveDungeonTalent = (UnitTalentLeaveDungeon)(owner.getTalent(UnitTalentLeaveDungeon.getNameStatic()));

		// A skill loaded already pinned never passes through setPinned, so its status effect is
		// added here.
		if(m_pinned)
		{
			getOwner().addStatusEffect(this);
		}
	}

	//-------------------------------------------------------------------------
	public override void removeFromUnit()
	{
		if(m_pinned)
		{
			getOwner().removeStatusEffect(this);
		}
		
		base.removeFromUnit();
	}

	//-------------------------------------------------------------------------
	public int getStepsRemaining()
	{
		return (m_stepsRemaining);
	}

	//-------------------------------------------------------------------------
	public bool isPinned()
	{
		return (m_pinned);
	}

	//-------------------------------------------------------------------------
	public void setStepsRemaining(int steps)
	{
		m_stepsRemaining = steps;
		// Steps are capped at 12 with no lower bound; setting 15 stores 12.
		if(m_stepsRemaining > 12)
		{
			m_stepsRemaining = 12;
		}


		// The leave-dungeon talent re-checks for an exit whenever steps change, but only while a
		// dungeon is active.
		if(Dungeon.isActive() && m_leaveDungeonTalent != null)
		{
			m_leaveDungeonTalent.checkForExit();
		}

		getOwner().setDirty();
	}

	//-------------------------------------------------------------------------
	public virtual void setPinned(bool pinned)
	{
		// Only a real change does work: pinning sets the journal page, marks pinning as not yet
		// shown and adds the status effect, while unpinning removes it. Repeating the current
		// value only marks the owner dirty.
		if(pinned && !m_pinned)
		{
			m_pinningShown = false;
			m_pinned = true;

			setJournalPageID(11);
			getOwner().addStatusEffect(this);
		}
		else if(!pinned && m_pinned)
		{
			m_pinningShown = false;
			m_pinned = false;
			getOwner().removeStatusEffect(this);
		}
		getOwner().setDirty();
	}	

	//-------------------------------------------------------------------------
	public abstract bool checkForPinning(bool performRoll);

	//-------------------------------------------------------------------------
	public void setPinningShown()
	{
		m_pinningShown = true;
	}

	//-------------------------------------------------------------------------
	public bool getPinningShown()
	{
		return (m_pinningShown);
	}
	
	//-------------------------------------------------------------------------
	public float getInitialFacing()
	{
		return (m_initialFacing);
	}
	
	//-------------------------------------------------------------------------
	public override void onKnockDown()
	{
		// Knockdown zeroes steps directly, skipping the cap, the exit check and setDirty in
		// setStepsRemaining.
		m_stepsRemaining = 0;
	}
	
	//-------------------------------------------------------------------------
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		
		// Entering the power phase refills steps from the movement property for placed units,
		// without the 12-step cap.
		if(stateName == DungeonStatePowerPhase.getNameStatic())
		{
			if(getOwner().isPlaced())
			{
				m_stepsRemaining = getOwner().getProperty(eCharacterProperty.eMovement);
			}
		}
	}
	
	//---------------------------------------------------------------------
	public abstract void generatePathTowardsTarget(DungeonTile targetTile);
	public abstract void generateEnemyPathTowardsTarget(DungeonTile targetTile, bool isRanged);

	//-------------------------------------------------------------------------
	public abstract bool hasPath();
	
	//-------------------------------------------------------------------------
	// IUnitSkillMove Protected Functions
	//-------------------------------------------------------------------------
	public IUnitSkillMove(NSMutableDictionary dict) : base(dict)
	{
		m_initialFacing = 0.0f;
		m_leaveDungeonTalent = null;
		m_stepsRemaining = dict.objectForKey("steps").intValue();
		// Any non-zero stored value means pinned.
		m_pinned = (dict.objectForKey("pinned").intValue() == 0 ? false : true);
		// Starts true, so only a transition through setPinned marks pinning as not yet shown.
		m_pinningShown = true;
		
		// The skill is classed as a negative status effect, and it is added as one while pinned.
		setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
	}
	
	//-------------------------------------------------------------------------
	protected float m_initialFacing;

	//-------------------------------------------------------------------------
	private int m_stepsRemaining;
	private bool m_pinned;
	private bool m_pinningShown;
	private UnitTalentLeaveDungeon m_leaveDungeonTalent;
}
