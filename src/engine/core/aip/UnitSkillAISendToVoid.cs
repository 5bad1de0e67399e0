/*
 * Lets an AI unit take its current target off the board and hold it in a void state until it is
 * put back. performMechanic pushes the skill as a state on its owner, and onPush starts the
 * animation. The first animation event removes the target and pushes UnitStateInVoid on it; the
 * second event pops the skill and reports the mechanic done. m_voidUnit and m_desiredRespawnTile
 * record the captured unit and where it should return, and are written to the save dictionary and
 * rebuilt after loading. The target comes back when the dungeon changes to the enemy turn or when
 * the owner dies at heroic difficulty; at other difficulties the owner's death kills it.
 */
using System;
using UnityEngine;
using eAdventureModifier = eDifficulty;

public class UnitSkillAISendToVoid : IUnitSkill
{
	string m_animation;
	string m_disappearEffectName;
	string m_reappearEffectName;
	/// <summary>
	/// False until the first animation event of a use; onPush resets it so that the second event
	/// ends the state instead of capturing again.
	/// </summary>
	bool m_triggered;
	
	/// <summary>
	/// Unit currently held in the void, or null; while it is set, canBeTriggered refuses a second
	/// use.
	/// </summary>
	Unit m_voidUnit;

	/// <summary>
	/// Tile the void unit stood on when it was removed; returnTargetFromVoid may swap it for
	/// another empty tile in the same room.
	/// </summary>
	DungeonTile m_desiredRespawnTile;
	
	public UnitSkillAISendToVoid(NSMutableDictionary dict) : base(dict)
	{
		m_animation = (string)dict.objectForKey("animation");
		m_disappearEffectName = (string)dict.objectForKey("disappeareffect");
		m_reappearEffectName = (string)dict.objectForKey("reappeareffect");
		m_triggered = false;
		
		m_voidUnit = null;
		m_desiredRespawnTile = null;
	}
	
	/// <summary>
	/// Registers the skill's name with its factory, editor export and SQL conversion during static
	/// initialisation, so data naming it can build this class.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary mainDict = new NSMutableDictionary();
		mainDict.setObjectforKey(getNameStatic(), "name");

		// required
		int index = 0;

		// Each required entry's pindex is zero-based, while convertSQLDictionaryToGameDictionary
		// reads columns p1 to p3, so pindex 0 corresponds to p1.
		NSMutableDictionary required = new NSMutableDictionary();
	
		// 0
		NSMutableDictionary required0 = new NSMutableDictionary();
		required0.setObjectforKey("Animation", "name");
		required0.setObjectforKey("animation to play, plays atack if 0", "tooltip");
		required0.setObjectforKey(NSNumber.numberWithInt(2), "type");
		required0.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		required0.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(required0, NSNumber.numberWithInt(index).stringValue());
		++index;	

		// 1
		NSMutableDictionary required1 = new NSMutableDictionary();
		required1.setObjectforKey("Disappear effect", "name");
		required1.setObjectforKey("eg 'void_disappear'", "tooltip");
		required1.setObjectforKey(NSNumber.numberWithInt(2), "type");
		required1.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		required1.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(required1, NSNumber.numberWithInt(index).stringValue());
		++index;	
		
		// 2
		NSMutableDictionary required2 = new NSMutableDictionary();
		required2.setObjectforKey("Reappear effect", "name");
		required2.setObjectforKey("eg 'void_reappear'", "tooltip");
		required2.setObjectforKey(NSNumber.numberWithInt(2), "type");
		required2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
		required2.setObjectforKey(string.Empty, "sql");
		required.setObjectforKey(required2, NSNumber.numberWithInt(index).stringValue());
		++index;	

		mainDict.setObjectforKey(required, "required");
		
		// optional 
		NSMutableDictionary optional = new NSMutableDictionary();
		mainDict.setObjectforKey(optional, "optional");

		return mainDict;
	}
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		// DB namespace
		DictionaryValueItem databaseID = sql.objectForKey("id");
		if(databaseID != null)
			dict.setObjectforKey(databaseID, "id");
		
		// type - the className to load
		DictionaryValueItem typeName = sql.objectForKey(typeIdentifier);
		if(typeName != null)
			dict.setObjectforKey(typeName, "type");
		
		// variables
		int i = 1;
        // Columns are read in order p1 to p3 and renamed to the keys the constructor reads; for
        // example p2 becomes disappeareffect. A missing column leaves its key absent.
        NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (animation != null)
            dict.setObjectforKey(animation, "animation");
		++i;
		NSObject disappear = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (disappear != null)
            dict.setObjectforKey(disappear, "disappeareffect");
		++i;
		NSObject reappear = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", i));
        if (reappear != null)
            dict.setObjectforKey(reappear, "reappeareffect");
		++i;
		
		return dict;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAISendToVoid(dict);
	}	

	public static string getNameStatic()
	{
		return "ai_send_to_void";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	public override bool respondsToIUnitTalent(string typeName)
	{
		if(typeName.Equals(getNameStatic()) == true)
			return true;
		
		return(base.IUnitTalentRespondsToIUnitTalent(typeName));
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
    public override void prepareForSave()
    {
        base.prepareForSave();
		
		// With nothing in the void the stale keys are removed, so postLoadFixup returns at its
		// first check and restores nothing.
		if(m_voidUnit == null)
        {
            getDictionary().removeObjectForKey("voiduniti");
			getDictionary().removeObjectForKey("spawntilex");
			getDictionary().removeObjectForKey("spawntiley");
			return;
        }
        
        // Saves the void unit as its index in the player unit group. The search stops at the
        // match; if no unit matches, index ends equal to the group's unit count, and it stays 0
        // when there is no group.
        int index = 0;
        UnitGroup pug = Dungeon.it().getPlayerUnitGroup();
        if(pug != null)
        {
            for(int iter = pug.getUnitCount(); index < iter; ++index)
            {
                Unit iterUnit = pug.getUnit(index);
                if(iterUnit == m_voidUnit)
                    break;
            }
        }
        
        
        getDictionary().setObjectforKey(NSNumber.numberWithInt(index), "voiduniti");
		// Only the respawn tile's world x and y are kept; postLoadFixup turns them back into a
		// tile.
		getDictionary().setObjectforKey(NSNumber.numberWithFloat(m_desiredRespawnTile.getPosition().x), "spawntilex");
		getDictionary().setObjectforKey(NSNumber.numberWithFloat(m_desiredRespawnTile.getPosition().y), "spawntiley");

    }
    
    public override void postLoadFixup()
    {
        DictionaryValueItem voidIndex = getDictionary().objectForKey("voiduniti");
        if(voidIndex == null)
            return;

        UnitGroup pug = Dungeon.it().getPlayerUnitGroup();
        if(pug == null)
            return;

        // The index is resolved against the player unit group, the same group prepareForSave
        // searched.
        m_voidUnit = pug.getUnit(voidIndex.intValue());
		float dspx = getDictionary().objectForKey("spawntilex").floatValue();
		float dspy = getDictionary().objectForKey("spawntiley").floatValue();
		m_desiredRespawnTile = Dungeon.it().getTileFromWorldPosition(new Vector4(dspx, dspy, 0, 1));		
    }	
	
	public override bool onTap(Vector4 worldPos)
    {
		return false;
	}
	
	public override void calculateOptions() { }
	
	public override void startDisplayingOptions()
	{
		// Plays the configured animation while options are shown; calculateOptions and onTap
		// contribute nothing for this skill.
		getOwner().requestAnimation(m_animation, false, 1.0f);
		base.startDisplayingOptions();
	}
	public override void stopDisplayingOptions()
	{
		base.stopDisplayingOptions();
	}
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// on second animtion event exit state, we're done!
		if(m_triggered == true)
		{
			// perform move then pop the state
			getOwner().popState(this);
            onMechanicPerformed();
			return;		
		}
		
		// call this so disappear effect can start
		m_triggered = true;
		
		
		
		Unit target = getOwner().getTarget();
		StandST targStand = (StandST)target.getStand();
		
		// Taken before removeFromBoard, while the target still stands on it, so the target can
		// return to the tile it left.
		m_desiredRespawnTile = targStand.getTile();
		
		m_voidUnit = target;
        // The effect and the teleport sound play only when a disappear effect name was configured.
        if(m_disappearEffectName != null)
        {
            EffectManager.it().triggerTemporaryEffect(m_disappearEffectName, target.getTransform());
            AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_spell_teleport, eAudioChannel.eAudioChannelCombat, target.getPosition(), false);
        }
		
		// remove from board here, but then just leave in state (through this skill - update functions)
		// default home tile is the old one vacated
		IUnitSkillMove moveSkill = (IUnitSkillMove)target.getTalent(IUnitSkillMove.getNameStatic());
        // Unpins the target's move skill, if it has one, before the target leaves the board.
        if(moveSkill != null)
		    moveSkill.setPinned(false);
		
		
		if(target.isStanding() == false)
			target.standUp();
		target.removeFromBoard();
		
		
		// The void state is pushed on the target, not on the owner; returnTargetFromVoid and
		// onOwnerDeath later pop it by name.
		IUnitState voidState = UnitStateFactory.it().createObject(UnitStateInVoid.getNameStatic());
		target.pushState(voidState);
	}
	
	public override bool canBeTriggered()
	{
		Unit target = getOwner().getTarget();
        
		// Needs a target, no unit already in the void, and the base checks to pass.
		return (target != null && m_voidUnit == null && base.canBeTriggered());
	}	
	
	
    public override void performMechanic()
    {
		getOwner().pushState(this);
	}
	
	
	public override void onOwnerDeath()
	{
        // At heroic difficulty the captured unit is put back on the board. At other difficulties
        // it leaves the void state and is killed through its get-hit talent, if it has one.
        if(Adventure.it().getDifficulty() == eAdventureModifier.eHeroic && m_voidUnit != null)
        {
            returnTargetFromVoid();
        }
        else if(m_voidUnit != null)
        {
            m_voidUnit.popState(UnitStateInVoid.getNameStatic());
            UnitTalentGetHit gh = m_voidUnit.getGetHitTalent();
            if(gh != null)
            {
                gh.killUnit(null, false);
            }
        }
		
		base.onOwnerDeath();
	}

	
	
    public override void onPush()
    {
		base.onPush();

		// Resetting m_triggered here makes the next animation event the one that captures the
		// target.
		getOwner().requestAnimation(m_animation, false, 1.0f);
		
		m_triggered = false;
		
		CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1, getDisplayName());	// display ability name, not effect name	
        
        // frame it up
        if(getOwner().getTarget() != null)
            ELROREL.Camera.getActiveCamera().frameDropgameLocations(getOwner().getPosition(), getOwner().getTarget().getPosition(), 0.5f, 3.0f);
	}	
	
    public override void onDungeonStateChangedTo(string stateName)
    {
        base.onDungeonStateChangedTo(stateName);
		// Nothing happens while no unit is captured.
		if(m_voidUnit == null)
			return;
		
		// In the power phase the void unit's steps are refilled from its movement property; for
		// example, movement 4 gives 4 steps.
		if(m_voidUnit != null && stateName == DungeonStatePowerPhase.getNameStatic())
		{
			// reset its moves since it got removed from board for them.
			m_voidUnit.setStepsRemaining(m_voidUnit.getProperty(eCharacterProperty.eMovement));
			return;
		}
		else if(stateName != DungeonStateEnemyTurn.getNameStatic())
        {
			return;
        }
		
		// Reached only on the enemy turn; every other state returns above.
		returnTargetFromVoid();
	}
	
	private void returnTargetFromVoid()
	{
		
		// If another unit now occupies the respawn tile, a random empty tile from that room
		// replaces it. With none free the occupied tile is kept and the check below returns.
		if(m_desiredRespawnTile != null && m_desiredRespawnTile.getUnit() != null)
		{
			// find new tile in same room
			DungeonTile newDTile = m_desiredRespawnTile.getRoom().getRandomEmptyTile();
			if(newDTile != null)
				m_desiredRespawnTile = newDTile;
		}
		
		// drop it when it's hot
		if(m_desiredRespawnTile == null || m_desiredRespawnTile.getUnit() != null)
			return;
		
		// Reached only with a free tile. When none was free the method returned earlier, leaving
		// the unit in the void with both fields set, so the next enemy turn tries again.
		StandST stand = (StandST)m_voidUnit.getStand();
		stand.placeOnBoard(m_desiredRespawnTile);
		
        if(m_reappearEffectName != null)
        {
            EffectManager.it().triggerTemporaryEffect(m_reappearEffectName, m_voidUnit.getTransform());
            AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_spell_teleport, eAudioChannel.eAudioChannelCombat, m_voidUnit.getPosition(), false);
        }
        
        // Popped after placement and effects; clearing both fields then lets canBeTriggered
        // succeed again.
        m_voidUnit.popState(UnitStateInVoid.getNameStatic());
		
		m_desiredRespawnTile = null;
		m_voidUnit = null;
	}
}
