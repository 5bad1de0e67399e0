/*
 * Defines a line-of-sight skill that tries to put one unit to sleep. It does this either by
 * attaching a configured talent or, for AI-controlled targets, by adding a temporary stun. The
 * editor schema from getEditorExportDictionary and the column mapping in
 * convertSQLDictionaryToGameDictionary share one field order, and the constructor reads the
 * resulting game dictionary. canBeTriggered allows use when power is sufficient and some visible
 * unit passes isValidTarget, and onPush starts the animation and resets m_triggered. The first
 * animation event spends power and settles a resistance roll on the target; the next event pops
 * the skill from the owner's state stack.
 */
using System;
using UnityEngine;
using ExtensionMethods;

public class UnitSkillSleep : IUnitSkillWithTarget
{
    string m_animation;

    /// <summary>
    /// Dice-maths expression rolled against the target, not the caster, and compared with
    /// m_hitRollRequired.
    /// </summary>
    string m_hitRoll;
    string m_sleepEffectName;
    
    /// <summary>
    /// Minimum roll for the sleep to take hold. With hitroll "1D6" and a value of 4, a roll of 3 is
    /// resisted and a roll of 4 or more succeeds.
    /// </summary>
    int m_hitRollRequired;
    /// <summary>
    /// A value above 0 makes the skill attach this talent; 0 or less falls back to the AI stun.
    /// isValidTarget also uses it to reject units that already carry the talent.
    /// </summary>
    int m_appliedTalentID;

    /// <summary>
    /// Set from an integer compared with 0, so any nonzero configured value allows that side.
    /// </summary>
    bool m_castOnFriends;
    bool m_castOnEnemies;

    /// <summary>
    /// Stays false until the first animation event of a cast applies the effect, and the next event
    /// then ends the cast; onPush resets it.
    /// </summary>
    bool m_triggered = false;

	public UnitSkillSleep(NSMutableDictionary dict) : base(dict)
    {
        m_animation = (string)dict.objectForKey("animation");

        m_hitRoll = (string)dict.objectForKey("hitroll");
        m_sleepEffectName = (string)dict.objectForKey("sleep_effect");
        m_hitRollRequired = dict.objectForKey("hitrollrequired").intValue();
        m_appliedTalentID = dict.objectForKey("appliedtalentid").intValue();

        m_castOnFriends = dict.objectForKey("friends").intValue() != 0;
        m_castOnEnemies = dict.objectForKey("enemies").intValue() != 0;

        m_triggered = false;

        // Targets are chosen by line of sight, and canBeTriggered scans the owner's list of
        // visible units for the same reason.
        setTargettingType(eTargettingType.eTargettingLos);
	}

	// TalentRegistrar
	static IUnitTalentRegistrar s_registrar =  new IUnitTalentRegistrar(getNameStatic(),
                new IUnitTalentCreationFunction(create),
                new EditorExportFunction(getEditorExportDictionary), 
                new EditorImportFunction(convertSQLDictionaryToGameDictionary));

	/// <summary>
	/// Required fields take pindex 0 to 7 and the optional sleep effect takes 8. The order must
	/// match the columns p1 to p9 in convertSQLDictionaryToGameDictionary, so Target effect returns
	/// as p1 and Sleep Effect Name as p9.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary root = new NSMutableDictionary();
		root.setObjectforKey( getNameStatic(), "name" );
		
		int i = 0;
		
		NSMutableDictionary required = new NSMutableDictionary();
		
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
		
		NSMutableDictionary hitroll = new NSMutableDictionary();
		hitroll.setObjectforKey( "Hit roll", "name" );
		hitroll.setObjectforKey( "Dice maths on target", "tooltip" );
		hitroll.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		hitroll.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		hitroll.setObjectforKey( "", "sql" );

		required.setObjectforKey(hitroll, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		NSMutableDictionary hitrollrequired = new NSMutableDictionary();
		hitrollrequired.setObjectforKey( "Hit roll required", "name" );
		hitrollrequired.setObjectforKey( "int", "tooltip" );
		hitrollrequired.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldInteger ), "type" );
		hitrollrequired.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		hitrollrequired.setObjectforKey( "", "sql" );

		required.setObjectforKey(hitrollrequired, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		NSMutableDictionary appliedtalentid = new NSMutableDictionary();
		appliedtalentid.setObjectforKey( "Applied talent ID", "name" );
		appliedtalentid.setObjectforKey( "int", "tooltip" );
		appliedtalentid.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldInteger ), "type" );
		appliedtalentid.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		appliedtalentid.setObjectforKey( "", "sql" );

		required.setObjectforKey(appliedtalentid, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		// The tooltip asks for 0 or 1, but the constructor treats any nonzero value as on.
		NSMutableDictionary friends = new NSMutableDictionary();
		friends.setObjectforKey( "Cast on friends", "name" );
		friends.setObjectforKey( "0 or 1", "tooltip" );
		friends.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldInteger ), "type" );
		friends.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		friends.setObjectforKey( "", "sql" );

		required.setObjectforKey(friends, NSNumber.numberWithInt((int)i).stringValue());
		i++;
		
		NSMutableDictionary enemies = new NSMutableDictionary();
		enemies.setObjectforKey( "Cast on enemies", "name" );
		enemies.setObjectforKey( "0 or 1", "tooltip" );
		enemies.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldInteger ), "type" );
		enemies.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		enemies.setObjectforKey( "", "sql" );

		required.setObjectforKey(enemies, NSNumber.numberWithInt((int)i).stringValue());
		i++;


		root.setObjectforKey(required, "required");
		
		
		NSMutableDictionary optional = new NSMutableDictionary();
		
		// Optional. When it is absent, the converter leaves "sleep_effect" out, the field reads as
		// null, and onAnimationEvent skips both the visual effect and the sound.
		NSMutableDictionary sleepEffectName = new NSMutableDictionary();
		sleepEffectName.setObjectforKey( "Sleep Effect Name", "name" );
		sleepEffectName.setObjectforKey( "eg 'sleep'", "tooltip" );
		sleepEffectName.setObjectforKey( NSNumber.numberWithInt( (int)eEditorField.eEditorFieldString ), "type" );
		sleepEffectName.setObjectforKey( NSNumber.numberWithInt((int)i), "pindex" );
		sleepEffectName.setObjectforKey( "", "sql" );
		
		optional.setObjectforKey(sleepEffectName, NSNumber.numberWithInt((int)i).stringValue());
		i++;


		root.setObjectforKey(optional, "optional");
		
		return root;
	}


	/// <summary>
	/// Copies id, the type from the column named by typeIdentifier, and columns p1 to p9 onto named
	/// keys. Each value is copied only when present and none gets a default value, so an absent
	/// column leaves its key missing.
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
		
		NSObject hitroll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(hitroll != null)
		{
			game.setObjectforKey(hitroll, "hitroll");
		}

        i++;
		
		NSObject hitrollrequired = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(hitrollrequired != null)
		{
			game.setObjectforKey(hitrollrequired, "hitrollrequired");
		}

        i++;
		
		NSObject appliedtalentid = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(appliedtalentid != null)
		{
			game.setObjectforKey(appliedtalentid, "appliedtalentid");
		}

        i++;
		
		NSObject friends = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(friends != null)
		{
			game.setObjectforKey(friends, "friends");
		}

        i++;
		
		NSObject enemies = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(enemies != null)
		{
			game.setObjectforKey(enemies, "enemies");
		}

        i++;
		
		NSObject sleepEffectName = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i) );
		
		if(sleepEffectName != null)
		{
			game.setObjectforKey(sleepEffectName, "sleep_effect");
		}

        i++;

		return game;
	}
	
	/// <summary>
	/// Factory handed to s_registrar so that "sleep" entries build this class.
	/// </summary>
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillSleep(dict);
	}
	
	public static string getNameStatic() 
	{
		return "sleep";
	}
	
	public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
    
    /// <summary>
    /// Answers true for "sleep" and passes any other name to the base check.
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
    /// Fixed at 100; whether the sleep lands is decided by the hit roll in onAnimationEvent.
    /// </summary>
    public override float getPercentageChanceToHitTarget()
    {
        return 100;
    }
	
    /// <summary>
    /// Gets called when an animation event is triggered.
    /// Here we use it to apply the sleep.
    /// </summary>
    public override void onAnimationEvent(AnimationEvent eventVar)
    {
		// The second and any later event end the cast: the skill leaves the owner's state stack
		// and reports the mechanic as performed.
		if(m_triggered)
		{
			getOwner().popState(this);
            onMechanicPerformed();
			return;
		}
		
		m_triggered = true;
		
		// Power is spent before the roll, so a resisted cast still costs its mana.
		UnitTalentPowerStore powerStore = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());
		
		if (powerStore != null)
		{
			powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
		}
		
		int hitRoll = DiceMaths.it().getResultFromStringForUnit(getTarget(), m_hitRoll, DiceRollMode.eDiceRollResult);
		
		// On a resist, LOC_RESIST text appears over the target and the method returns early.
		// m_triggered is already true, so the next event still closes the cast.
		if(hitRoll < m_hitRollRequired)
		{
			CombatTextManager.it().triggerCombatTextUp(getTarget().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_RESIST"));
			return;
		}
		
		// The sound plays only when a sleep effect is configured.
		if(m_sleepEffectName != null)
		{
			EffectManager.it().triggerTemporaryEffect(m_sleepEffectName, getTarget().getTransform());
			AudioManager.it().playSFXAtPosition( GlobalMembersMetaGameEnums.s_spell_sleep, eAudioChannel.eAudioChannelCombat, getTarget().getPosition(), false );
		}
			
		// A positive ID attaches the configured talent. Otherwise only a target whose owner has an
		// AI controller gets a stun tied to the power phase with a count of 1, and any other
		// target receives only the combat text.
		if(m_appliedTalentID > 0)
		{		
			GlobalMembersDungeonHelper.createAndAddTalentToUnit(getTarget(), m_appliedTalentID);
		}
		else
		{
			if(getTarget().getOwner().getAIController() != null)
			{
				GlobalMembersDungeonHelper.createAndAddAIStunTalentToUnitTemporary(getTarget(), DungeonStatePowerPhase.getNameStatic(), 1);
			}
		}

		// The success text shows the skill's display name over the target.
		CombatTextManager.it().triggerCombatTextUp(getTarget().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName() );
    }
	
	/// <summary>
	/// Returns true as soon as one visible unit passes isValidTarget; if both friends and enemies
	/// are 0, no unit can pass.
	/// </summary>
	public override bool canBeTriggered()
    {
		if (!base.canBeTriggered() || !GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())))
        {
            return false;   
        }

        UnitList ourList = new UnitList();
        getOwner().getListOfVisibleUnits(ourList);

        foreach(Unit currUnit in ourList)
        {
			if(isValidTarget(currUnit))
			{
				return true;
			}
        }
		
        return false;
	}
	
	public override void onPush()
    {
        base.onPush();
		
		getOwner().requestAnimation(m_animation, false, 1f);		
		
        // Reset on every cast so that the first animation event applies the effect again.
        m_triggered = false;
    }

    /// <summary>
    /// The checks run in order. A target that already carries the applied talent is rejected. With
    /// no applied talent, an AI-controlled target that is not standing is rejected. After that, the
    /// target passes if it is an enemy and enemies are allowed, or a friend and friends are
    /// allowed.
    /// </summary>
    protected override bool isValidTarget(Unit target)
    {
		// Keeps the same applied talent from being added twice to one unit.
		if (m_appliedTalentID != 0 && target.getTalentWithID(m_appliedTalentID) != null)
		{
			return false;
		}

        if (m_appliedTalentID == 0 &&
            target.getOwner().getAIController() != null && !target.isStanding())
        {
            return false;
        }

		if(m_castOnEnemies && GlobalMembersBoardColourAsset.areEnemies(getOwner().getPlayerType(), target.getPlayerType()))
		{
			return true;
		}
		
		if(m_castOnFriends && GlobalMembersBoardColourAsset.areFriends(getOwner().getPlayerType(), target.getPlayerType()))
		{
			return true;
		}
		
		return false;
    }
}
