/*
 * Implements a self-targeted combat skill that temporarily applies a configured stat-modifier
 * talent to its target and, after a failed D6 roll, may force the owner to walk to an ally in its
 * own unit group and attack it. onPush resolves the modifier's dice strings against the target and
 * applies it. It then either pops itself at once or stays on the owner's state stack after pushing
 * a move or attack state. performFailureAction picks the ally and pushes the move, and
 * attackTarget pushes the attack. onResume runs each time one of those pushed states returns; it
 * attacks after the move, then restores the owner's step count before popping.
 */
using System;
using System.Xml.Serialization;
using ExtensionMethods;
using UnityEngine;

public class UnitSkillCircletOfWrath : IUnitSkillWithTarget
{
	private enum eCircletState
	{
		eCircletStateIdle = 0,
		eCircletStateFailure = 1,
		eCircletStateSuccess = 2
	}

	/// <summary>
	/// Set to idle in the constructor, and set back to idle whenever the dungeon leaves the
	/// player-turn state while it is not idle.
	/// </summary>
	private UnitSkillCircletOfWrath.eCircletState m_state;

	private int m_appliedTalentID;

	/// <summary>
	/// Holds the owner's move-step count from before performFailureAction raises it to at least 8;
	/// several exits of that method write it back, and so does onResume.
	/// </summary>
	private int m_stepsRemainingAfterMovement;

	/// <summary>
	/// Runs during type initialisation and registers the skill's name with its factory, editor
	/// export and SQL import functions.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(UnitSkillCircletOfWrath.getNameStatic(), new IUnitTalentCreationFunction(UnitSkillCircletOfWrath.create), new EditorExportFunction(UnitSkillCircletOfWrath.getEditorExportDictionary), new EditorImportFunction(UnitSkillCircletOfWrath.convertSQLDictionaryToGameDictionary));

	public UnitSkillCircletOfWrath(NSMutableDictionary dict) : base(dict)
	{
		this.m_state = UnitSkillCircletOfWrath.eCircletState.eCircletStateIdle;
		this.m_appliedTalentID = dict.objectForKey("appliedtalent").intValue();
		// Self targetting is set here, yet onPush applies nothing unless getTarget() returns a
		// unit.
		this.setTargettingType(eTargettingType.eTargettingSelf);
	}

	/// <summary>
	/// Describes the editor parameters. Under required, each entry is keyed by its pindex as a
	/// string ("0" to "2"); the two effect names use type 2 and the talent ID uses type 0. optional
	/// is left empty.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(UnitSkillCircletOfWrath.getNameStatic(), "name");
		int num = 0;
		NSMutableDictionary nSMutableDictionary2 = new NSMutableDictionary();
		NSMutableDictionary nSMutableDictionary3 = new NSMutableDictionary();
		nSMutableDictionary3.setObjectforKey("target effect", "name");
		nSMutableDictionary3.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary3.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary3.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary3, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary4 = new NSMutableDictionary();
		nSMutableDictionary4.setObjectforKey("selected target effect", "name");
		nSMutableDictionary4.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(2), "type");
		nSMutableDictionary4.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary4.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary4, NSNumber.numberWithInt(num).stringValue());
		num++;
		NSMutableDictionary nSMutableDictionary5 = new NSMutableDictionary();
		nSMutableDictionary5.setObjectforKey("applied talent id", "name");
		nSMutableDictionary5.setObjectforKey(string.Empty, "tooltip");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(0), "type");
		nSMutableDictionary5.setObjectforKey(NSNumber.numberWithInt(num), "pindex");
		nSMutableDictionary5.setObjectforKey(string.Empty, "sql");
		nSMutableDictionary2.setObjectforKey(nSMutableDictionary5, NSNumber.numberWithInt(num).stringValue());
		num++;
		nSMutableDictionary.setObjectforKey(nSMutableDictionary2, "required");
		NSMutableDictionary nSMutableDictionary6 = new NSMutableDictionary();
		nSMutableDictionary.setObjectforKey(nSMutableDictionary6, "optional");
		return nSMutableDictionary;
	}

	/// <summary>
	/// Turns a database row into the constructor's dictionary. id and the column named by
	/// typeIdentifier are copied when present. p1 to p3 then fill the keys in the export's pindex
	/// order, so pindex 0 is read from p1. A missing column leaves its key absent.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary nSMutableDictionary = new NSMutableDictionary();
		object obj = sql.objectForKey("id");
		if (obj != null)
		{
			nSMutableDictionary.setObjectforKey(obj, "id");
		}
		object obj2 = sql.objectForKey(typeIdentifier);
		if (obj2 != null)
		{
			nSMutableDictionary.setObjectforKey(obj2, "type");
		}
		int num = 1;
		NSObject nSObject = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject, "targeteffect");
		}
		num++;
		NSObject nSObject2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject2 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject2, "selectedtargeteffect");
		}
		num++;
		NSObject nSObject3 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[]
		{
			num
		}));
		if (nSObject3 != null)
		{
			nSMutableDictionary.setObjectforKey(nSObject3, "appliedtalent");
		}
		num++;
		return nSMutableDictionary;
	}

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillCircletOfWrath(dict);
	}

	public static string getNameStatic()
	{
		return "circlet_of_wrath";
	}

	public override string getNameIUnitTalent()
	{
		return UnitSkillCircletOfWrath.getNameStatic();
	}

	public override bool respondsToIUnitTalent(string typeName)
	{
		return typeName.Equals(UnitSkillCircletOfWrath.getNameStatic()) || base.IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onPush()
	{
		base.onPush();
		NSDictionary dictionaryForTalentWithID = TalentManager.it().getDictionaryForTalentWithID(this.m_appliedTalentID);
		// Works on a deep mutable copy, so setting statustype below leaves the TalentManager
		// dictionary untouched.
		NSMutableDictionary nSMutableDictionary = dictionaryForTalentWithID.copyMutableDeep();
		int num = Dungeon.it().rollD6();
		// A roll of 1 or lower marks this use as a failure.
		bool flag = num <= 1;
		UnitGroup owner = this.getOwner().getOwner();
		// Counts living units in the group as total minus dead; with one left, for example 4 units
		// and 3 dead, failure is cancelled.
		int num2 = owner.getUnitCount() - owner.getDeadUnitCount();
		if (num2 == 1)
		{
			flag = false;
		}
		// The move skill is unpinned before the target check, so this still happens when onPush
		// returns early.
		UnitSkillMoveST unitSkillMoveST = (UnitSkillMoveST)this.getOwner().getTalent(UnitSkillMoveST.getNameStatic());
		if (unitSkillMoveST != null)
		{
			unitSkillMoveST.setPinned(false);
		}
		bool flag2 = false;
		// With no target, nothing is applied and the skill does not pop itself here.
		if (this.getTarget() == null)
		{
			return;
		}
		UnitTalentStatModifier unitTalentStatModifier = (UnitTalentStatModifier)UnitTalentFactory.it().createObject(nSMutableDictionary);
		// Each of the 17 character properties holds a dice-maths string. It is rolled once against
		// the target, and the rolled integer is stored back on the modifier.
		for (int i = 0; i < 17; i++)
		{
			string stringPropertyModifier = unitTalentStatModifier.getStringPropertyModifier((eCharacterProperty)i);
			int resultFromStringForUnit = DiceMaths.it().getResultFromStringForUnit(this.getTarget(), stringPropertyModifier, DiceRollMode.eDiceRollResult);
			unitTalentStatModifier.setPropertyModifier((eCharacterProperty)i, resultFromStringForUnit);
		}
		unitTalentStatModifier.addToUnitTemporary(this.getTarget(), DungeonStatePlayerTurn.getNameStatic(), 1);
		// The failure action needs the move skill. It returns true only when it has pushed a move
		// state or an attack state.
		if (flag && unitSkillMoveST != null)
		{
			flag2 = this.performFailureAction();
		}
		// If nothing was pushed, the skill ends at once with white combat text. Otherwise it stays
		// on the stack with red text, and onResume finishes it.
		if (!flag2)
		{
			CombatTextManager.it().triggerCombatTextUp(this.getOwner().getPosition(), 1f, UIColor.whiteColor, 1f, this.getDisplayName());
			this.getOwner().popState(this);
		}
		else
		{
			CombatTextManager.it().triggerCombatTextUp(this.getOwner().getPosition(), 1f, UIColor.redColor, 1f, this.getDisplayName());
		}
		// The effect is negative only when the failure roll happened and a forced action started;
		// a failed roll with no reachable ally still counts as positive.
		eStatusEffectType statusEffectType = (flag && flag2) ? eStatusEffectType.eStatusEffectNegative : eStatusEffectType.eStatusEffectPositive;
		nSMutableDictionary.setObjectforKey(statusEffectType, "statustype");
		if (unitTalentStatModifier != null)
		{
			unitTalentStatModifier.setStatusEffectType(statusEffectType);
		}
	}

	/// <summary>
	/// Runs when a state pushed by this skill returns. attackTarget is tried first: after the
	/// forced move it starts the attack, and after an attack it starts another while the target
	/// lives and attacks remain. Once it pushes nothing, the saved step count is restored and the
	/// skill pops.
	/// </summary>
	public override void onResume()
	{
		base.onResume();
		if (this.attackTarget())
		{
			return;
		}
		UnitSkillMoveST unitSkillMoveST = (UnitSkillMoveST)this.getOwner().getTalent(UnitSkillMoveST.getNameStatic());
		unitSkillMoveST.setStepsRemaining(this.m_stepsRemainingAfterMovement);
		this.setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
		this.getOwner().popState(this);
	}

	public override void onPop()
	{
		base.onPop();
		// Reports the mechanic after the base pop handling, whichever path popped the skill.
		this.onMechanicPerformed();
	}

	public override void onDungeonStateChangedFrom(string stateName)
	{
		// Already idle, or a change away from any state other than player turn, leaves m_state as
		// it is.
		if (this.m_state == UnitSkillCircletOfWrath.eCircletState.eCircletStateIdle)
		{
			return;
		}
		if (stateName != DungeonStatePlayerTurn.getNameStatic())
		{
			return;
		}
		this.m_state = UnitSkillCircletOfWrath.eCircletState.eCircletStateIdle;
	}

	public override bool canBeTriggered()
	{
		// Usable only while CombatManager reports combat.
		return CombatManager.it().getInCombat() && base.canBeTriggered();
	}

	protected override bool isValidTarget(Unit target)
	{
		return true;
	}

	/// <summary>
	/// Moves the owner toward the living, placed ally with the shortest path and attacks it.
	/// Returns true only when a move or attack state was pushed, and false leaves onPush to pop the
	/// skill.
	/// </summary>
	private bool performFailureAction()
	{
		IUnitSkillAttack attackSkill = this.getOwner().getAttackSkill();
		if (attackSkill == null)
		{
			return false;
		}
		UnitSkillMoveST unitSkillMoveST = (UnitSkillMoveST)this.getOwner().getTalent(UnitSkillMoveST.getNameStatic());
		// Saves the real step count, then raises it to at least 8 for the path searches: 3 saved
		// becomes 8, and 10 stays 10.
		this.m_stepsRemainingAfterMovement = unitSkillMoveST.getStepsRemaining();
		if (this.m_stepsRemainingAfterMovement < 8)
		{
			unitSkillMoveST.setStepsRemaining(8);
		}
		// Options are recalculated with the raised step count before any path is generated.
		unitSkillMoveST.calculateOptions();
		// 1000 is the starting bound. Only a strictly shorter path replaces the current pick, so
		// ties keep the earlier unit in group order.
		int num2 = 1000;
		Unit unit = null;
		UnitGroup owner = this.getOwner().getOwner();
		int unitCount = owner.getUnitCount();
		for (int i = 0; i < unitCount; i++)
		{
			Unit unit2 = owner.getUnit(i);
			if (unit2 == this.getOwner() || !unit2.isAlive() || !unit2.isPlaced())
			{
				continue;
			}
			DungeonTile tileFromWorldPosition = Dungeon.it().getTileFromWorldPosition(unit2.getPosition());
			if (tileFromWorldPosition == null)
			{
				continue;
			}
			unitSkillMoveST.generatePathTowardsTarget(tileFromWorldPosition);
			DungeonTileList path = unitSkillMoveST.getPath();
			int count = path.size();
			float dist = VectorMathHelpers.Vector4Distance(unit2.getPosition(), this.getOwner().getPosition());
			// An ally is skipped when it has no path and is more than 1.5 away, or when its path
			// is not shorter than the best so far. An empty path with the ally within 1.5 counts
			// as length 0.
			if ((count == 0 && dist > 1.5f) || count >= num2)
			{
				continue;
			}
			// A non-empty path also needs its front tile within 1.5 of the ally. For example,
			// allies with paths of 5 and 3 give 3, while an ally 1.0 away with an empty path gives
			// 0 and wins.
			if (count > 0)
			{
				float dist2 = VectorMathHelpers.Vector4Distance(unit2.getPosition(), path.front().getPosition());
				if (dist2 > 1.5f)
				{
					continue;
				}
			}
			num2 = count;
			unit = unit2;
		}
		if (unit == null)
		{
			unitSkillMoveST.setStepsRemaining(this.m_stepsRemainingAfterMovement);
			return false;
		}
		this.setTarget(unit);
		// Zero means the ally is already within reach, so the attack starts without a move.
		if (num2 == 0)
		{
			return this.attackTarget();
		}
		StandST standST = (StandST)unit.getStand();
		if (standST == null || standST.getTile() == null)
		{
			return false;
		}
		// Regenerated toward the chosen ally's stand tile, because the move skill still holds the
		// path of the last unit checked in the loop.
		unitSkillMoveST.generatePathTowardsTarget(standST.getTile());
		if (!unitSkillMoveST.hasPath())
		{
			unitSkillMoveST.setStepsRemaining(this.m_stepsRemainingAfterMovement);
			return false;
		}
		int num = unitSkillMoveST.getPath().size();
		// A path shorter than the saved count uses the unit's own steps (saved 4, path 3 gives 4).
		// A longer path keeps the raised steps only if its front tile has friends of the owner's
		// player type adjacent; otherwise the move is abandoned.
		if (num < this.m_stepsRemainingAfterMovement)
		{
			unitSkillMoveST.setStepsRemaining(this.m_stepsRemainingAfterMovement);
		}
		else if (num != 0 && !unitSkillMoveST.getPath().front().hasAdjacentFriendsForPlayer(this.getOwner().getPlayerType()))
		{
			unitSkillMoveST.setStepsRemaining(this.m_stepsRemainingAfterMovement);
			return false;
		}
		// The move is pushed as an override, and onResume runs when it finishes.
		unitSkillMoveST.setActiveMovementOverride();
		this.getOwner().pushState(unitSkillMoveST);
		return true;
	}

	/// <summary>
	/// Starts an attack on the current target at double animation speed and returns true once it is
	/// pushed. Returns false when the target is missing or dead, no attacks remain, or the owner
	/// has no attack skill.
	/// </summary>
	private bool attackTarget()
	{
		if (this.getTarget() == null || !this.getTarget().isAlive())
		{
			return false;
		}
		if (this.getOwner().getAttacksRemaining() == 0)
		{
			return false;
		}
		IUnitSkillAttack attackSkill = this.getOwner().getAttackSkill();
		if (attackSkill == null)
		{
			return false;
		}
		this.getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(this.getOwner(), this.getTarget()));
		attackSkill.setTarget(this.getTarget());
		attackSkill.setAnimationSpeedMultiplier(2f);
		this.getOwner().pushState(attackSkill);
		return true;
	}
}
