/*
 * Records one unit's outcome in a combat: whether it survived, the gold multiplier applied when it
 * died, a kill list of CSIDs, and how much it healed each other unit. A report starts either from
 * a Unit, as survived with a multiplier of 1, or from a dictionary made by getDictionary, with
 * units looked up by UID through CombatManager. Combat results come in through
 * applyCombatResultAsSource and applyCombatResultAsTarget, and onResurrected undoes a recorded
 * death.
 */
using System.Collections.Generic;
using ExtensionMethods;

public class UnitCombatReport
{
	private readonly Unit m_unit;
	private UnitKillDataList m_killList = new UnitKillDataList();
	private float m_goldMultiplier;
	private UnitHealingMap m_healingMap = new UnitHealingMap();
	private bool m_survived;

	public UnitCombatReport(Unit unit)
	{
		m_unit = unit;
		m_goldMultiplier = 1f;
		m_survived = true;
	}

	/// <summary>
	/// Reads the layout that getDictionary writes. "kills" and "heals" are optional because
	/// getDictionary leaves them out when they are empty. Every UID must already be known to
	/// CombatManager.
	/// </summary>
	public UnitCombatReport(NSDictionary dictionary)
	{
		m_killList = new UnitKillDataList();
		m_healingMap = new UnitHealingMap();
		m_unit = CombatManager.it().getUnitFromUID(dictionary.objectForKey("uid").intValue());
		m_survived = dictionary.objectForKey("survived").boolValue();
		m_goldMultiplier = dictionary.objectForKey("gold_multiplier").floatValue();
		DictionaryValueItem dictionaryValueItem = dictionary.objectForKey("kills");
		if (dictionaryValueItem != null)
		{
			foreach (object item in (NSArray)dictionaryValueItem)
			{
				m_killList.Add(item.intValue());
			}
		}
		NSArray nSArray = (NSArray)dictionary.objectForKey("heals");
		if (nSArray == null)
		{
			return;
		}
		foreach (NSDictionary item2 in nSArray)
		{
			Unit unit = CombatManager.it().getUnitFromUID(item2.objectForKey("uid").intValue());
			DictionaryValueItem dictionaryValueItem2 = item2.objectForKey("amount");
			m_healingMap[unit] = dictionaryValueItem2.intValue();
		}
	}

	public virtual void Dispose()
	{
	}

	/// <summary>
	/// "debug_name" is written here, but the dictionary constructor never reads it back.
	/// </summary>
	public NSDictionary getDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(NSNumber.numberWithInt(m_unit.getUID()), "uid");
		nSMutableDictionary.setObjectforKey(NSNumber.numberWithBool(m_survived), "survived");
		nSMutableDictionary.setObjectforKey(NSNumber.numberWithFloat(m_goldMultiplier), "gold_multiplier");
		nSMutableDictionary.setObjectforKey(m_unit.getName(), "debug_name");
		// Empty collections are left out rather than written as empty arrays, so the reader must
		// handle their absence.
		if (!m_killList.empty())
		{
			NSMutableArray nSMutableArray = new NSMutableArray();
			foreach (int item in m_killList)
			{
				nSMutableArray.addObject(item);
			}
			nSMutableDictionary.setObjectforKey(nSMutableArray, "kills");
		}
		if (m_healingMap.Count > 0)
		{
			NSMutableArray nSMutableArray2 = new NSMutableArray();
			foreach (KeyValuePair<Unit, int> item2 in m_healingMap)
			{
				Unit key = item2.Key;
				NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
				nSMutableDictionary2.setObjectforKey(NSNumber.numberWithInt(key.getUID()), "uid");
				nSMutableDictionary2.setObjectforKey(NSNumber.numberWithInt(item2.Value), "amount");
				nSMutableArray2.addObject(nSMutableDictionary2);
			}
			nSMutableDictionary.setObjectforKey(nSMutableArray2, "heals");
		}
		return nSMutableDictionary;
	}

	public void applyCombatResultAsSource(CombatResult result)
	{
		// Only a kill adds an entry. The CSID comes from the target's owner's owner, and a CSID of
		// 0 is not recorded.
		if (result.getTargetKilled())
		{
			Unit owner = result.getTarget().getOwner();
			int cSID = owner.getOwner().getCSID();
			if (cSID != 0)
			{
				m_killList.Add(cSID);
			}
		}
	}

	public void applyCombatResultAsTarget(CombatResult result)
	{
		// A death also replaces the default multiplier of 1 with the one from the result.
		if (result.getTargetKilled())
		{
			m_survived = false;
			setGoldMultiplier(result.getGoldMultiplier());
		}
	}

	public void onResurrected()
	{
		m_survived = true;
	}

	public void addHealing(Unit target, int amount)
	{
		// Repeated heals on the same target add up, so healing 5 and then 3 stores 8.
		if (m_healingMap.ContainsKey(target))
		{
			m_healingMap[target] += amount;
		}
		else
		{
			m_healingMap[target] = amount;
		}
	}

	public int getHealing(Unit target)
	{
		// A target that was never healed reads as 0 instead of causing a missing-key lookup.
		if (!m_healingMap.ContainsKey(target))
		{
			return 0;
		}
		return m_healingMap[target];
	}

	public Unit getUnit()
	{
		return m_unit;
	}

	public bool getSurvived()
	{
		return m_survived;
	}

	public void setSurvived(bool survived)
	{
		m_survived = survived;
	}

	public int getKillCount()
	{
		return m_killList.size();
	}

	public UnitKillDataList getKillList()
	{
		return m_killList;
	}

	public bool hasKilledUnitWithCSID(int csid)
	{
		return m_killList.Contains(csid);
	}

	public void removeKillOfUnitWithCSID(int csid)
	{
		if (m_killList.Contains(csid))
		{
			m_killList.Remove(csid);
		}
	}

	public void setGoldMultiplier(float goldMultiplier)
	{
		m_goldMultiplier = goldMultiplier;
	}

	public float getGoldMultiplier()
	{
		return m_goldMultiplier;
	}
}
