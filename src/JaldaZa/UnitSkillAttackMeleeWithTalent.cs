/*
 * Runs a melee attack that carries an extra talent chosen by ID. When pushed, it builds that
 * talent, gives it to the owner's standard attack skill as a bonus talent, sets the target and
 * pushes that skill. When control comes back here, it pops itself and disposes of the talent. A
 * once-per-turn flag, set on each push and cleared when the power phase begins, gates
 * canBeTriggered together with remaining attacks and adjacent enemies.
 */
using UnityEngine;
using System;

// Once the target has been selected, does A attack with a target added talent, using any equipped weapons if it has any
public class UnitSkillAttackMeleeWithTalent : IUnitSkillWithTarget
{
	// Builder
	private IUnitTalent m_bonusTalent;
	/// <summary>
	/// ID that onPush passes to TalentManager to look up the talent's definition dictionary.
	/// </summary>
	private int m_talentID;
	/// <summary>
	/// Read with boolValue, although the editor exports this row as a float type.
	/// </summary>
	private bool m_oncePerTurn;
	/// <summary>
	/// Set on every push and cleared at the power phase; it only has an effect when m_oncePerTurn
	/// is set.
	/// </summary>
	private bool m_hasBeenUsedThisTurn;
	
	// Constructors
	public UnitSkillAttackMeleeWithTalent(NSMutableDictionary dict) : base(dict)
	{
		// No talent exists until onPush creates one.
		m_bonusTalent = null;
		m_talentID = dict.objectForKey("talentID").intValue();
		m_oncePerTurn = dict.objectForKey("once_per_turn").boolValue();
		m_hasBeenUsedThisTurn = false;
	}
	
	// CREATION
	// Static helper functions
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(),new IUnitTalentCreationFunction(create),new EditorExportFunction(getEditorExportDictionary),new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	// Editor Support
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary new_talent = new NSMutableDictionary();
		new_talent.setObjectforKey(getNameStatic(), "name");
		
		int index = 0;
		// First add the required fields
		NSMutableDictionary required_dictionary = new NSMutableDictionary();
		{
			{
				// pindex values 0-3 here become columns p1-p4 in
				// convertSQLDictionaryToGameDictionary, so the two lists have to stay in the same
				// order.
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Talent ID","name");
				thisloc_dictionary.setObjectforKey("talent to apply to self before attacking","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Target effect","name");
				thisloc_dictionary.setObjectforKey("eg 'target'","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Selected target effect","name");
				thisloc_dictionary.setObjectforKey("eg 'targetbright'","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowString),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			{
				NSMutableDictionary thisloc_dictionary = new NSMutableDictionary(); 
				thisloc_dictionary.setObjectforKey("Once Per turn","name");
				thisloc_dictionary.setObjectforKey("Can only be used once per turn","tooltip");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(eEditRowType.eEditRowFloat),"type");
				thisloc_dictionary.setObjectforKey(NSNumber.numberWithInt(index),"pindex");
				thisloc_dictionary.setObjectforKey(string.Empty,"sql");
				required_dictionary.setObjectforKey(thisloc_dictionary,NSNumber.numberWithInt(index).stringValue());
				index++;
			}
			new_talent.setObjectforKey(required_dictionary, "required");			
		}
		
		
		// Next the optional values
		NSMutableDictionary optional_dictionary = new NSMutableDictionary();
		{
			// There are no optional rows, but the empty dictionary is still added under
			// 'optional'.
			new_talent.setObjectforKey(optional_dictionary, "optional");
		}
		
		return new_talent;
	}
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary new_talent = new NSMutableDictionary();
		
		object sql_id = sql.objectForKey("id");
		if (sql_id != null)
		{
			new_talent.setObjectforKey(sql_id, "id");
		}	
		
		object sql_name = sql.objectForKey(typeIdentifier);
		if (sql_name != null)
		{
			new_talent.setObjectforKey(sql_name, "type");
		}     
		
		
		
		
		
		{
			// Each column is copied only when present, with no defaults, so a missing p1 or p4
			// leaves that key out of the result.
			int row =1;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value, "talentID");
			}
		}
		{
			int row =2;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value,"targeteffect");
			}
		}
		{
			int row =3;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value,"selectedtargeteffect");
			}
		}
		{
			int row =4;
			NSObject sql_value = (NSObject) sql.objectForKey(NSString.stringWithFormat("p%i",new object[] {row}));
			if (sql_value != null)
			{
				new_talent.setObjectforKey(sql_value,"once_per_turn");
			}
		}

		
		return new_talent;
	}
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAttackMeleeWithTalent(dict);
	}
	public static string getNameStatic()
	{
		return "attack_melee_with_talent";		
	}
	
	public override string targetActionString()
	{
		return "LOC_ACTION_ATTACK";
	}
	// Query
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
	// Destructors
	public override void Dispose()
	{
		base.Dispose();
	}
	/// <summary>
	/// Disposes of a talent still held at destruction. onResume sets the field to null after
	/// disposing, so a talent already released there is not disposed of again.
	/// </summary>
	public override void onDestroy()
	{
		base.onDestroy();
		if (m_bonusTalent != null)
		{
			m_bonusTalent.Dispose();
		}
	}
	public override void onPush()
	{
		base.onPush();

		// Marked as used before the attack skill is looked up, so the use counts even when the
		// owner has no attack skill.
		m_hasBeenUsedThisTurn = true;

		// Each push builds a new talent instance from the result of copyMutableDeep on the stored
		// definition.
		NSDictionary dict = TalentManager.it().getDictionaryForTalentWithID(m_talentID);
		NSMutableDictionary mutableDict = dict.copyMutableDeep();
		m_bonusTalent = UnitTalentFactory.it().createObject(mutableDict);
		
		// use the standard attack skill to attack
		IUnitSkillAttack attack_skill = getOwner().getAttackSkill();
		if (attack_skill != null)
		{
			// add our artificial talent to the skill so that it ticks along with the attack and then pop the attack skill
			attack_skill.addBonusTalent(m_bonusTalent);
			// The target chosen for this skill is passed on to the attack skill before it is
			// pushed.
			attack_skill.setTarget(getTarget());
			getOwner().pushState(attack_skill);
		}
	}
	public override void onResume()
	{
		base.onResume();
		// Resuming here means the pushed attack skill has handed back control, so this skill
		// removes itself with popState and releases the temporary talent.
		getOwner().popState(this);
		
		if (m_bonusTalent != null)
		{
			m_bonusTalent.Dispose();
		}
		m_bonusTalent = null;
	}
	
	public override bool canBeTriggered()
	{
		// All four conditions are required. For example, with once_per_turn set, a second use in
		// the same turn is refused until the power phase resets the flag.
		return getOwner().getAttacksRemaining() > 0 && getOwner().hasAdjacentEnemies() && (! m_oncePerTurn || ! m_hasBeenUsedThisTurn) && base.canBeTriggered();
	}

	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);

		if (stateName == DungeonStatePowerPhase.getNameStatic())
		{
			m_hasBeenUsedThisTurn = false;
		}
	}

	protected override bool isValidTarget(Unit target)
	{
		// Accepts only units that areEnemies reports as hostile to the owner and that are both
		// alive and placed.
		if (! GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType()))
		{
			return false;
		}
		return target.isAlive() && target.isPlaced();
	}
}
