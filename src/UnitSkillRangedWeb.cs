/// <summary>
/// Defines a ranged attack that can web its target. It hits a target already carrying status 663
/// without a roll, and on a hit it gives a target that is not yet webbed that talent, turns the
/// target to face the attacker and plays the "webbed" animation. initialiseCombatResult decides hit
/// and damage up front. onAnimationEvent then uses that stored result before passing the event on
/// to the base ranged attack. The SQL converter and the editor export share a three-column layout:
/// animation, damage and projectile.
/// </summary>
public class UnitSkillRangedWeb : UnitSkillAttackRanged
{
	/// <summary>
	/// This ID serves both as the status-effect ID checked on targets and as the talent ID created
	/// on a hit.
	/// </summary>
	public const int s_webbedEffectID = 663;
	public UnitSkillRangedWeb(NSMutableDictionary dict) : base(dict)
	{
		int mindmgunused = 0, maxdmg = 0;
		getDamageBounds(ref mindmgunused, ref maxdmg);
		// When the damage roll's upper bound is 0, the deflect text is cleared, so a web that
		// deals no damage shows no deflect message.
		if (maxdmg == 0)
		{
			setDeflectText(string.Empty);
		}
	}
	
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	public static NSDictionary getEditorExportDictionary()
	{
	NSMutableDictionary dict = new NSMutableDictionary();
	dict.setObjectforKey(getNameStatic(), "name");
	int index = 0;
	NSMutableDictionary requireditems = new NSMutableDictionary();
	NSMutableDictionary item = new NSMutableDictionary();
	item.setObjectforKey("Animation", "name");
	item.setObjectforKey("web", "tooltip");
	item.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item.setObjectforKey(string.Empty, "sql");
	requireditems.setObjectforKey(item, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item2 = new NSMutableDictionary();
	item2.setObjectforKey("Damage", "name");
	item2.setObjectforKey("Use dicemaths", "tooltip");
	item2.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item2.setObjectforKey(string.Empty, "sql");
	requireditems.setObjectforKey(item2, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item3 = new NSMutableDictionary();
	item3.setObjectforKey("Projectile name", "name");
	item3.setObjectforKey(string.Empty, "tooltip");
	item3.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item3.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item3.setObjectforKey(string.Empty, "sql");
	requireditems.setObjectforKey(item3, NSNumber.numberWithInt(index).stringValue());
	index++;
	dict.setObjectforKey(requireditems, "required");
	NSMutableDictionary optionalitems = new NSMutableDictionary();
	dict.setObjectforKey(optionalitems, "optional");
	return dict;
	}
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		object obj = sql.objectForKey("id");
		if (obj != null)
		{
			dict.setObjectforKey(obj, "id");
		}
		obj = sql.objectForKey(typeIdentifier);
		if (obj != null)
		{
			dict.setObjectforKey(obj, "type");
		}
		
		int index = 1;
		// Columns p1 to p3 match the editor's pindex 0 to 2: animation, damage and projectile. A
		// missing column is left out and not given a default.
		NSObject obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "animation");
		}
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "damage");
		}
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "projectile");
		}
		index++;
		
		return dict;
	}
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		var retval = new UnitSkillRangedWeb(dict);
		return retval;
	}
	public static string getNameStatic()
	{
		return "ranged_web";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	public override bool respondsToIUnitTalent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
		{
			return true;
		}

		return base.respondsToIUnitTalent(typeName);
	}


	public override void Dispose()
	{
		base.Dispose();
	}
	
	public bool getTargetIsWebbed()
	{
		// Checks the owner's current target, not the skill's own target field.
		return getOwner().getTarget().getStatusEffectWithID(s_webbedEffectID) != null;
	}

	public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
	{
		res.m_hitRollRequired = getHitRollRequired(target.getOwner());
		res.m_hitRoll = Dungeon.it().rollD6();
		res.m_critical = false;
		res.m_heartseekerTriggered = false;
		// A guaranteed hit or an already-webbed target hits whatever the roll. Otherwise a 6 is a
		// critical hit, and any other roll hits only when it reaches the threshold, so with a
		// threshold of 4 a roll of 3 misses.
		if (isGuaranteedHit() || target.getOwner().getStatusEffectWithID(s_webbedEffectID) != null)
		{
			res.m_hit = true;
		}
		else if (res.m_hitRoll == 6)
		{
			res.m_critical = true;
			res.m_hit = true;
		}
		else
		{
			res.m_hit = res.m_hitRoll >= res.m_hitRollRequired;
		}
		if (!res.m_hit)
		{
			// A miss leaves the wound count, the killed flag and the dodge check unset.
			return;
		}

		target.getOwner().cacheAnimation("webbed");

		int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), getBaseDamage(), DiceRollMode.eDiceRollResult);
		res.m_wounds = damage;
		// Negative damage is clamped to 0. If the damage reaches the target's wounds, the target
		// is marked killed; with 3 wounds, a damage of 3 kills.
		if (res.m_wounds < 0)
		{
			res.m_wounds = 0;
		}
		else if (res.m_wounds >= target.getWounds())
		{
			res.m_targetKilled = true;
		}
		res.rollForDodge();
		res.checkForCriticalDeath();
	}

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// The web is applied only once: a target that is already webbed takes the hit without
		// getting the talent, turning or animation again. Each new web also uses up one of the
		// owner's ranged attacks.
		if (m_combatResult != null && m_combatResult.getHit() && !getTargetIsWebbed())
		{
			CombatTextManager.it().triggerCombatTextUp(getTarget().getPosition(), 1, UIColor.whiteColor, 1f, getDisplayName());
			GlobalMembersDungeonHelper.createAndAddTalentToUnit(getTarget(), s_webbedEffectID);
			getTarget().forceFacing(GlobalMembersDungeonHelper.getFacing(getTarget(), getOwner()));
			getTarget().requestAnimation("webbed");
			getOwner().setRangedAttacksRemaining(getOwner().getRangedAttacksRemaining() - 1);
		}
		// The base ranged-attack handling runs on every event, whether or not a web was applied.
		base.onAnimationEvent(eventVar);
	}
}
