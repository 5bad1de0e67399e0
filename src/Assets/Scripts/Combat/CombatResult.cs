// one attack on one target: the rolls made, whether it hit, the wounds it does and what came of it
public class CombatResult
{
	// to-hit roll needed on a d6, by attacker's weapon skill (rows) against target's weapon skill (columns), 1 to 10
	private static readonly int[,] s_hitRollTable = new int[,]
	{
		{ 4, 4, 5, 6, 6, 6, 6, 6, 6, 6 },
		{ 3, 4, 4, 4, 5, 5, 6, 6, 6, 6 },
		{ 2, 3, 4, 4, 4, 4, 5, 5, 5, 6 },
		{ 2, 3, 3, 4, 4, 4, 4, 4, 5, 5 },
		{ 2, 3, 3, 3, 4, 4, 4, 4, 4, 4 },
		{ 2, 3, 3, 3, 3, 4, 4, 4, 4, 4 },
		{ 2, 3, 3, 3, 3, 3, 4, 4, 4, 4 },
		{ 2, 3, 3, 3, 3, 3, 3, 4, 4, 4 },
		{ 2, 2, 3, 3, 3, 3, 3, 3, 4, 4 },
		{ 2, 2, 2, 3, 3, 3, 3, 3, 3, 4 }
	};

	/// <summary>
	/// Public fields filled in by the combat code. `rollForDodge` reads `m_hit` and can overwrite
	/// `m_wounds` and `m_targetKilled`.
	/// </summary>
	public bool m_hit;
	public bool m_critical;
	public int m_hitRoll;
	public int m_hitRollRequired;
	public int m_wounds;
	public bool m_targetKilled;
	/// <summary>
	/// Starts at 1.0, the neutral factor, so a result that nothing adjusts leaves the multiplied
	/// amount unchanged.
	/// </summary>
	public float m_goldMultiplier = 1.0f;
	public bool m_heartseekerTriggered;
	public IUnitTalent m_temporaryTalentToApply;

	private Unit m_source;
	private IUnitSkillAttack m_sourcePhysical;
	private IUnitTalent m_sourceTalent;
	private UnitTalentGetHit m_target;
	private UnitTalentDodge m_dodger;
	private bool m_criticalDeath;
	private string m_sourcePopupText;
	private UIColor m_sourcePopupColour;

	/// <summary>
	/// Leaves the source, talent and target null. `rollForDodge` then returns at once, because
	/// there is no target.
	/// </summary>
	public CombatResult()
	{
	}

	public CombatResult(IUnitTalent sourceTalent, UnitTalentGetHit target)
	{
		m_sourceTalent = sourceTalent;
		// Null when the talent is not an attack skill, since `as` yields null on a failed cast.
		m_sourcePhysical = sourceTalent as IUnitSkillAttack;
		// A null talent gives a null source instead of throwing.
		m_source = (sourceTalent != null) ? sourceTalent.getOwner() : null;
		m_target = target;
	}

	/// <summary>
	/// Clamps both skills to 1..10, then subtracts one to index the table from zero. Skill 4
	/// against skill 3 reads [3,2], which is 3. A skill of 0 is read as 1, and 12 as 10.
	/// </summary>
	public static int getHitRollRequired(int attackerWeaponSkill, int targetWeaponSkill)
	{
		int attacker = UnityEngine.Mathf.Clamp(attackerWeaponSkill, 1, 10) - 1;
		int target = UnityEngine.Mathf.Clamp(targetWeaponSkill, 1, 10) - 1;
		return s_hitRollTable[attacker, target];
	}

	public Unit getSource()
	{
		return m_source;
	}

	public IUnitSkillAttack getSourcePhysical()
	{
		return m_sourcePhysical;
	}

	public IUnitTalent getSourceTalent()
	{
		return m_sourceTalent;
	}

	public UnitTalentGetHit getTarget()
	{
		return m_target;
	}

	public bool getHit()
	{
		return m_hit;
	}

	public bool getCritical()
	{
		return m_critical;
	}

	public int getWounds()
	{
		return m_wounds;
	}

	public bool getTargetKilled()
	{
		return m_targetKilled;
	}

	public float getGoldMultiplier()
	{
		return m_goldMultiplier;
	}

	public bool getHeartseekerTriggered()
	{
		return m_heartseekerTriggered;
	}

	public UnitTalentDodge getDodger()
	{
		return m_dodger;
	}

	public bool getCriticalDeath()
	{
		return m_criticalDeath;
	}

	/// <summary>
	/// Text and colour are always set together, so the pair stays matched.
	/// </summary>
	public void setSourcePopupTextWithColour(string text, UIColor colour)
	{
		m_sourcePopupText = text;
		m_sourcePopupColour = colour;
	}

	public string getSourcePopupText()
	{
		return m_sourcePopupText;
	}

	public UIColor getSourcePopupColour()
	{
		return m_sourcePopupColour;
	}

	// a hit can still be dodged by the target: it then does no wounds
	public void rollForDodge()
	{
		// Misses, results without a target, and targets without an owner are never dodged.
		if (!m_hit || m_target == null || m_target.getOwner() == null)
		{
			return;
		}
		// The dodge talent is looked up on the target's owner by its static name. Targets without
		// one fall through at the null check.
		UnitTalentDodge dodge = (UnitTalentDodge)m_target.getOwner().getTalent(UnitTalentDodge.getNameStatic());
		if (dodge == null)
		{
			return;
		}
		// The attacker is given to the dodge talent before `rollToDodgeAttack`, which also
		// receives this whole result.
		dodge.setAttacker(m_source);
		if (dodge.rollToDodgeAttack(this))
		{
			// `m_hit` stays true after a dodge. A dodged attack reads as a hit with zero wounds,
			// and a non-null `getDodger()` tells it apart.
			m_dodger = dodge;
			m_wounds = 0;
			m_targetKilled = false;
		}
	}

	// a killing critical hit makes for the critical death
	public void checkForCriticalDeath()
	{
		// Recomputed from scratch on each call. Run it after `rollForDodge`: a dodge clears
		// `m_targetKilled`, and an earlier call would still count a dodged kill.
		m_criticalDeath = m_critical && m_targetKilled;
	}
}
