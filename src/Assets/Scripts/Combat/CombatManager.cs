/*
 * Keeps the dungeon's combat bookkeeping as a singleton: a report per unit, fed as source, as
 * target and with healing, lookups from UIDs to units and groups, and whether a fight is running.
 * Attacks take two steps. A register call builds a CombatResult, then applyAttack or applyDamage
 * hands it to the target's get-hit talent and to both units' reports and asks for an end check.
 * update runs that check once the dungeon is idle, and pushes the combat-complete state when no
 * placed AI unit lives and the player group still stands.
 */
using System.Collections.Generic;

// attacks and healing in the dungeon: builds and applies combat results, keeps each unit's combat report, and sees when a fight is over
public class CombatManager
{
	static CombatManager s_singleton = null;

	private bool m_inCombat;
	private bool m_checkForEndOfCombat;
	/// <summary>
	/// Filled by registerUnitUID and addUnit; no entry is removed here, and a UID registered again
	/// points at the newer unit.
	/// </summary>
	private Dictionary<int, Unit> m_unitsByUID = new Dictionary<int, Unit>();
	private Dictionary<int, UnitGroup> m_unitGroupsByUID = new Dictionary<int, UnitGroup>();
	private Dictionary<Unit, UnitCombatReport> m_reports = new Dictionary<Unit, UnitCombatReport>();

	public static CombatManager initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new CombatManager();
		}
		return s_singleton;
	}

	/// <summary>
	/// Drops the singleton along with all its tables; a later initialise starts empty.
	/// </summary>
	public static void destroy()
	{
		s_singleton = null;
	}

	public static CombatManager it()
	{
		return s_singleton;
	}

	public static bool isActive()
	{
		return s_singleton != null;
	}

	//=============================
	// combat

	public bool getInCombat()
	{
		return m_inCombat;
	}

	public void startCombat()
	{
		// Repeated starts do nothing; the first walks every unit of every group through addUnit,
		// making a report for any unit that lacks one.
		if (m_inCombat)
		{
			return;
		}
		m_inCombat = true;
		m_checkForEndOfCombat = false;

		for (int i = 0, imax = Dungeon.it().getUnitGroupCount(); i < imax; ++i)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(i);
			for (int j = 0, jmax = group.getUnitCount(); j < jmax; ++j)
			{
				addUnit(group.getUnit(j));
			}
		}
	}

	// the reports are kept for the whole dungeon: its end turns the kills into XP
	public void endCombat(bool playerWon)
	{
		// The dungeon hears of the end only when a running fight ends in a player win; a second
		// endCombat, or one made outside combat, calls nothing.
		bool wasInCombat = m_inCombat;
		m_inCombat = false;
		m_checkForEndOfCombat = false;
		if (wasInCombat && playerWon && Dungeon.isActive())
		{
			Dungeon.it().onCombatFinished();
		}
	}

	public void requestCheckForEndOfCombat()
	{
		// Only a flag: update runs the check once per request, and not until the dungeon is idle.
		m_checkForEndOfCombat = true;
	}

	// the fight is over when no enemy of the player is left standing on the board
	public void update(float timeStep)
	{
		// The flag stays set while the dungeon is busy, so a check asked for mid-action runs on
		// the first idle frame.
		if (!m_inCombat || !m_checkForEndOfCombat || !Dungeon.it().isIdle())
		{
			return;
		}
		// Cleared before scanning: if an enemy is still standing, the check ends, and a new
		// request is needed to look again.
		m_checkForEndOfCombat = false;

		for (int i = 0, imax = Dungeon.it().getUnitGroupCount(); i < imax; ++i)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(i);
			for (int j = 0, jmax = group.getUnitCount(); j < jmax; ++j)
			{
				Unit unit = group.getUnit(j);
				// Dead or unplaced AI units don't keep the fight going.
				if (unit.getPlayerType() == ePlayerType.ePlayerAI && unit.isAlive() && unit.isPlaced())
				{
					return;
				}
			}
		}

		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		// With the player group missing or defeated, no completion state is pushed and m_inCombat
		// stays true.
		if (playerGroup == null || playerGroup.isDefeated())
		{
			return;
		}
		// This push doesn't clear m_inCombat; only endCombat does.
		Dungeon.it().pushState(DungeonStateFactory.it().createObject(DungeonStateCombatComplete.getNameStatic()));
	}

	//=============================
	// saving

	public NSMutableDictionary getDictionary()
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		// Only the combat flag and the reports are saved; the UID tables are not.
		dict.setObjectforKey(m_inCombat, "in_combat");
		NSMutableArray reports = new NSMutableArray();
		foreach (UnitCombatReport report in m_reports.Values)
		{
			reports.addObject(report.getDictionary());
		}
		dict.setObjectforKey(reports, "reports");
		return dict;
	}

	// once the dungeon's units are back, so the reports find them by UID
	public void loadFromDictionary(NSMutableDictionary dict)
	{
		m_inCombat = dict.objectForKey("in_combat").boolValue();
		NSArray reports = (NSArray)dict.objectForKey("reports");
		// A save without reports keeps the loaded flag and leaves the current reports as they are.
		if (reports == null)
		{
			return;
		}
		foreach (NSDictionary reportDict in reports)
		{
			UnitCombatReport report = new UnitCombatReport(reportDict);
			// Reports whose unit can't be found are dropped; a loaded report replaces any existing
			// one for the same unit.
			if (report.getUnit() != null)
			{
				m_reports[report.getUnit()] = report;
			}
		}
	}

	//=============================
	// units

	public void registerUnitUID(Unit unit, int uid)
	{
		m_unitsByUID[uid] = unit;
	}

	public void registerUnitGroupUID(UnitGroup group, int uid)
	{
		m_unitGroupsByUID[uid] = group;
	}

	public Unit getUnitFromUID(int uid)
	{
		Unit unit;
		// An unknown UID gives null rather than throwing.
		if (m_unitsByUID.TryGetValue(uid, out unit))
		{
			return unit;
		}
		return null;
	}

	public void addUnit(Unit unit)
	{
		// The UID is registered on every call, but a report is made only for a unit that has none,
		// so repeat calls keep its history.
		registerUnitUID(unit, unit.getUID());
		if (!m_reports.ContainsKey(unit))
		{
			m_reports[unit] = new UnitCombatReport(unit);
		}
	}

	public UnitCombatReport getCombatReportForUnit(Unit unit)
	{
		UnitCombatReport report;
		if (unit != null && m_reports.TryGetValue(unit, out report))
		{
			return report;
		}
		return null;
	}

	public int getKillCountForUnit(Unit unit)
	{
		UnitCombatReport report = getCombatReportForUnit(unit);
		return (report != null) ? report.getKillCount() : 0;
	}

	public void removeKilledUnitFromCombatReportsWithCSID(int csid)
	{
		// Only the first report holding a kill of that CSID loses it; the scan stops there, and
		// dictionary order decides which report comes first.
		foreach (UnitCombatReport report in m_reports.Values)
		{
			if (report.hasKilledUnitWithCSID(csid))
			{
				report.removeKillOfUnitWithCSID(csid);
				return;
			}
		}
	}

	//=============================
	// attacks

	public CombatResult registerAttack(IUnitSkillAttack attacker, UnitTalentGetHit target)
	{
		CombatResult result = new CombatResult(attacker, target);
		// The attacker fills the result in against the target; nothing is applied yet, so the
		// result can still be dropped with clearAttack.
		attacker.initialiseCombatResult(result, target);
		return result;
	}

	public CombatResult registerMagicAttack(IUnitTalent source, UnitTalentGetHit target, int damage)
	{
		CombatResult result = new CombatResult(source, target);
		result.m_hit = true;
		// Negative damage counts as 0 wounds; 5 damage against a target reporting 5 wounds is a
		// kill, against 6 it isn't.
		result.m_wounds = (damage > 0) ? damage : 0;
		result.m_targetKilled = target != null && result.m_wounds >= target.getWounds();
		return result;
	}

	public CombatResult registerMagicMiss(IUnitTalent source, UnitTalentGetHit target, string text, UIColor colour)
	{
		CombatResult result = new CombatResult(source, target);
		result.m_hit = false;
		result.setSourcePopupTextWithColour(text, colour);
		return result;
	}

	public void applyAttack(ref CombatResult result)
	{
		if (result == null)
		{
			return;
		}

		UnitTalentGetHit target = result.getTarget();
		Unit source = result.getSource();

		// Popup text shows above the target's owner before the result is applied.
		if (result.getSourcePopupText() != null && target != null && target.getOwner() != null)
		{
			CombatTextManager.it().triggerCombatTextUp(target.getOwner().getPosition(), 1.0f, result.getSourcePopupColour(), 1.0f, result.getSourcePopupText());
		}

		if (target != null)
		{
			// The order is: the target takes the result, both reports record it, then the physical
			// source gets it.
			target.applyCombatResult(result);
		}

		if (source != null)
		{
			// addUnit makes sure the report exists before it is fetched, so units that join after
			// startCombat are covered too.
			addUnit(source);
			getCombatReportForUnit(source).applyCombatResultAsSource(result);
		}
		if (target != null && target.getOwner() != null)
		{
			addUnit(target.getOwner());
			getCombatReportForUnit(target.getOwner()).applyCombatResultAsTarget(result);
		}

		if (result.getSourcePhysical() != null)
		{
			result.getSourcePhysical().applyCombatResult(result);
		}

		requestCheckForEndOfCombat();
		// Clearing the caller's reference marks the result as used; clearAttack does the same
		// without applying it.
		result = null;
	}

	public void clearAttack(ref CombatResult result)
	{
		result = null;
	}

	// damage from outside an attack, as from a talent going off
	public void applyDamage(Unit source, Unit target, uint damage)
	{
		// A target with no get-hit talent takes no damage, and nothing is reported or checked.
		UnitTalentGetHit getHit = target.getGetHitTalent();
		if (getHit == null)
		{
			return;
		}
		CombatResult result = new CombatResult(null, getHit);
		result.m_hit = true;
		// This damage always hits; the result names no source talent, so the source unit is
		// credited only through its report.
		result.m_wounds = (int)damage;
		result.m_targetKilled = result.m_wounds >= getHit.getWounds();

		if (source != null)
		{
			addUnit(source);
			getCombatReportForUnit(source).applyCombatResultAsSource(result);
		}
		// The source's report is updated before the target takes the result, the reverse of
		// applyAttack's order.
		getHit.applyCombatResult(result);
		addUnit(target);
		getCombatReportForUnit(target).applyCombatResultAsTarget(result);
		requestCheckForEndOfCombat();
	}

	public void reportHealing(Unit healer, Unit target, int amount)
	{
		// Healing with no healer, no target or a non-positive amount is ignored; only the healer's
		// report records it, against the target.
		if (healer == null || target == null || amount <= 0)
		{
			return;
		}
		addUnit(healer);
		getCombatReportForUnit(healer).addHealing(target, amount);
	}
}
