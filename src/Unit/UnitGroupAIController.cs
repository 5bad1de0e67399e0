using System;
using System.Linq;
using Parse;
using Parse.Unity;
using UnityEngine;

/// <summary>
/// Sorts AI units into five behaviour lists indexed by eUnitType, records up to five groups, and
/// counts per type how many of its units target each player unit.
/// </summary>
public class UnitGroupAIController 
{
	private enum GroupLimits
	{
		eMaxGroups = 5,
	};

    public enum eUnitType
	{
		eUnitTypeCaster,
		eUnitTypeMultipleMelee,
		eUnitTypeMultipleRanged,
		eUnitTypeMelee,
		eUnitTypeRanged,
		eUnitTypeLast
	}

    private static Predicate<Unit> s_invalidUnitPredicate;

    public UnitGroupAIController()
	{
		// Zeroes the counts, rows by unit type (0..4) and columns by player unit index (0..3), the
		// shape of m_numTargetting.
		for (int type = 0; type < 4; ++type)
		{
			m_numTargetting[0, type] = 0;
			m_numTargetting[1, type] = 0;
			m_numTargetting[2, type] = 0;
			m_numTargetting[3, type] = 0;
			m_numTargetting[4, type] = 0;
		}
		for (int i = 0; i < 5; ++i)
		{
			m_groups[i] = null;
		}
	}
	
	
	public virtual void Dispose()
	{
	}
	
	/// <summary>
	/// Returns slot 0, which removeUnitGroup keeps filled while any group remains.
	/// </summary>
	public UnitGroup getOwner()
	{
		return m_groups[0];
	}
	
	public void addUnit(Unit unit)
	{
		// if the unit is null, then get out
		if (unit == null)
		{
			return;
		}
		
		// Add the unit to the appropriate list
		addUnitToAppropriateUnitList(unit);
	}
	
	/// <summary>
	/// Units are bucketed before the group is recorded; if all five slots are taken the units stay
	/// bucketed but the group is not stored.
	/// </summary>
	public void addUnitGroup(UnitGroup group)
	{
		// Iterate the whole list of units and add them to the appropriate lists
		int unitCount = group.getUnitCount();
		for (int i = 0; i < unitCount; ++i)
		{
			Unit unit = group.getUnit(i);
			// AddUnique means adding the same unit twice leaves one entry.
			addUnitToAppropriateUnitList(unit);
		}
		
		// Add the group pointer
		for (int i = 0; i < 5; ++i)
		{
			if (m_groups[i] == null)
			{
				m_groups[i] = group;
				break;
			}
		}
	}
	
	/// <summary>
	/// Uses the same talent checks in the same order as addUnitToAppropriateUnitList, so each unit
	/// leaves exactly the lists it was put in.
	/// </summary>
	public void removeUnitGroup(UnitGroup group)
	{
		int unitCount = group.getUnitCount();
		for (int i = 0; i < unitCount; ++i)
		{
			Unit unit = group.getUnit(i);
			
			// if the unit is a caster, there is a special case
			UnitTalentSpellPool talentSpellPool = (UnitTalentSpellPool)unit.getTalent(UnitTalentSpellPool.getNameStatic());
			if (talentSpellPool != null)
			{
				m_units[(int)eUnitType.eUnitTypeCaster].remove(unit);
				if (talentSpellPool.getFightInMelee() == true)
				{
					m_units[(int)eUnitType.eUnitTypeMelee].remove(unit);
				}
				continue;
			}
			
			// if the unit is a multiple melee attacker, there is a special case
			IUnitTalent talentMeleePool = unit.getTalent(UnitTalentMeleePool.getNameStatic());
			if (talentMeleePool != null)
			{
				m_units[(int)eUnitType.eUnitTypeMultipleMelee].remove(unit);
				continue;
			}
			
			// if the unit is a archer with multiple attacks, there is a special case
			IUnitTalent talentRangedPool = unit.getTalent(UnitTalentRangedPool.getNameStatic());
			if (talentRangedPool != null)
			{
				m_units[(int)eUnitType.eUnitTypeMultipleRanged].remove(unit);
				continue;
			}
			
			// if the unit is a archer, there is a special case
			IUnitTalent talentRangedSpell = unit.getTalent(UnitSkillAttackRanged.getNameStatic());
			if (talentRangedSpell != null)
			{
				m_units[(int)eUnitType.eUnitTypeRanged].remove(unit);
				continue;
			}

			// Remove the unit from the appropriate list
			m_units[(int)eUnitType.eUnitTypeMelee].remove(unit);
		}
		
		// Remove the group
		int index;
		// Finds the slot that holds the group being removed.
		for (index = 0; index < 5; ++index)
		{
			if (group == m_groups[index])
			{
				break;
			}
		}
		m_groups[index] = null;
		
		//find the first available group
		int newIndex;
		// Scans from the back for the last occupied slot.
		for (newIndex = 4; newIndex >= 0; --newIndex)
		{
			if (m_groups[newIndex] != null)
			{
				break;
			}
		}
		
		//if there is an available group, compress the groups array
		if (newIndex > index)
		{
			m_groups[index] = m_groups[newIndex];
			m_groups[newIndex] = null;
		}
		//else if group is empty, dispose of this class
		else if (newIndex < 0 && this != null)
		{
			Dispose();
		}
	}
	
	/// <summary>
	/// Appends without clearing, so anything still unprocessed from an earlier call is kept. Dead
	/// or unplaced units are skipped.
	/// </summary>
	public void prepareForTurn()
	{
		// Copy all units to m_unProcessedUnits lists
		for (int i = 0; i < 5; ++i)
		{
			UnitList list = m_units[i];
			UnitList unprocessedList = m_unprocessedUnits[i];
			foreach (Unit unit in list)
			{
                if (!unit.isAlive() || !unit.isPlaced())
                {
                    continue;
                }
				unprocessedList.Add(unit);
			}
		}
	}
	
	public void validateUnits()
	{
		for (int i = 0; i < 5; ++i)
		{
			UnitList unprocessedList = m_unprocessedUnits[i];

		    // The predicate is created once and cached so RemoveAll gets no new delegate on each
		    // call.
		    if (s_invalidUnitPredicate == null)
		    {
		        s_invalidUnitPredicate = (unit) => !unit.isAlive() || !unit.isPlaced();
		    }
		    
		    unprocessedList.RemoveAll(s_invalidUnitPredicate);
		}
	}
	
	/// <summary>
	/// Recomputes every count from scratch, so it must run before selectTargets. Assumes at most
	/// four player units, the column count of m_numTargetting.
	/// </summary>
	public void validateTargets()
	{
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		if (playerGroup == null)
		{
			return;
		}
		
		// Track how many units are targetting each player unit
		int playerUnitCount = playerGroup.getUnitCount();
		// Indexed by eUnitType, so the order must match the enum.
		targetValidationFunc[] targetValidationFuncs = new targetValidationFunc[5];
		targetValidationFuncs[0] = validateMeleeTarget; // eUnitTypeCaster - if the target isn't visible then pick a new one
		targetValidationFuncs[1] = validateMeleeTarget; // eUnitTypeMultipleMelee - if not adjacent pick a new one
		targetValidationFuncs[2] = validateRangedTarget; // eUnitTypeMultipleRanged - if not visible pick a new one
		targetValidationFuncs[3] = validateMeleeTarget; // eUnitTypeMelee - if not adjacent pick a new one
		targetValidationFuncs[4] = validateRangedTarget; // eUnitTypeRanged - if not visible pick a new one
		
		for (int type = 0; type < 5; ++type)
		{
			// Set all targets to zero
			for (int playerUnitIndex = 0; playerUnitIndex < playerUnitCount; ++playerUnitIndex)
			{
				Unit playerUnit = playerGroup.getUnit(playerUnitIndex);
				if (playerUnit.isStanding() != true)
				{
					// Fudge so dead bodies don't get targeted and reduce the amount of backup (only necessary for Area 5)
					m_numTargetting[type, playerUnitIndex] = 500;
					continue;
				}
			
				// Clear the number targeted
				m_numTargetting[type, playerUnitIndex] = 0;
			}

		
			UnitList unitList = m_unprocessedUnits[type];
			foreach (Unit unit in unitList)
			{
				// Validate unit's target
				targetValidationFuncs[type](unit);
				if (unit.getTarget() == null)
				{
					continue;
				}
				Unit target = unit.getTarget();
				// Only targets that are members of the player group are counted.
				for (int playerUnitIndex = 0; playerUnitIndex < playerUnitCount; ++playerUnitIndex)
				{
					if (target == playerGroup.getUnit(playerUnitIndex))
					{
						++(m_numTargetting[type, playerUnitIndex]);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A target within 1.5 is kept. A farther one is dropped only when an adjacent enemy exists, so
	/// selectTargets can switch to it; with nothing adjacent the unit keeps its target.
	/// </summary>
	private static void validateMeleeTarget(Unit unit)
	{
		// Get the unit target
		Unit target = unit.getTarget();
		if (target == null)
		{
			return;
		}
		// Null out dead or not standing targets
		if (target.isStanding() != true || target.isAlive() == false)
		{
			unit.setTarget(null);
			return;
		}

		// if within attack range, return
		// Note: This is necessary because some heros have very small attack cones.
		if (VectorMathHelpers.Vector4Distance(target.getPosition(), unit.getPosition()) < 1.5f)
		{
			return;
		}
		
		// Null out non-adjacent enemies
		if (unit.hasAdjacentEnemies() == true)
		{
			unit.setTarget(null);
		}
	}
	
	/// <summary>
	/// The same checks as melee, plus dropping a target that is not in the visible list. An empty
	/// visible list keeps the target.
	/// </summary>
	private static void validateRangedTarget(Unit unit)
	{
		// Get the unit target
		Unit target = unit.getTarget();
		if (target == null)
		{
			return;
		}
		// Null out dead or not standing targets
		if (target.isStanding() != true || target.isAlive() == false)
		{
			unit.setTarget(null);
			return;
		}

	
		// if within attack range, return
		// Note: This is necessary because some heros have very small attack cones.
		if (VectorMathHelpers.Vector4Distance(target.getPosition(), unit.getPosition()) < 1.5f)
		{
			return;
		}
		
		// Null out non-adjacent enemies
		if (unit.hasAdjacentEnemies() == true)
		{
			unit.setTarget(null);
		}
		
		// Check the the visible enemies list contains the target
		UnitList visibleEnemies = new UnitList();
		unit.getListOfVisibleEnemies(visibleEnemies, false);
		if (!visibleEnemies.empty() && !visibleEnemies.Contains(target))
		{
			unit.setTarget(null);
		}
	}
	
	/// <summary>
	/// Only units with no target get one: the least targeted adjacent enemy first, then a visible
	/// enemy, then a random living, standing player unit.
	/// </summary>
	public void selectTargets()
	{
		for (int type = 0; type < (int)eUnitType.eUnitTypeLast; ++type)
		{	
			UnitList unitList = m_unprocessedUnits[type];
			foreach (Unit unit in unitList)
			{
				if (unit.getTarget() != null)
				{
					continue;
				}
				
				// Set the target to least targetted adjacent enemy
				UnitList adjacentEnemies = new UnitList();
				unit.getListOfAdjacentEnemies(adjacentEnemies);
				if (!adjacentEnemies.empty())
				{
					setUnitTargetToLeastTargettedInList((eUnitType)type, unit, adjacentEnemies);
				}
			
				// More stuff
				if (unit.getTarget() == null)
				{
					pickNewVisibleTargetForUnit((eUnitType)type, unit);
				}
			}
		}
	}
	
	private void pickNewVisibleTargetForUnit(eUnitType unitType, Unit unit)
	{
		// Get the visible enemies
		UnitList visibleEnemies = new UnitList();
		unit.getListOfVisibleEnemies(visibleEnemies, false);
		
		// If no visible enemies just assign one of the player units at random
		if (visibleEnemies.empty())
		{
			UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
			if (playerGroup != null)
			{
				Unit target = playerGroup.getRandomLivingStandingUnit();
				unit.setTarget(target);
			}
			return;
		}
		
		// Set the target to the least targetted visible enemy
		setUnitTargetToLeastTargettedInList(unitType, unit, visibleEnemies);
	}
	
	/// <summary>
	/// Picks the candidate with the lowest count for this unit type. On a tie a coin flip decides
	/// whether the later candidate replaces the earlier one. The winner's count is raised at once,
	/// so later units in the same pass spread out. Candidates outside the player group are ignored,
	/// and if none qualifies the target stays unchanged.
	/// </summary>
	private void setUnitTargetToLeastTargettedInList(eUnitType unitType, Unit unit, UnitList unitList)
	{	
		// Get the player group
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		if (playerGroup == null)
		{
			return;
		}
		
		// Track how many units are targetting each player unit
		int playerUnitCount = playerGroup.getUnitCount();
		int leastTargetedIndex = -1;
		// Starts above any real count, including the 500 given to fallen player units.
		int leastTargetedCount = 1000;
		foreach (Unit checkUnit in unitList)
		{
			if (checkUnit.isStanding() != true || checkUnit.isAlive() == false)
			{
				continue;
			}
			
			for (int playerUnitIndex = 0; playerUnitIndex < playerUnitCount; ++playerUnitIndex)
			{
				if (checkUnit != playerGroup.getUnit(playerUnitIndex))
				{
					continue;
				}
				if (m_numTargetting[(int)unitType, playerUnitIndex] > leastTargetedCount)
				{
					continue;
				}
				if (m_numTargetting[(int)unitType, playerUnitIndex] < leastTargetedCount || Dungeon.it().flipCoin() == true)
				{
					leastTargetedCount = m_numTargetting[(int)unitType, playerUnitIndex];
					leastTargetedIndex = playerUnitIndex;
					break;
				}
			}
		}
		
		// Target the unit with the fewest other targets
		if (leastTargetedIndex != -1)
		{
			++m_numTargetting[(int)unitType, leastTargetedIndex];
			unit.setTarget(playerGroup.getUnit(leastTargetedIndex));
		}
	}
	
	/// <summary>
	/// Only the first non-empty list, in eUnitType order, is looked at per call. A unit that acts
	/// is returned and stays at the front, so it is asked again until its turn function returns
	/// false. Then it is popped and null is returned. A null result therefore does not mean the
	/// turn is over; hasFinishedTurn tells that.
	/// </summary>
	public Unit takeTurn()
	{
		// Perform each piority of unit action, until one results in an action
		performUnitTurnFunc[] performUnitTurnFuncs = new performUnitTurnFunc[5];
		performUnitTurnFuncs[(int)eUnitType.eUnitTypeCaster] = takeTurnCaster;
		performUnitTurnFuncs[(int)eUnitType.eUnitTypeMultipleMelee] = takeTurnMeleePool;
		performUnitTurnFuncs[(int)eUnitType.eUnitTypeMultipleRanged] = takeTurnRangedPool;
		performUnitTurnFuncs[(int)eUnitType.eUnitTypeMelee] = takeTurnMelee;
		performUnitTurnFuncs[(int)eUnitType.eUnitTypeRanged] = takeTurnRanged;

		for (int type = 0; type < 5; ++type)
		{
			UnitList list = m_unprocessedUnits[type];
			if (list.empty())
			{
				continue;
			}
			Unit unit = list.front();
			if(unit != null && unit.isAlive() && performUnitTurnFuncs[type](unit))
			{
				return unit;
			}
			else
			{
				list.pop_front();
				return null;
			}
		}
		return null;
	}
	
	public bool hasFinishedTurn()
	{
		for (int type = 0; type < 5; ++type)
		{
			UnitList list = m_unprocessedUnits[type];
			if (!list.empty())
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Stopping at the first null relies on the compaction in removeUnitGroup.
	/// </summary>
	public bool containsUnitGroup(UnitGroup group)
	{
		for (int i = 0; i < 5; ++i)
		{
			if (m_groups[i] == null)
			{
				return false;
			}
			if (group == m_groups[i])
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only units with a spell pool talent enter the caster list, so the cast below is not
	/// null-checked. The mechanic roll takes priority over casting. A spell that cannot be
	/// triggered falls back to melee, and only within 1.5 of the target.
	/// </summary>
	private static bool takeTurnCaster(Unit unit)
	{
		if (unit.getAttacksRemaining() <= 0)
		{
			return false;
		}
		
		// See if the caster can cast a spell
		UnitTalentSpellPool talentSpellPool = (UnitTalentSpellPool)unit.getTalent(UnitTalentSpellPool.getNameStatic());
		
		// roll for mechanic if applicable
		if (talentSpellPool.rollForMechanic() == true)
		{
			CATalentRoll talentRoll = new CATalentRoll(talentSpellPool);

			// Camera control is enabled only for units whose movement property is nonzero.
			bool cameraControl = unit.getProperty(eCharacterProperty.eMovement) != 0;
			talentRoll.setEnableCameraControl(cameraControl);
			Choreographer.it().queueChoreographedAction(talentRoll);

			return true;
		}
		
		if (talentSpellPool.canBeTriggered() == false)
		{
			// else:
			// cast melee attack
			if (unit.getTarget() == null)
			{
				return false;
			}
			
			// Get the target and target position
			UnityEngine.Vector4 targetPosition = unit.getTarget().getPosition();
			
			// because we got here, there is a good chance that
			// a) the unit has already used its attack
			// b) Is not targeting an enemy in melee range
			// So attempt to move them into melee range
			if (VectorMathHelpers.Vector4Distance(unit.getPosition(), targetPosition) < 1.5f)
			{
				// see if the unit has a melee attack
				IUnitSkill meleeSpell = (IUnitSkill)unit.getTalent(IUnitSkillAttack.getNameStatic());
				if (meleeSpell == null)
				{
					return false;
				}
				 
				// Set facing, if required. Do this explicitly as we can't rely on CAHero::setupAttack()
				float newFacing = GlobalMembersDungeonHelper.getFacing(unit, targetPosition);
				if (unit.isFacing(newFacing) != true && unit.isTargetFacing(newFacing) != true)
				{
					CAUnitFacing facing = new CAUnitFacing(unit, newFacing);
					Choreographer.it().queueChoreographedAction(facing);
				}
				// New AI can just instruct the unit to cast the spell and wait for the callback.
				CAUnitAction ccaStart = new CAUnitAction(meleeSpell, targetPosition, newFacing);
				Choreographer.it().queueChoreographedAction(ccaStart);
				
				return true;
			}
			else
			{
				return false;
			}
		}
		// Perform
		// Execute the Talent
		talentSpellPool.castSpell();

		// Return
		return true;
	}
	
	/// <summary>
	/// The melee pool list holds only units with this talent. When it cannot be triggered, the unit
	/// behaves as a plain melee unit.
	/// </summary>
	private static bool takeTurnMeleePool(Unit unit)
	{
		if (unit.getAttacksRemaining() <= 0)
		{
			return false;
		}
		
		// Does the unit have a melee pool talent
		UnitTalentMeleePool talentMeleePool = (UnitTalentMeleePool)unit.getTalent(UnitTalentMeleePool.getNameStatic());
		
		// roll for mechanic if applicable
		if (talentMeleePool.rollForMechanic() == true)
		{
			CATalentRoll talentRoll = new CATalentRoll(talentMeleePool);

			bool cameraControl = unit.getProperty(eCharacterProperty.eMovement) != 0;
			talentRoll.setEnableCameraControl(cameraControl);
			Choreographer.it().queueChoreographedAction(talentRoll);

			return true;
		}
		// if the unit can trigger, but cannot, then move towards the target
		if (talentMeleePool.canBeTriggered() == false)
		{
			return takeTurnMelee(unit);
		}
		// Perform
		// Set up the attack
		// Execute the Talent
		talentMeleePool.performAttack();
		
		// Return
		return true;
	}
	
	/// <summary>
	/// The ranged pool list holds only units with this talent. When it cannot be triggered, the
	/// unit behaves as a plain ranged unit.
	/// </summary>
	private static bool takeTurnRangedPool(Unit unit)
	{
		if (unit.getAttacksRemaining() <= 0)
		{
			return false;
		}
		
		// Does the unit have a ranged pool talent
		UnitTalentRangedPool talentRangedPool = (UnitTalentRangedPool)unit.getTalent(UnitTalentRangedPool.getNameStatic());
		
		// roll for mechanic if applicable
		if (talentRangedPool.rollForMechanic() == true)
		{
			CATalentRoll talentRoll = new CATalentRoll(talentRangedPool);

			bool cameraControl = unit.getProperty(eCharacterProperty.eMovement) != 0;
			talentRoll.setEnableCameraControl(cameraControl);
			Choreographer.it().queueChoreographedAction(talentRoll);

			return true;
		}
		// if the unit can trigger, but cannot, then move towards the target
		if (talentRangedPool.canBeTriggered() == false)
		{
			return takeTurnRanged(unit);
		}
		// Perform
		// Set up the attack
		// Execute the Talent
		talentRangedPool.performAttack();
		
		// Return
		return true;
	}
	
	/// <summary>
	/// Attacks when within 1.5 of the target, otherwise moves toward it if steps remain. Returning
	/// false makes takeTurn pop the unit.
	/// </summary>
	private static bool takeTurnMelee(Unit unit)
	{
		// Check the unit has attacks remaining
		if (unit.getAttacksRemaining() <= 0)
		{
			return false;
		}
		// See if the caster can cast a spell
		if (unit.getTarget() == null)
		{
			return false;
		}
		// Get the target and target position
		UnityEngine.Vector4 targetPosition = unit.getTarget().getPosition();
		
		float newFacing;
		// if the unit is adjacent to its target, perform its melee attack
		if (VectorMathHelpers.Vector4Distance(unit.getPosition(), targetPosition) < 1.5f)
		{
			// see if the unit has a melee attack
			IUnitSkill meleeSpell = (IUnitSkill)unit.getTalent(IUnitSkillAttack.getNameStatic());
			if (meleeSpell == null)
			{
				return false;
			}
			 
			// Set facing, if required. Do this explicitly as we can't rely on CAHero::setupAttack()
			newFacing = GlobalMembersDungeonHelper.getFacing(unit, targetPosition);
			if (unit.isFacing(newFacing) != true && unit.isTargetFacing(newFacing) != true)
			{
				CAUnitFacing facing = new CAUnitFacing(unit, newFacing);
				Choreographer.it().queueChoreographedAction(facing);
			}
			// New AI can just instruct the unit to cast the spell and wait for the callback.
			CAUnitAction start = new CAUnitAction(meleeSpell, targetPosition, newFacing);
			Choreographer.it().queueChoreographedAction(start);
            return true;
        }
        //else if the unit can move, move towards target
        else if (unit.getStepsRemaining() > 0)
        {
            DungeonTile targetTile = Dungeon.it().getTileFromWorldPosition(targetPosition);
            if (targetTile == null)
            {
                return false;
            }

            // See if the unit can move to attack
            UnitSkillMoveST moveSpell = (UnitSkillMoveST)unit.getTalent(UnitSkillMoveST.getNameStatic());
            
            // Generate the path
            moveSpell.generateEnemyPathTowardsTarget(targetTile, false);

            if (!moveSpell.hasPath())
            {
                // With no path the unit only turns toward the target and ends its turn.
                newFacing = GlobalMembersDungeonHelper.getFacing(unit, targetPosition);
                unit.setTargetFacing(newFacing);
                return false;
            }

            // Get the next tile
            DungeonTileList path = moveSpell.getPath();
            DungeonTile nextTile = path.Last();

            // If the unit is not facing the target, face the target
            newFacing = GlobalMembersDungeonHelper.getFacing(unit, nextTile.getPosition());
            if (unit.isFacing(newFacing) != true && unit.isTargetFacing(newFacing) != true)
            {
                CAUnitFacing facing = new CAUnitFacing(unit, newFacing);
                Choreographer.it().queueChoreographedAction(facing);
            }

            // New AI can just instruct the unit to cast the spell and wait for the callback.
            CAUnitAction start = new CAUnitAction(moveSpell, targetTile.getPosition(), newFacing);
            Choreographer.it().queueChoreographedAction(start);
            return true;
        }
        //ERROR: unit has no moves remaining
        else
        {
            return false;
        }
    }
	
	/// <summary>
	/// Within 1.5 the unit uses its direct attack and its general attack count. Farther away it
	/// needs ranged attacks remaining and a visible target, and otherwise moves.
	/// </summary>
	private static bool takeTurnRanged(Unit unit)
	{
		// See if the caster can cast a spell
		if (unit.getTarget() == null)
		{
			return false;
		}
		
		// Get the target and target position
		UnityEngine.Vector4 targetPosition = unit.getTarget().getPosition();
		
		float newFacing;
		// if the unit is adjacent to its target, perform its ranged attack
		if (VectorMathHelpers.Vector4Distance(unit.getPosition(), targetPosition) < 1.5f)
		{
			if (unit.getAttacksRemaining() <= 0)
			{
				return false;
			}
			 
			// see if the unit has a direct attack attack
			IUnitSkill attackSpell = (IUnitSkill)unit.getTalent(UnitSkillAttackMeleeST.getNameStatic());
			if (attackSpell == null)
			{
				return false;
			}
			 
			// Set facing, if required. Do this explicitly as we can't rely on CAHero::setupAttack()
			newFacing = GlobalMembersDungeonHelper.getFacing(unit, targetPosition);
			if (unit.isFacing(newFacing) != true && unit.isTargetFacing(newFacing) != true)
			{
				CAUnitFacing facing = new CAUnitFacing(unit, newFacing);
				Choreographer.it().queueChoreographedAction(facing);
			}
			// New AI can just instruct the unit to cast the spell and wait for the callback.
			CAUnitAction start2 = new CAUnitAction(attackSpell, targetPosition, newFacing);
			Choreographer.it().queueChoreographedAction(start2);
			return true;
		}
		
		// See if the ranged attack is possible
		if (unit.getRangedAttacksRemaining() <= 0)
		{
			return false;
		}
		UnitList visibleEnemies = new UnitList();
		unit.getListOfVisibleEnemies(visibleEnemies, false);
		if (visibleEnemies.Contains(unit.getTarget()))
		{
			// see if the unit has a ranged attack
			IUnitSkill rangedAttackSpell = (IUnitSkill)unit.getTalent(UnitSkillAttackRanged.getNameStatic());
			if (rangedAttackSpell != null)
			{
				// Set facing, if required. Do this explicitly as we can't rely on CAHero::setupAttack()
				newFacing = GlobalMembersDungeonHelper.getFacing(unit, targetPosition);
				if (unit.isFacing(newFacing) != true && unit.isTargetFacing(newFacing) != true)
				{
					CAUnitFacing facing = new CAUnitFacing(unit, newFacing);
					Choreographer.it().queueChoreographedAction(facing);
				}
				// New AI can just instruct the unit to cast the spell and wait for the callback.
				CAUnitAction start2 = new CAUnitAction(rangedAttackSpell, targetPosition, newFacing);
				Choreographer.it().queueChoreographedAction(start2);
				return true;
			}
		}
		
		if (unit.getStepsRemaining() <= 0)
		{
			return false;
		}
		
		// Else, see if the unit can move towards the target
		DungeonTile targetTile = Dungeon.it().getTileFromWorldPosition(targetPosition);
		if (targetTile == null)
		{
			return false;
		}
		// See if the unit can fire ranged to attack
		UnitSkillMoveST moveSpell = (UnitSkillMoveST)unit.getTalent(UnitSkillMoveST.getNameStatic());
        
		// Generate the path
		moveSpell.generateEnemyPathTowardsTarget(targetTile, true);
		
		if (!moveSpell.hasPath())
		{
            newFacing = GlobalMembersDungeonHelper.getFacing(unit, targetPosition);
            unit.setTargetFacing(newFacing);
			return false;
		}
		
		//Get the next tile
		DungeonTileList path = moveSpell.getPath();
		newFacing = GlobalMembersDungeonHelper.getFacing(unit, path.front().getPosition());
        
		//trim the end of the path, to require hero to stop in range
		int tooFarAway = path.Count() - unit.getStepsRemaining();
        int newDistanceFromStart = 0;
        for (int runs = 0; runs < tooFarAway; runs++)
        {
            newDistanceFromStart++;
        }
		moveSpell.generateEnemyPathTowardsTarget(path[newDistanceFromStart], false);

        // New AI can just instruct the unit to cast the spell and wait for the callback.
        CAUnitAction start = new CAUnitAction(moveSpell, path.front().getPosition(), newFacing);
        Choreographer.it().queueChoreographedAction(start);
		
		return true;
	}
	
	/// <summary>
	/// The first match wins, in this order: spell pool, melee pool, ranged pool, ranged attack,
	/// then melee. Only casters that fight in melee are in two lists. removeUnitGroup must keep the
	/// same order.
	/// </summary>
	private void addUnitToAppropriateUnitList(Unit unit)
	{
		// if the unit is null, then get out
		if (unit == null)
		{
			return;
		}
		
		// if the unit is a caster, there is a special case
		UnitTalentSpellPool talentSpellPool = (UnitTalentSpellPool)unit.getTalent(UnitTalentSpellPool.getNameStatic());
		if (talentSpellPool != null)
		{
			m_units[(int)eUnitType.eUnitTypeCaster].AddUnique(unit);
			if (talentSpellPool.getFightInMelee() == true)
			{
				m_units[(int)eUnitType.eUnitTypeMelee].AddUnique(unit);
			}
			return;
		}
		
		// if the unit is a multiple melee attacker, there is a special case
		IUnitTalent talentMeleePool = unit.getTalent(UnitTalentMeleePool.getNameStatic());
		if (talentMeleePool != null)
		{
			m_units[(int)eUnitType.eUnitTypeMultipleMelee].AddUnique(unit);
			return;
		}
		
		// if the unit is a archer with multiple attacks, there is a special case
		IUnitTalent talentRangedPool = unit.getTalent(UnitTalentRangedPool.getNameStatic());
		if (talentRangedPool != null)
		{
			m_units[(int)eUnitType.eUnitTypeMultipleRanged].AddUnique(unit);
			return;
		}
		
		// if the unit is an archer, there is a special case
		IUnitTalent talentRangedSpell = unit.getTalent(UnitSkillAttackRanged.getNameStatic());
		if (talentRangedSpell != null)
		{
			m_units[(int)eUnitType.eUnitTypeRanged].AddUnique(unit);
			return;
		}

		// Add the unit to the appropriate list
		m_units[(int)eUnitType.eUnitTypeMelee].AddUnique(unit);
	}
	
	public UnitList getUnitList(eUnitType unitType)
	{
		return m_units[(int)unitType];
	}

	private delegate bool performUnitTurnFunc(Unit unit);

	private delegate void targetValidationFunc(Unit unit);

    /// <summary>
    /// One list per eUnitType value below eUnitTypeLast.
    /// </summary>
    private UnitList[] m_units = Arrays.InitializeWithDefaultInstances<UnitList>(5);

    private UnitList[] m_unprocessedUnits = Arrays.InitializeWithDefaultInstances<UnitList>(5);

    /// <summary>
    /// Indexed [unit type, player unit index].
    /// </summary>
    private int[,] m_numTargetting = new int[5, 4];

    private UnitGroup[] m_groups = new UnitGroup[5];
}
