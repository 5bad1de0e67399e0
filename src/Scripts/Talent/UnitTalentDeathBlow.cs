/*
 * Tracks which enemies the owning unit has struck during the current player turn and, after a
 * kill, picks the next adjacent enemy to chain into. onTargetAttacked records each target and
 * re-arms the talent. disableForNextAttack stops chaining until the next recorded attack.
 * getNextTarget reads the struck list so it never chains from, or returns, a unit already hit. A
 * separate kill counter reports its running total to the achievement event on each increment. Both
 * the list and the counter are cleared when the dungeon enters the player-turn state, so this
 * memory lasts one turn.
 */
using System;
using System.Collections.Generic;

public class UnitTalentDeathBlow : IUnitTalent
{
    public UnitTalentDeathBlow(NSMutableDictionary dict) : base(dict)
      {
        m_unitsKilledThisAttack = 0;
    	m_disabled = false;
    }
    
    /// <summary>
    /// Kills counted since the last resetTargetsKilled or the start of a player turn; its running
    /// value is passed to the achievement event.
    /// </summary>
    private int m_unitsKilledThisAttack;
    /// <summary>
    /// Units struck this turn, held without duplicates by onTargetAttacked; getNextTarget refuses
    /// to chain from any unit in it and stops a walk at any unit in it, and getNumTargets reports
    /// its size.
    /// </summary>
    private UnitList m_unitsAttackedThisTurn = new UnitList();
    /// <summary>
    /// Set by disableForNextAttack and cleared by onTargetAttacked; while it is set, getNextTarget
    /// returns null.
    /// </summary>
    private bool m_disabled;


    
    /// <summary>
    /// Registers the with the IUnitTalentManager
    /// </summary>
    /// <returns>The registrar.</returns>
    static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
    
    /// <summary>
    /// Describes the talent for the editor as a name plus empty required and optional parameter
    /// sets, matching a constructor that reads no keys of its own.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        int index = 0;
        
        NSMutableDictionary required = new NSMutableDictionary();
        dict.setObjectforKey(required, "required");
        
        NSMutableDictionary optional = new NSMutableDictionary();
        dict.setObjectforKey(optional, "optional");
        
        return dict;
    }
    
    /// <summary>
    /// Copies only the id and the type column named by typeIdentifier into the game dictionary; a
    /// key absent from the SQL row is left out.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {  
        NSMutableDictionary dict = new NSMutableDictionary();
        
        object tempID = sql.objectForKey("id");
        if(tempID != null)
            dict.setObjectforKey(tempID, "id");
        
        object tempType = sql.objectForKey(typeIdentifier);
        if(tempType != null)
            dict.setObjectforKey(tempType, "type");
        
        int index = 1;
        
        
        return dict;
    }
    
    /// <summary>
    /// Create function for type IUnitTalentCreationFunction
    /// </summary>
    /// <returns>A created game object of this talent</returns>
    /// <param name="dict">Dictionary containing construction params</param>
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentDeathBlow(dict);
    }

    /// <summary>
    /// Gets the name for this talent type
    /// </summary>
    /// <returns>The name static.</returns>
    public static string getNameStatic()
    {
        return "deathblow";
    }
    
    /// <summary>
    /// Gets the name for this talent type (instance method)
    /// </summary>
    /// <returns>The name.</returns>
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    
    
    /// <summary>
    /// Returns true if this talent of UnitTalentDeathBlow will respond to call a method is basic type
    /// </summary>
    /// <returns><c>true</c> if this instance will respond to the specified strMechanic; otherwise, <c>false</c>.</returns>
    /// <param name="typeName">String mechanic.</param>
    public override bool respondsToIUnitTalent(string typeName) 
    {
        if (typeName.Equals(getNameStatic()))
        {
            return true;
        }
        else
        {
            return IUnitTalentRespondsToIUnitTalent(typeName);
        }
    }

    
    public override void Dispose() {base.Dispose();}

    

	/// <summary>
	/// Records a struck unit once, however often it is hit, and re-enables chaining that
	/// disableForNextAttack switched off.
	/// </summary>
	public void onTargetAttacked(Unit target)
	{
		if(!m_unitsAttackedThisTurn.Contains(target))
		{
			m_unitsAttackedThisTurn.Add(target);
		}
		m_disabled = false;
	}
	
	/// <summary>
	/// Gets the next adjacent enemy to strike after the given target was killed.
	/// </summary>
	/// <returns>The next target, or null if there is none.</returns>
	/// <param name="killedTarget">The unit that was just killed.</param>
	public Unit getNextTarget(Unit killedTarget)
	{
		// Chaining stops at once when the talent is disabled, when the killed unit is the owner
		// itself, or when the killed unit was already struck this turn.
		if(m_disabled || killedTarget == getOwner())
			return null;
	
		if(m_unitsAttackedThisTurn.Contains(killedTarget)) // can't attack the same target twice
			return null;
		
		// The owner's stand is cast to StandST, so a stand of any other type throws
		// InvalidCastException here; without a tile there are no neighbours to scan.
		StandST standOwner = (StandST)getOwner().getStand();
		DungeonTile myTile = standOwner.getTile();
		if(myTile == null)
			return null;
		
		// Finds which of the eight neighbour directions held the killed unit. If none did, the
		// index stays -1 and both walks still run, starting at direction 3 clockwise and direction
		// 6 anticlockwise.
		int killedTargetIndex = -1;
		for (int iDirectionIndex = 0; iDirectionIndex < 8; ++iDirectionIndex)
		{
			DungeonTile neighbouringTile = myTile.getNeighbour((eDirection)iDirectionIndex);
			if(neighbouringTile == null)
				continue;
			
			Unit targetUnit = neighbouringTile.getUnit();
			if(targetUnit == killedTarget)
			{
				killedTargetIndex = iDirectionIndex;
				break;
			}
		}
		
		ePlayerType myPlayerType = getOwner().getPlayerType();
		
		// Walks the eight directions in a fixed order from the killed unit's slot and counts
		// consecutive living, standing enemies not yet struck, stopping at the first missing tile
		// or failing unit; traced from index 0 the order is 4, 1, 5, 2, 6, 3, 7, 0.
		int clockwiseFoeCount = 0;
		int clockwiseStartDirection = killedTargetIndex;
		for (int iDirectionIndex = 0; iDirectionIndex < 8; ++iDirectionIndex)
		{
			// From i the next index is i + 4 while that stays below 8, otherwise (i + 1) % 4; so 0
			// goes to 4, 4 goes to 1, and 7 goes to 0.
			clockwiseStartDirection += 4; // next orthogonal
			if(clockwiseStartDirection >= 8)
			{
				clockwiseStartDirection -= 4;
				clockwiseStartDirection += 1;
				clockwiseStartDirection %= 4;
			}
			DungeonTile neighbouringTile = myTile.getNeighbour((eDirection)clockwiseStartDirection);
			if(neighbouringTile == null)
				break;
			
			Unit neighbouringTarget = neighbouringTile.getUnit();
			if(neighbouringTarget == null || !neighbouringTarget.isAlive() || !neighbouringTarget.isStanding() || !GlobalMembersBoardColourAsset.areEnemies(myPlayerType,neighbouringTarget.getPlayerType()) )
				break;
			if(m_unitsAttackedThisTurn.Contains(neighbouringTarget))
				break;
			clockwiseFoeCount++;
		}

		// Mirror walk in the opposite order, counted the same way; from index 0 it visits 7, 3, 6,
		// 2, 5, 1, 4, 0.
		int antiClockwiseFoeCount = 0;
		int antiClockwiseStartDirection = killedTargetIndex;
		for (int iDirectionIndex = 0; iDirectionIndex < 8; ++iDirectionIndex)
		{
			// From i the next index is i - 4 when that is not negative, otherwise ((i + 3) % 4) +
			// 4; so 0 goes to 7, 3 goes to 6, and 1 goes to 4.
			antiClockwiseStartDirection -= 4; // next orthogonal
			if(antiClockwiseStartDirection < 0)
			{
				antiClockwiseStartDirection += 4;
				antiClockwiseStartDirection -= 1;
				antiClockwiseStartDirection += 4;
				antiClockwiseStartDirection %= 4;
				antiClockwiseStartDirection += 4;
			}
			DungeonTile neighbouringTile = myTile.getNeighbour((eDirection)antiClockwiseStartDirection);
			if(neighbouringTile == null)
				break;
			
			Unit neighbouringTarget = neighbouringTile.getUnit();
			if(neighbouringTarget == null || !neighbouringTarget.isAlive() || !neighbouringTarget.isStanding() || !GlobalMembersBoardColourAsset.areEnemies(myPlayerType,neighbouringTarget.getPlayerType()) )
				break;
			if(m_unitsAttackedThisTurn.Contains(neighbouringTarget))
				break;
			antiClockwiseFoeCount++;
		}
		
		// With no qualifying enemy at the first step on either side there is nothing to chain
		// into.
		if(clockwiseFoeCount == 0 && antiClockwiseFoeCount == 0)
			return null;
		
		// The side with the longer unbroken run of enemies wins, and equal runs are settled by a
		// coin flip; counts of 2 and 1, for example, pick clockwise. A winning count is at least
		// one, so the unit returned is the first enemy on that side, found again with the same
		// one-step formula.
		if(clockwiseFoeCount > antiClockwiseFoeCount || (clockwiseFoeCount == antiClockwiseFoeCount && Dungeon.it().flipCoin()))
		{
			clockwiseStartDirection = killedTargetIndex;
			clockwiseStartDirection += 4; // next orthogonal
			if(clockwiseStartDirection >= 8)
			{
				clockwiseStartDirection -= 4;
				clockwiseStartDirection += 1;
				clockwiseStartDirection %= 4;
			}
			return myTile.getNeighbour((eDirection)clockwiseStartDirection).getUnit();
		}
		else
		{
			antiClockwiseStartDirection = killedTargetIndex;
			antiClockwiseStartDirection -= 4; // next orthogonal
			if(antiClockwiseStartDirection < 0)
			{
				antiClockwiseStartDirection += 4;
				antiClockwiseStartDirection -= 1;
				antiClockwiseStartDirection += 4;
				antiClockwiseStartDirection %= 4;
				antiClockwiseStartDirection += 4;
			}
			return myTile.getNeighbour((eDirection)antiClockwiseStartDirection).getUnit();
		}
	}
	
	/// <summary>
	/// Suppresses chaining until the next onTargetAttacked call re-arms it.
	/// </summary>
	public void disableForNextAttack()
	{
		m_disabled = true;
	}
	
	/// <summary>
	/// Number of distinct units struck this turn.
	/// </summary>
	public int getNumTargets()
	{
		return m_unitsAttackedThisTurn.size();
	}
	
	/// <summary>
	/// Each kill reports the running total, so a chain of kills sends 1, 2, 3 to the achievement
	/// event until resetTargetsKilled is called.
	/// </summary>
	public void incrementTargetsKilled()
	{
		m_unitsKilledThisAttack++;
		AchievementManager.it().eventTriggered(eAchievementEvent.eSpecialDeathBlowTalentUsed,m_unitsKilledThisAttack);
	}
	
	public void resetTargetsKilled()
	{
		m_unitsKilledThisAttack = 0;
	}
	
	/// <summary>
	/// Entering the player turn starts a fresh history: after the base handler runs, the struck
	/// list and the kill count are both wiped.
	/// </summary>
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		
		if(stateName == DungeonStatePlayerTurn.getNameStatic())
		{
			m_unitsAttackedThisTurn.clear();
			m_unitsKilledThisAttack = 0;
		}
	}
};
