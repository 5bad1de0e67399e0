/// <summary>
/// Runs a one-off attack that lends its own armour-ignore value to the owner's ordinary attack
/// skill. onPush records the owner's attacks remaining and the skill's current ignore-armour value.
/// It then writes m_ignoresArmour into both the skill's ignore-armour and ignore-toughness
/// settings, gives the skill this talent's target and pushes it as the owner's state. When that
/// state pops and this one resumes, onResume puts the saved values back, refunds the spent attack
/// for free attacks, reports the mechanic and pops itself, so each push must be followed by a
/// resume. The static members register the talent and map editor columns p1 to p4 onto its game
/// keys.
/// </summary>
public class UnitSkillAttackModifier : IUnitSkillWithTarget
{
	/// <summary>
	/// Armour-ignore amount read from "ignore_armour". While this talent runs it is written into
	/// both the ignore-armour and the ignore-toughness settings of the attack skill.
	/// </summary>
	private int m_ignoresArmour;
	/// <summary>
	/// The attack skill's ignore-armour value, captured in onPush and written back to both settings
	/// in onResume. It stays 0 if onPush returned before capturing it.
	/// </summary>
	private int m_previousIgnoresArmour;
	/// <summary>
	/// The owner's attacks remaining at onPush time. onResume writes it back only when m_freeAttack
	/// is set.
	/// </summary>
	private int m_previousAttacksRemaining;
	/// <summary>
	/// It also lets canBeTriggered pass with no attacks remaining, and it makes onResume restore
	/// the attack count.
	/// </summary>
	private bool m_freeAttack; //free attacks don't require a melee attack to trigger

	public UnitSkillAttackModifier (NSMutableDictionary dict) : base(dict)
	{
		// Both keys are read unconditionally, but convertSQLDictionaryToGameDictionary writes them
		// only when the matching p3 and p4 columns are present.
		m_ignoresArmour = dict.objectForKey("ignore_armour").intValue();
		m_previousIgnoresArmour = 0;
		m_previousAttacksRemaining = 0;
		m_freeAttack = dict.objectForKey("free_attack").boolValue();
	}
	
	// *** REQUIRED for auto-factory add object on UnitTalent ***
	/// Responsible for text entry on Editor Export
	/// 'required' map<stringIndex, [pname: "Range", tool:"ranges 0-5", type:integer, pindex:0]>
	/// 'optional' map<string, [pname: "Variable 1", tool:"tooltip1", type:float]>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Describes the four editor fields in order. Each entry's pindex is also its key in
	/// "required", so the keys run "0" to "3". pindex n corresponds to SQL column p(n+1) in
	/// convertSQLDictionaryToGameDictionary.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary ret = new NSMutableDictionary();
		ret.setObjectforKey(getNameStatic(), "name");
		int index = 0;
		NSMutableDictionary required = new NSMutableDictionary();
		{
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Target effect", "name");
				temp.setObjectforKey("eg 'target'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Selected target effect", "name");
				temp.setObjectforKey("eg 'targetbright'", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(2), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Ignore armour", "name");
				temp.setObjectforKey("How much armour to ignore", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(0), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary temp = new NSMutableDictionary ();
				temp.setObjectforKey("Is Free Attack", "name");
				temp.setObjectforKey("does this require a melee attack", "tooltip");
				temp.setObjectforKey(NSNumber.numberWithInt(0), "type");
				temp.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
				temp.setObjectforKey("", "sql");
				required.setObjectforKey(temp, NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			
			ret.setObjectforKey(required, "required");
		}
		return ret;
	}

	/**
	 * Responsible for converting an SQL dictionary into a GameDictionary
	 * 
	 * eg, SQL uses p1.. pN for their generic properties, whereas game uses names for the SPECIFIC properties
	 */ 
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary ret = new NSMutableDictionary ();
		{
			NSObject temp = sql.objectForKey("id");
			if(temp != null)
				ret.setObjectforKey(temp, "id");
		}
		{
			NSObject temp = sql.objectForKey(typeIdentifier);
			if(temp != null)
				ret.setObjectforKey(temp, "type");
		}
		// SQL columns start at p1, so pindex 0 from the export maps to p1 (targeteffect) and
		// pindex 3 maps to p4 (free_attack). Absent columns are left out rather than given
		// defaults.
		int index = 1;
		{
			
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "targeteffect");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "selectedtargeteffect");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "ignore_armour");
			index++;
		}
		{
			NSObject temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if(temp != null)
				ret.setObjectforKey(temp, "free_attack");
			index++;
		}

		return ret;
	}
	
	/// This will be used as a function callback from the IUnitTalent superclass
	public new static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackModifier (dict);
	}
	
	public new static string getNameStatic()
	{
		return "attack_modifier";
	}
	
	// *** END ***
	
	
	public override string targetActionString()
	{
		return "LOC_ACTION_ATTACK";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()))
			return true;
		return base.respondsToIUnitTalent(typeName);
	}

	public override void Dispose (){
		base.Dispose ();
	}
	
	/// <summary>
	/// Attacks remaining is captured before the null check, so it is recorded even when there is no
	/// attack skill and nothing gets pushed.
	/// </summary>
	public override void onPush()
	{
		base.onPush();
		IUnitSkillAttack pSkill = getOwner().getAttackSkill();
		m_previousAttacksRemaining = getOwner().getAttacksRemaining();
		if(pSkill == null)
			return;

		// Example: the skill ignores 0 and this talent has 2. The skill then attacks with 2 for
		// both armour and toughness, and onResume sets both back to 0.
		m_previousIgnoresArmour = pSkill.getIgnoresArmour();
		pSkill.setIgnoresArmour(m_ignoresArmour);
		pSkill.setIgnoresToughness(m_ignoresArmour);
		pSkill.setTarget(getTarget());
		// Pushing the attack skill suspends this state, and control comes back through onResume
		// once the attack skill pops.
		getOwner().pushState(pSkill);
	}
	
	public override void onResume()
	{
		base.onResume();
		// reset skills ignore armour
		IUnitSkillAttack pSkill = getOwner().getAttackSkill();
		if(pSkill != null)
		{
			pSkill.setIgnoresArmour(m_previousIgnoresArmour);
			pSkill.setIgnoresToughness(m_previousIgnoresArmour);
		}
		// Undoes the attack's cost: an owner with 1 attack before the push has 1 again afterwards,
		// whatever the attack spent.
		if(m_freeAttack)
		{
			getOwner().setAttacksRemaining(m_previousAttacksRemaining);
		}
		
		// The mechanic is reported only here, after the pushed attack has finished, and before
		// this state removes itself from the owner.
		onMechanicPerformed();
		getOwner().popState(this);
	}
	
	
	/// <summary>
	/// Every condition must hold: an owner with an attack skill, the one-time use not yet spent, an
	/// attack available unless the attack is free, and at least one adjacent enemy. A free attack
	/// can therefore trigger with 0 attacks remaining.
	/// </summary>
	public override bool canBeTriggered()
	{
		return(getOwner() != null &&
		       getOwner().getAttackSkill() != null &&
		       ! getHasBeenOneTimeUsed() &&
		       (m_freeAttack || getOwner().getAttacksRemaining() > 0) &&
		       getOwner().hasAdjacentEnemies());
	}
	
	/// <summary>
	/// Units that are not enemies by player type are rejected first. Enemies must also be both
	/// alive and placed.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		if(!GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType())) {return false;}
		return target.isAlive() && target.isPlaced();
	}
}
