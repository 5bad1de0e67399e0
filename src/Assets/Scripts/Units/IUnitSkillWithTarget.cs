//-------------------------------------------------------------------
//
// IUnitSkillWithTarget
//
//-------------------------------------------------------------------
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds target choice to a skill. calculateOptions builds the viable units for the targetting type,
/// startDisplayingOptions puts a marker effect on each, and taps first select and then confirm a
/// target.
/// </summary>
public abstract class IUnitSkillWithTarget : IUnitSkill
{
	//-------------------------------------------------------------------------
	// IUnitSkillWithTarget Public Functions
	//-------------------------------------------------------------------------
	public IUnitSkillWithTarget(NSMutableDictionary dict) : base(dict)
	{
		// Both effect names are optional in the data and stay empty when absent.
		m_targetEffectName = string.Empty;
		if(dict.ContainsKey("targeteffect"))
		{
			m_targetEffectName = dict.objectForKey("targeteffect").stringValue();
		}
		m_selectedTargetEffectName = string.Empty;
		if(dict.ContainsKey("selectedtargeteffect"))
		{
			m_selectedTargetEffectName = dict.objectForKey("selectedtargeteffect").stringValue();
		}
		m_target = null;
		// Adjacent targetting is the default until a subclass calls setTargettingType.
		m_targettingType = eTargettingType.eTargettingAdjacent;
	}

	//-------------------------------------------------------------------------
	public override void Dispose()
	{
		base.Dispose();
	}

	//-------------------------------------------------------------------------
	public Unit getTarget()
	{
		return m_target;
	}

	//-------------------------------------------------------------------------
	public void setTarget(Unit target)
	{
		// Before the target changes, the old target's marker switches back to the plain target
		// effect, undoing highlightTarget.
		if(m_target != null && m_effectMap.ContainsKey(m_target))
		{
			EffectManager.it().switchEffect(m_effectMap[m_target], m_targetEffectName);
		}

		m_target = target;
	}

	//-------------------------------------------------------------------------
	public virtual float getPercentageChanceToHitTarget()
	{
		// The base skill reports a certain hit; attack skills override this with a roll-based
		// value.
		return (100.0f);
	}

	//-------------------------------------------------------------------------
	public override string getActionForTile(Vector4 worldPos)
	{
		// Gives the label key for hovering a tile, following onTap's rules. It returns nothing
		// while the skill is the owner's top state, or for an empty tile or a non-viable unit; a
		// select label is given before the unit is chosen, and the confirm label after.
		if(getOwner().isTopState(this))
		{
			return null;
		}

		DungeonTile tile = Dungeon.it().getTileFromWorldPosition(worldPos);
		if(tile == null)
		{
			return (null);
		}

		Unit unit = tile.getUnit();
		if(unit == null)
		{
			return (null);
		}
		
		if(!m_viableTargets.Contains(unit))
		{
			return (null);
		}

		if(getTarget() != unit)
		{
			if(unit == getOwner())
			{
				return ("LOC_ACTION_CHOOSE_SELF");
			}
			else
			{
				return ("LOC_ACTION_TARGET");
			}
		}
		else
		{
			return (targetActionString());
		}
	}

	//-------------------------------------------------------------------------
	public virtual string targetActionString()
	{
		return "LOC_ACTION_USE_SKILL";
	}

	//-------------------------------------------------------------------------
	public override bool onTap(Vector4 worldPos)
	{
		// Tapping a viable unit selects and highlights it and turns the owner to face it; tapping
		// the selected unit again queues the skill action. A tap on no viable unit clears the
		// selection and returns false.
		if(getOwner().isTopState(this))
		{
			return false;
		}

		DungeonTile tile = Dungeon.it().getTileFromWorldPosition(worldPos);
		if(tile == null)
		{
			setTarget(null);
			return false;
		}

		Unit unit = tile.getUnit();
		if(unit == null)
		{
			setTarget(null);
			return (false);
		}
		
		if(!m_viableTargets.Contains(unit))
		{
			setTarget(null);
			return (false);
		}

		if(getTarget() != unit)
		{
			setTarget(unit);
			highlightTarget();

			if(unit != getOwner())
			{
				float requiredFacing = GlobalMembersDungeonHelper.getFacing(getOwner(), unit);
				if(!getOwner().isFacing(requiredFacing))
				{
					CAUnitFacing action = new CAUnitFacing(getOwner(), requiredFacing);
					Choreographer.it().requestChoreographedAction(action);
				}
			}
		}
		else
		{
			float facing = GlobalMembersDungeonHelper.getFacing(getOwner(), getTarget());
			CAUnitAction action = new CAUnitAction(this, worldPos, facing);
			Choreographer.it().requestChoreographedAction(action);
		}

		return (true);
	}

	//-------------------------------------------------------------------------
	public override void calculateOptions()
	{
		// The rebuild starts from nothing: markers are stopped, the list is emptied, this skill is
		// released as the owner's targetting skill and the target is cleared. While the dungeon is
		// busy, the list stays empty.
		stopDisplayingOptions();

		m_viableTargets.clear();

		if(getOwner().getTargettingSkill() == this)
		{
			getOwner().setTargettingSkill(null);
		}
		setTarget(null);

		if(!Dungeon.it().isIdle())
		{
			return;
		}

		switch(m_targettingType)
		{
			case eTargettingType.eTargettingAdjacent:
			{
				UnitList adjacentUnits = new UnitList();
				getOwner().getListOfAdjacentUnits(adjacentUnits);
				foreach(Unit thisUnit in adjacentUnits)
				{
					if(!isValidTarget(thisUnit))
					{
						continue;
					}
					m_viableTargets.Add(thisUnit);				
				}
			}
			break;

			case eTargettingType.eTargettingAll:
			{
				// All-units mode scans every unit group, skipping dead or unplaced units before
				// the validity check.
				for(int i = 0, countI = Dungeon.it().getUnitGroupCount(); i < countI; ++i)
				{
					UnitGroup thisGroup = Dungeon.it().getUnitGroup(i);
					if(thisGroup != null)
					{
						for(int j = 0, countJ = thisGroup.getUnitCount(); j < countJ; ++j)
						{
							Unit thisUnit = thisGroup.getUnit(j);
							if(!thisUnit.isAlive() || !thisUnit.isPlaced())
							{
								continue;
							}
							if(!isValidTarget(thisUnit))
							{
								continue;
							}
							m_viableTargets.Add(thisUnit);				
						}
					}
				}
			}
			break;

			case eTargettingType.eTargettingSameGroup:
			{
				// Same-group mode checks every unit in the owner's group, with no alive or placed
				// filter beyond isValidTarget.
				UnitGroup thisGroup = getOwner().getOwner();
				for(int i = 0, countI = thisGroup.getUnitCount(); i < countI; ++i)
				{
					Unit thisUnit = thisGroup.getUnit(i);
					if(!isValidTarget(thisUnit))
					{
						continue;
					}
					m_viableTargets.Add(thisUnit);				
				}
			}
			break;

			case eTargettingType.eTargettingLos:
			{
				UnitList visibleUnits = new UnitList();
				getOwner().getListOfVisibleUnits(visibleUnits);
				// The owner is added so line-of-sight skills can also target it if isValidTarget
				// allows.
				visibleUnits.Add(getOwner());
				foreach(Unit thisUnit in visibleUnits)
				{
					if(!isValidTarget(thisUnit))
					{
						continue;
					}
					m_viableTargets.Add(thisUnit);				
				}
			}
			break;
			
			case eTargettingType.eTargettingSelf:
				// Self mode adds the owner without calling isValidTarget.
				m_viableTargets.Add(getOwner());
				break;
			
			default:
			break;
		}
	}

	//-------------------------------------------------------------------------
	public override void startDisplayingOptions()
	{
		calculateOptions();

		// Only the translation column is copied, so each marker sits at the unit's position with
		// identity rotation.
		Matrix4x4 effectTransform = Matrix4x4.identity;
		foreach(Unit unit in m_viableTargets)
		{
			Matrix4x4 unitTransform = unit.getTransform();
			effectTransform.SetColumn(3, unitTransform.GetColumn(3));
			EffectInstance effect = EffectManager.it().triggerEffect(m_targetEffectName, effectTransform);

			// A unit whose effect failed to start gets no map entry; setTarget and highlightTarget
			// check the map before switching.
			if(effect != null)
			{
				m_effectMap[unit] = effect;
			}
		}
		// The base display runs only when there is at least one viable target.
		if(!m_viableTargets.empty())
		{
			base.startDisplayingOptions();
		}
	}

	//-------------------------------------------------------------------------
	public override void stopDisplayingOptions()
	{
		// Every marker is stopped before the map is emptied, so no effect outlives the options
		// display.
		foreach(KeyValuePair<Unit, EffectInstance> thisEffect in m_effectMap)
		{
			EffectInstance instance = thisEffect.Value;
			EffectManager.it().stopEffect(ref instance);
		}

		m_effectMap.Clear();

		base.stopDisplayingOptions();
	}

	//-------------------------------------------------------------------------
	// IUnitSkillWithTarget Protected Functions
	//-------------------------------------------------------------------------
	protected abstract bool isValidTarget(Unit target);

	protected UnitList getViableTargetList()
	{
		return (m_viableTargets);
	}

	protected void setTargettingType(eTargettingType targettingType)
	{
		m_targettingType = targettingType;
	}

	protected eTargettingType getTargettingType()
	{
		return (m_targettingType);
	}

	protected string getTargetEffectName()
	{
		return (m_targetEffectName);
	}

	//-------------------------------------------------------------------------
	protected void highlightTarget()
	{
		// The owner records this skill as its targetting skill even when the target has no marker.
		getOwner().setTargettingSkill(this);

		if(!m_effectMap.ContainsKey(m_target))
		{
			return;
		}

		EffectManager.it().switchEffect(m_effectMap[m_target], m_selectedTargetEffectName);
	}

	//--------------------------------------------------------------------
	public void unitSkillWithTargetOnPush()
	{
		// Lets subclasses that override onPush or onResume run IUnitSkill's version without going
		// through their own override.
		base.onPush();
	}
	
	//--------------------------------------------------------------------
	public void unitSkillWithTargetOnResume()
	{
		base.onResume();
	}
	
	//---------------------------------------------------------------------
	private Dictionary<Unit, EffectInstance> m_effectMap = new Dictionary<Unit, EffectInstance>();

	//---------------------------------------------------------------------
	private UnitList m_viableTargets = new UnitList();

	//---------------------------------------------------------------------
	private string m_targetEffectName;
	/// <summary>
	/// Effect swapped onto the marker of the selected target.
	/// </summary>
	private string m_selectedTargetEffectName;
	private Unit m_target;
	private eTargettingType m_targettingType;
}
