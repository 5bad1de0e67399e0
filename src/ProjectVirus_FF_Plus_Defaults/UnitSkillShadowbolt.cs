/*
 * Defines a targeted skill that fires up to three magic bolts: one at the chosen adjacent enemy
 * and one at each unit standing 45 degrees to either side of it, as seen from the caster.
 * Configuration comes from an editor SQL row. convertSQLDictionaryToGameDictionary turns that row
 * into the game dictionary the constructor reads, and getEditorExportDictionary describes the same
 * fields in the same order. At runtime canBeTriggered decides whether the skill can be used, and
 * onPush picks the three targets and charges the attack. Each later animation event strikes one
 * target until the bolt count reaches zero, and then the skill pops itself from the owner's state
 * stack. The once-per-turn mark is set in onPush and cleared when the dungeon enters the power
 * phase.
 */
using System;
using ExtensionMethods;

public class UnitSkillShadowbolt : IUnitSkillWithTarget
{
    /// <summary>
    /// Dice-maths expression, such as "1D6+2", rolled afresh against the owner for every bolt in
    /// onAnimationEvent.
    /// </summary>
    string m_damage;
    string m_animation;
    string m_projectile;
    /// <summary>
    /// Effect played on the owner before each bolt that has a target; an empty configured name
    /// becomes null in the constructor, so later code needs only a null check.
    /// </summary>
    string m_castEffect;

    /// <summary>
    /// Bolts still to fire. onPush sets it to 3, and each animation event decrements it and uses
    /// the new value as the index into m_targetList, so it must never exceed the list length.
    /// </summary>
    int m_boltsRemaining = 0;

	/// <summary>
	/// Slot 0 holds the unit on the +45° side, slot 1 the chosen target and slot 2 the unit on the
	/// -45° side; a null slot fires nothing but still uses up one bolt.
	/// </summary>
	Unit[] m_targetList = new Unit[ (int)(eMaxTargets.eMaxTargets) ];
	
	/// <summary>
	/// When set, canBeTriggered requires an attack left, and onPush uses one attack and all
	/// remaining steps.
	/// </summary>
	bool m_countsAsAttack;
	/// <summary>
	/// When set, m_hasBeenUsedThisTurn blocks reuse until the next power phase.
	/// </summary>
	bool m_oncePerTurn;
	/// <summary>
	/// Set in onPush and cleared only in onDungeonStateChangedTo, so with m_oncePerTurn on, the
	/// skill can be used once between two power phases.
	/// </summary>
	bool m_hasBeenUsedThisTurn;

	public UnitSkillShadowbolt(NSMutableDictionary dict) : base(dict)
    {
        m_damage = (string)(dict.objectForKey("damage"));

        m_animation = (string)(dict.objectForKey("animation"));
        m_projectile = (string)(dict.objectForKey("projectile"));
        m_castEffect = (string)(dict.objectForKey("casteffect"));

        m_boltsRemaining = 0;

        // The converter always stores a number here, defaulting to 0 when the column is missing or
        // blank, so boolValue reads false for unset flags.
        m_countsAsAttack = dict.objectForKey("count_as_attack").boolValue();
        m_oncePerTurn = dict.objectForKey("once_per_turn").boolValue();
        m_hasBeenUsedThisTurn = false;

        // Only adjacent units can be chosen, which matches the hasAdjacentEnemies check in
        // canBeTriggered.
        setTargettingType(eTargettingType.eTargettingAdjacent);

        // The converter always stores at least an empty string under "casteffect", so Length is
        // read on a string; an empty string means no cast effect.
        if (m_castEffect.Length == 0)
        {
            m_castEffect = null;
        }

	}

	// TalentRegistrar
	
	static IUnitTalentRegistrar s_registrar =  new IUnitTalentRegistrar(getNameStatic(), 
                new IUnitTalentCreationFunction(create),
                new EditorExportFunction(getEditorExportDictionary), 
                new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	
	
	/// <summary>
	/// Builds the editor form: five required string fields with pindex 0–4 and three optional
	/// fields with pindex 5–7, each keyed by its pindex as a string. The order must match the
	/// columns p1 to p8 read by convertSQLDictionaryToGameDictionary, so Damage (pindex 0) comes
	/// back as p1 and Once Per turn (pindex 7) as p8; reordering only one side shifts every value.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary root = new NSMutableDictionary();
		root.setObjectforKey( getNameStatic(), "name" );
		
		// i both numbers the fields and keys them, so it keeps counting into the optional section
		// instead of restarting at 0.
		int i = 0;
		
		NSMutableDictionary required = new NSMutableDictionary();
		
		NSMutableDictionary targetDamage = new NSMutableDictionary();
		targetDamage.setObjectforKey( "Damage", "name" );
		targetDamage.setObjectforKey( "Use dice maths: eg 1D6+2", "tooltip" );
		targetDamage.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		targetDamage.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		targetDamage.setObjectforKey( "", "sql" );

		required.setObjectforKey(targetDamage, NSNumber.numberWithInt((int)i).stringValue());
		i++;

		NSMutableDictionary targetEffectName = new NSMutableDictionary();
		targetEffectName.setObjectforKey( "Target effect", "name" );
		targetEffectName.setObjectforKey( "eg 'target'", "tooltip" );
		targetEffectName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		targetEffectName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		targetEffectName.setObjectforKey( "", "sql" );

		required.setObjectforKey(targetEffectName, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		NSMutableDictionary selectedTargetEffectName = new NSMutableDictionary();
		selectedTargetEffectName.setObjectforKey( "Selected target effect", "name" );
		selectedTargetEffectName.setObjectforKey( "eg 'targetbright'", "tooltip" );
		selectedTargetEffectName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		selectedTargetEffectName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		selectedTargetEffectName.setObjectforKey( "", "sql" );

		required.setObjectforKey(selectedTargetEffectName, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		NSMutableDictionary animationName = new NSMutableDictionary();
		animationName.setObjectforKey( "Animation", "name" );
		animationName.setObjectforKey( "", "tooltip" );
		animationName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		animationName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		animationName.setObjectforKey( "", "sql" );

		required.setObjectforKey(animationName, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		NSMutableDictionary projectileName = new NSMutableDictionary();
		projectileName.setObjectforKey( "Projectile", "name" );
		projectileName.setObjectforKey( "", "tooltip" );
		projectileName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		projectileName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		projectileName.setObjectforKey( "", "sql" );
		
		required.setObjectforKey(projectileName, NSNumber.numberWithInt((int)i).stringValue());
		i++;

		root.setObjectforKey(required, "required");
		
		NSMutableDictionary optional = new NSMutableDictionary();
		
		NSMutableDictionary castEffectName = new NSMutableDictionary();
		castEffectName.setObjectforKey( "Cast effect", "name" );
		castEffectName.setObjectforKey( "", "tooltip" );
		castEffectName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		castEffectName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		castEffectName.setObjectforKey( "", "sql" );
		
		optional.setObjectforKey(castEffectName, NSNumber.numberWithInt((int)i).stringValue());
		i++;

		NSMutableDictionary count_as_attackName = new NSMutableDictionary();
		count_as_attackName.setObjectforKey( "Counts as Attack", "name" );
		count_as_attackName.setObjectforKey( "Does this count as an attack (0 movement, -1 attack)", "tooltip" );
		// Integer field. A blank entry becomes 0 in the converter, and the constructor reads it
		// with boolValue, so 0 means off and any nonzero value means on.
		count_as_attackName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldInteger ), "type" );
		count_as_attackName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		count_as_attackName.setObjectforKey( "", "sql" );
		
		optional.setObjectforKey(count_as_attackName, NSNumber.numberWithInt((int)i).stringValue());
		i++;

		NSMutableDictionary once_per_turnName = new NSMutableDictionary();
		once_per_turnName.setObjectforKey( "Once Per turn", "name" );
		once_per_turnName.setObjectforKey( "Can only be used once per turn", "tooltip" );
		once_per_turnName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldInteger ), "type" );
		once_per_turnName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		once_per_turnName.setObjectforKey( "", "sql" );
		
		optional.setObjectforKey(once_per_turnName, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		root.setObjectforKey(optional, "optional");

		return root;
	}


	/// <summary>
	/// Maps an editor row onto named game keys. id is copied when present, and type is read from
	/// the column named by typeIdentifier. Columns p1 to p5 are copied only when present, so a
	/// missing column leaves its key absent. p6 to p8 are always written with defaults, so the
	/// constructor always finds them.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary game = new NSMutableDictionary();
		
		object dbID = sql.objectForKey("id");
		
		if (dbID != null)
		{
			game.setObjectforKey(dbID, "id");
		}
		
		object dbType = sql.objectForKey(typeIdentifier);
		
		if (dbType != null)
		{
			game.setObjectforKey(dbType, "type");
		}
		
		// SQL columns are numbered from 1, while the editor's pindex starts at 0.
		int i = 1;
		
		NSObject targetDamage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(targetDamage != null)
		{
            game.setObjectforKey(targetDamage, "damage");
		}

        i++;
		
		NSObject targetEffectName = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(targetEffectName != null)
		{
			game.setObjectforKey(targetEffectName, "targeteffect");
		}

        i++;
		
		NSObject selectedtargetEffectName = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(selectedtargetEffectName != null)
		{
			game.setObjectforKey(selectedtargetEffectName, "selectedtargeteffect");
		}

        i++;
		
		NSObject animationName = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(animationName != null)
		{
			game.setObjectforKey(animationName, "animation");
		}

        i++;
		
		NSObject projectileName = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(projectileName != null)
		{
			game.setObjectforKey(projectileName, "projectile");
		}

        i++;
		
		NSObject castEffectName = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		// A missing or blank cast effect is stored as an empty string, which the constructor then
		// turns into null.
		if(castEffectName == null || (castEffectName.GetObject() is string && castEffectName.GetObject().Equals("")))
		{
			castEffectName = new NSObject("");
		}

		game.setObjectforKey(castEffectName, "casteffect");
        
        i++;

		NSObject count_as_attackDbEntry = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		// A missing or blank flag becomes the number 0, so the constructor's boolValue yields
		// false instead of reading an empty string.
		if(count_as_attackDbEntry == null || (count_as_attackDbEntry.GetObject() is string && count_as_attackDbEntry.GetObject().Equals("")))
		{
			count_as_attackDbEntry = NSNumber.numberWithFloat(0);
		}
		
		game.setObjectforKey(count_as_attackDbEntry, "count_as_attack");
		
		i++;
		
		NSObject once_per_turnDbEntry = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		if(once_per_turnDbEntry == null || (once_per_turnDbEntry.GetObject() is string && once_per_turnDbEntry.GetObject().Equals("")))
		{
			once_per_turnDbEntry = NSNumber.numberWithFloat(0);
		}
		
		game.setObjectforKey(once_per_turnDbEntry, "once_per_turn");
		
		i++;
		
		return game;
	}
	
	
	
	/// <summary>
	/// Factory handed to s_registrar so that "shadowbolt" entries build this class.
	/// </summary>
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillShadowbolt(dict);
	}
	
	public static string getNameStatic() 
	{
		return "shadowbolt";
	}
	
	public override string targetActionString()
    {
        return "LOC_ACTION_CAST";
    }
	
	public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    
    /// <summary>
    /// Answers true for "shadowbolt" and passes any other name to the base check.
    /// </summary>
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (!typeName.Equals(getNameStatic()))
        {
            return base.IUnitTalentRespondsToIUnitTalent(typeName);
        }
        return true;
    }
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	/// <summary>
	/// Fixed at 100; the effect of each bolt comes from the damage roll and registerMagicAttack in
	/// onAnimationEvent.
	/// </summary>
	public override float getPercentageChanceToHitTarget()
	{
		return 100;
	}
	
    /// <summary>
    /// With m_boltsRemaining at 3 after onPush, the first event decrements it to 2 and strikes slot
    /// 2, the second strikes slot 1 (the chosen target), and the third strikes slot 0 and then pops
    /// the skill. An event that arrives with the count already at 0 only pops the state and reports
    /// the mechanic as performed.
    /// </summary>
    public override void onAnimationEvent(AnimationEvent eventVar)
    {
		if(m_boltsRemaining == 0)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;
		}
							
		m_boltsRemaining--;
		
		
		// Power is spent once, on the last bolt, rather than once per bolt; the amount comes from
		// getManaCostForTalent for this talent's ID.
		if(m_boltsRemaining == 0)
		{
			UnitTalentPowerStore powerStore = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
			
			if (powerStore != null)
			{
				powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
			}
		}
		
		Unit currTarget = (Unit)m_targetList[m_boltsRemaining];
		
		// A slot that is empty, or was cleared because it held a neutral unit, produces no effect,
		// damage or projectile.
		if (currTarget != null)
		{
			if(m_castEffect != null)
			{
				EffectManager.it().triggerTemporaryEffect(m_castEffect, getOwner());
			}
			
			UnitTalentGetHit getHit = currTarget.getGetHitTalent();
			
			// Rolled per bolt, so the three bolts can deal different damage.
			int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damage, DiceRollMode.eDiceRollResult);

			CombatResult result = CombatManager.it().registerMagicAttack(this, getHit, damage);
						
			// With a projectile configured, the combat result travels inside ProjectileData to the
			// projectile manager instead of being applied here; without one, applyAttack applies
			// it at once.
			if(m_projectile != null && m_projectile.Length > 0)
			{
				ProjectileData ourData = new ProjectileData(currTarget.getPosition(), result);
				
                UnityEngine.Vector4 spawnPosition = getOwner().getProjectileNodePosition();
				spawnPosition.z = 0;

				ProjectileManager.it().triggerProjectile(m_projectile, spawnPosition, ourData);
			}
			else
			{							
				CombatManager.it().applyAttack(ref result);
			}
		}

        // Finishing right after the third bolt lets the skill leave the owner's state stack
        // without waiting for a further event.
        if(m_boltsRemaining == 0)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;
		}
    }
	
	/// <summary>
	/// Every condition must hold: enough power for the mana cost, the base checks, at least one
	/// adjacent enemy, an attack left when the skill counts as one, and no earlier use this turn
	/// when once-per-turn is on.
	/// </summary>
	public override bool canBeTriggered()
    {
		return GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())) && base.canBeTriggered() &&            
			getOwner().hasAdjacentEnemies() && 
			(!m_countsAsAttack || getOwner().getAttacksRemaining() > 0) && 
			(!m_oncePerTurn || !m_hasBeenUsedThisTurn);
    }

    public override void startDisplayingOptions()
    {
		// Caches the animation while options are on screen, before onPush requests it.
		getOwner().cacheAnimation(m_animation);
        base.startDisplayingOptions();
    }
    
	public override void onPush()
    {
        base.onPush();
		
		getOwner().requestAnimation(m_animation, false, 1f);

        // Three bolts, one per slot; this must equal eMaxTargets so the indices 2, 1 and 0 stay in
        // range.
        m_boltsRemaining = 3;

		UnityEngine.Vector4 ownerPosition = getOwner().getPosition(); 
		
		UnityEngine.Vector4 toTarget = VectorMathHelpers.Vector4Subtract(getTarget().getPosition(),  getOwner().getPosition()); 
		
		// Rotating the caster-to-target vector by ±0.7853982 rad (45°) about the z axis keeps its
		// length. For a target along +x at distance 1, the two results are about (0.71, 0.71) and
		// (0.71, -0.71), which are then offset by the owner's position to find the side tiles.
		UnityEngine.Vector4 rotationLeft = VectorMathHelpers.Matrix4x4MultiplyVector4(VectorMathHelpers.Matrix4x4MakeRotation( 0.7853982f, 0, 0, 1 ), toTarget);
		UnityEngine.Vector4 rotationRight = VectorMathHelpers.Matrix4x4MultiplyVector4(VectorMathHelpers.Matrix4x4MakeRotation( -0.7853982f, 0, 0, 1 ), toTarget);
		
		// A tile lookup can return null, and the ternaries below turn that into an empty slot.
		DungeonTile leftTile = Dungeon.it().getTileFromWorldPosition(VectorMathHelpers.Vector4Add(rotationRight, ownerPosition) );
		DungeonTile rightTile = Dungeon.it().getTileFromWorldPosition(VectorMathHelpers.Vector4Add(rotationLeft, ownerPosition) );
		
		m_targetList[0] = rightTile != null ? rightTile.getUnit() : null;

		m_targetList[1] = getTarget();
				
		m_targetList[2] = leftTile != null ? leftTile.getUnit() : null;
		
		// Neutral units are removed from all three slots, including the chosen target; the side
		// slots are filtered only for neutral units.
		for(int f = 0;f < (int)(eMaxTargets.eMaxTargets);f++)
		{
			if(m_targetList[f] != null && m_targetList[f].getPlayerType() == ePlayerType.ePlayerNeutral)
			{
				m_targetList[f] = null;
			}
		}
		
		// Charged at push time, before any bolt lands: movement drops to 0 and one attack is used.
		if(m_countsAsAttack)
		{
			getOwner().setStepsRemaining(0);
			getOwner().setAttacksRemaining(getOwner().getAttacksRemaining() - 1);
		}
		
		// Set even when m_oncePerTurn is off, where it has no effect.
		m_hasBeenUsedThisTurn = true;
    }
	
	public override void onDungeonStateChangedTo(string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		
		// Clears the once-per-turn mark each time the power phase begins.
		if(stateName == DungeonStatePowerPhase.getNameStatic())
		{
			m_hasBeenUsedThisTurn = false;
		}
	}

    /// <summary>
    /// Only units the board treats as enemies of the owner can be chosen as the main target.
    /// </summary>
    protected override bool isValidTarget(Unit target)
    {
		return GlobalMembersBoardColourAsset.areEnemies(getOwner().getPlayerType(), target.getPlayerType());
    }

    /// <summary>
    /// Sizes m_targetList and bounds the neutral filter; onPush writes indices 0 to 2, so the value
    /// cannot go below 3.
    /// </summary>
    private enum eMaxTargets
	{
		eMaxTargets = 3
	};
}
