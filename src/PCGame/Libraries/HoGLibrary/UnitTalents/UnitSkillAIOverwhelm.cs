/*
 * Sets up a passive AI talent that rewards ganging up on one target. Registration, the editor
 * schema and the SQL converter describe two stat/value pairs and a talent ID. addToUnit turns the
 * pairs into a stat-modifier talent that is held but not yet attached. Dungeon state changes drive
 * it: at player-turn end the modifier and the overwhelmed talent can go on the owner's target, and
 * at the next player turn the modifier is removed. The target's warrior type is remembered between
 * turns and survives a save through prepareForSave and postLoadFixup.
 */
using UnityEngine;

public class UnitSkillAIOverwhelm : IUnitSkillAI {

	///////////////////////////////////////////////////////////
	// registration
	///////////////////////////////////////////////////////////
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
	/// <summary>
	/// Number of stat/value pairs; it sizes both stat arrays and bounds the loop in addToUnit.
	/// </summary>
	const int c_maxStatsCanEffect = 2;

	/// <summary>
	/// Schema entries keyed "0".."4" in the same order as columns p1..p5: stat 1, effect 1, stat 2,
	/// effect 2 and the overwhelmed talent ID.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary returnDictionary = new NSMutableDictionary();
		
		returnDictionary.setObjectforKey(getNameStatic(), "name");
		
		int curKey = 0;
		NSMutableDictionary propertyDictionary = new NSMutableDictionary();
		
		// targetstat1 ID
		NSMutableDictionary tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Target Stat 1", "name");
		tmpDict.setObjectforKey("which stat does overwhelm affect", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;

		// stateffect WH
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Stat Effect 1", "name");
		tmpDict.setObjectforKey("when is the effect", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;

		// targetstat2 ID
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Target Stat 2", "name");
		tmpDict.setObjectforKey("which stat does overwhelm affect", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// stateffect WH
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Stat Effect 2", "name");
		tmpDict.setObjectforKey("when is the effect", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");			
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// status ID to apply to target	
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Overwhelmed Talent ID", "name");
		tmpDict.setObjectforKey("ID of status effect for target", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");			
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		returnDictionary.setObjectforKey(propertyDictionary, "required");
		
		return returnDictionary;
	}
	
	/// <summary>
	/// Maps columns p1..p5 to targetstat1, stateffect1, targetstat2, stateffect2 and overwhelmedid,
	/// omitting null columns; id and the type column are copied as they are.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		
		object idProperty = sql.objectForKey("id");
		if (idProperty != null)
		{
			dictionary.setObjectforKey(idProperty, "id");
		}
		
		object typeProperty = sql.objectForKey(typeIdentifier);
		if (typeProperty != null)
		{
			dictionary.setObjectforKey(typeProperty, "type");
		}
		
		int i = 1;
		NSObject property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "targetstat1");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "stateffect1");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "targetstat2");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "stateffect2");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "overwhelmedid");
		}
		i++;
		
		return dictionary;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAIOverwhelm(dict);
	}
	
	public static string getNameStatic()
	{
		return "ai_overwhelm";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	/// <summary>
	/// Claims its own name, otherwise defers to the base talent chain.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if ( typeName.Equals( getNameStatic() ) )
		   return true;
		return IUnitTalentRespondsToIUnitTalent(typeName);
	}
	///////////////////////////////////////////////////////////
	// constructor destructor
	///////////////////////////////////////////////////////////
	public UnitSkillAIOverwhelm(NSMutableDictionary dict): base(dict)
	{
		m_appliedTalent = null;
		
		m_overwhelmedTalentID = dict.objectForKey("overwhelmedid").intValue();
		// eWQWarriorNone as the starting value means the first turn-end check only records the
		// target type and does not add the stat modifier.
		m_previousTarget = WQWarriorType.eWQWarriorNone;
		
		setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
		// Each integer is cast to the character-property enum, and later used as a slot index in
		// the 17-entry list built in addToUnit.
		m_targetStatToEffect[0] = (eCharacterProperty)dict.objectForKey("targetstat1").intValue();
		m_targetStatEffect[0] = dict.objectForKey("stateffect1").intValue();
		m_targetStatToEffect[1] = (eCharacterProperty)dict.objectForKey("targetstat2").intValue();
		m_targetStatEffect[1] = dict.objectForKey("stateffect2").intValue();
	}


	/// <summary>
	/// Detaches the stat modifier from any unit it is on, then disposes it, before the base cleanup
	/// runs.
	/// </summary>
	public override void Dispose()
	{
		removeAppliedTalent();
		if ( m_appliedTalent != null )
		{
			m_appliedTalent.Dispose();// just in case
		}
		base.Dispose();
	}
	
	
	/// <summary>
	/// The remembered warrior type is written to the talent dictionary as an int, so postLoadFixup
	/// can restore it.
	/// </summary>
	public override void prepareForSave()
	{
		base.prepareForSave();
		getDictionary().setObjectforKey( NSNumber.numberWithInt( (int) m_previousTarget), "previoustarget" );		
	}
	
	public override void postLoadFixup()
	{	
		base.postLoadFixup();
		DictionaryValueItem loadedItem = getDictionary().objectForKey("previoustarget");
		m_previousTarget = (WQWarriorType)loadedItem.intValue();
	}
	
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
	}

	public override void onPush()
	{
		base.onPush();
	}
	
	
	public override void addToUnit(Unit owner)
	{
		base.addToUnit(owner);
		
		// Only talents with a display name register as a visible status effect; removeFromUnit
		// uses the same check to undo this.
		if ( getDisplayName().Length > 0 )
		{
			owner.addStatusEffect(this); // in case it's a positive or negative effect triggered for display
		}
		
		// setup stats
		const int numberOfStats = 17;
		
		// One "0" string per character property, so any stat not targeted gets no change.
		NSMutableArray list = new NSMutableArray().initWithCapacity(numberOfStats);
		for ( int i = 0; i < numberOfStats; i++ )
		{
			list.addObject("0");
		}
		
		// Puts each configured value into its stat slot. For example, stat 3 with value 2 sets
		// list[3] to "2". If both pairs name the same stat, the second pair wins.
		for ( int i = 0; i < c_maxStatsCanEffect; i++ )
		{
			list[(int)m_targetStatToEffect[i]] = NSString.stringWithFormat("%i", m_targetStatEffect[i]);			
		}
	     
		// The modifier is only created here; addAppliedTalentToTargetIfNecessary is what attaches
		// it to a target.
		m_appliedTalent = GlobalMembersDungeonHelper.createStatModTalent(list);
	}
	
	public override void removeFromUnit()
	{
		if ( getDisplayName().Length > 0 )
		{
			getOwner().removeStatusEffect(this);
		}
		base.removeFromUnit();
	}
	
	
	public override void onOwnerDeath()
	{
		base.onOwnerDeath();
		removeAppliedTalent();
	}
	
	/// <summary>
	/// The modifier lasts from player-turn end until the next player turn begins.
	/// </summary>
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		if ( stateName == DungeonStatePlayerTurn.getNameStatic() )
		{
			removeAppliedTalent();
		}
		else if ( stateName == DungeonStatePlayerTurnEnd.getNameStatic() )
		{
			addAppliedTalentToTargetIfNecessary();
		}
	}
		
	
	void removeAppliedTalent()
	{
		if ( m_appliedTalent != null && m_appliedTalent.getOwner() != null )
		{
			m_appliedTalent.removeFromUnit();
		}
	}
	
	/// <summary>
	/// Acts only when some other unit on the owner's team is adjacent to the target and targets it
	/// too.
	/// </summary>
	void addAppliedTalentToTargetIfNecessary()
	{
		Unit target = getOwner().getTarget();
		if ( target == null )
		  return;

		WQWarriorType targetType = target.getWarriorTypeID();
		UnitList currentTargetEligibleList = new UnitList();
		target.getListOfAdjacentEnemies( currentTargetEligibleList );
		// The team is identified by the CSID of the owner's owner and compared with the CSID of
		// each candidate's owner.
		int teamID = getOwner().getOwner().getCSID();
		
        foreach ( Unit tmpUnit in currentTargetEligibleList )
		{
		  if ( tmpUnit == getOwner() || tmpUnit.getOwner().getCSID() != teamID || tmpUnit.getTarget() != target )
		  {
		    // this unit isn't eligible
		    continue;
		  }
		  
		  // The check compares warrior types, not unit identity, so any target of the same type
		  // counts as unchanged.
		  if ( targetType == m_previousTarget )
		  {
			// only add if the target has not changed
			m_appliedTalent.addToUnit(target);
		  }
		  // The overwhelmed talent is added only when the target lacks it, and it lasts one
		  // player-turn state.
		  if ( target.getTalentWithID(m_overwhelmedTalentID) == null )
		  {
		    GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(target, (m_overwhelmedTalentID), DungeonStatePlayerTurn.getNameStatic(), 1);
		  }
		  // A single eligible ally is enough; stopping here keeps the modifier from being added
		  // more than once.
		  break;
		}
		// Recorded whether or not an ally was found, so the next turn-end compares against this
		// turn's target.
		m_previousTarget = targetType;
	}  
	
	IUnitTalent m_appliedTalent;
	int m_overwhelmedTalentID;
	WQWarriorType m_previousTarget;

    /// <summary>
    /// Parallel arrays: index k pairs a stat with the value written into its slot.
    /// </summary>
    eCharacterProperty[] m_targetStatToEffect = new eCharacterProperty[c_maxStatsCanEffect];
    int[] m_targetStatEffect = new int [c_maxStatsCanEffect];
}
