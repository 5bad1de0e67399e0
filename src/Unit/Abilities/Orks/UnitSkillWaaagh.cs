/*
 * Implements the Waaagh skill, which knocks down player units that fail a dice roll and holds them
 * down until the player turn ends. canBeTriggered checks that some player unit qualifies.
 * performMechanic pushes the skill as a state on its owner, and onPush plays the animation, shows
 * the name and frames the camera. The first animation event rolls for every qualifying unit, and
 * the next one pops the state. Knocked-down units carry this object as a status effect and are
 * kept in m_affectedTargets, which is saved as UIDs and rebuilt on load. clearAffectedTargets
 * releases them on owner death or when the player turn ends.
 */
using System;
using ExtensionMethods;

public class UnitSkillWaaagh : IUnitSkill
{
  /// <summary>
  /// Animation name read from the "animation" key; cached when options are shown and played when
  /// the state is pushed.
  /// </summary>
  private string  m_animation;
	/// <summary>
	/// Two-phase flag: onPush sets it false, and the knock-down pass sets it true so that the
	/// following animation event pops the state instead of rolling again.
	/// </summary>
	private bool		m_completedEvent;
	/// <summary>
	/// Units this skill actually knocked down and tagged with itself as a status effect.
	/// </summary>
	private UnitList m_affectedTargets = new UnitList();

	public UnitSkillWaaagh(NSMutableDictionary dict) : base(dict)
  {
    m_animation       = (string)dict.objectForKey("animation");
    // Marks the effect this skill leaves on its targets as negative.
    setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
  }


  // Unit Talent Registration
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary );

	// Editor - Exporter
	public static NSDictionary getEditorExportDictionary()
	{
		// Editor description: a name, an empty required set and a single optional string
		// parameter, the animation, at pindex 0.
		NSMutableDictionary d = new NSMutableDictionary();

		d.setObjectforKey(getNameStatic(), "name");

		NSInt index = new NSInt(0);
		
		// Required
		{
			NSMutableDictionary required = new NSMutableDictionary();
			
			d.setObjectforKey(required, "required");
		}
		
		// Optional
		{
			NSMutableDictionary optional = new NSMutableDictionary();
			
			// Animation
			{
				NSMutableDictionary animation = new NSMutableDictionary();
				animation.setObjectforKey("Animation",   "name");
				animation.setObjectforKey(string.Empty,           "tooltip");
				animation.setObjectforKey(NSNumber.numberWithInt((int)eExporterEditorType.eExporterString), "type");
				animation.setObjectforKey(NSNumber.numberWithInt(index.value), "pindex");
				animation.setObjectforKey(string.Empty,           "sql");
				
				optional.setObjectforKey(animation, index.value.stringValue());
				++index.value; // index = 0
			}
			
			d.setObjectforKey(optional, "optional");
		}
		
		return d;
	}

	// Editor - Importer
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// Copies id and type through, then reads skill parameters from keys starting at "p1".
		NSMutableDictionary dict = new NSMutableDictionary();
		NSObject temp = null;

		temp = (NSObject)sql.objectForKey("id");
		if (temp != null)
		{
			dict.setObjectforKey(temp, "id");
		}
		temp = (NSObject)sql.objectForKey(typeIdentifier);
		if (temp != null)
		{
			dict.setObjectforKey(temp, "type");
		}

		int current_index = 1;
		
		// Animation
		temp = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", current_index));
    // A missing parameter or an empty string falls back to "attack", so the game dictionary always
    // carries an animation.
    if ( (temp == null) || ((temp.GetObject().GetType() == typeof(string)) && (temp.GetObject().Equals(string.Empty))))
    {
      temp = new NSObject("attack");
    }
		dict.setObjectforKey(temp, "animation");
		++current_index;
		
		
		return dict;
	}
	
  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitSkillWaaagh(dict);
  }

	public static string getNameStatic() { return "waaagh"; }
	public override string getNameIUnitTalent() { return getNameStatic(); }
	/// <summary>
	/// Matches "waaagh" itself, otherwise defers to IUnitTalentRespondsToIUnitTalent.
	/// </summary>
	public override bool respondsToIUnitTalent( string typeName ) { if (typeName.Equals(getNameStatic())) return true; return IUnitTalentRespondsToIUnitTalent(typeName); }

	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override void prepareForSave()
	{
		base.prepareForSave();
		
		// Affected IDs
		if (m_affectedTargets.empty())
		{
			getDictionary().removeObjectForKey("affected");
		}
		else
		{
			NSMutableArray affectedIDs = new NSMutableArray();
			foreach (var i in m_affectedTargets)
			{
				int uid = i.getUID();
				affectedIDs.addObject(NSNumber.numberWithInt(uid));
			}
			getDictionary().setObjectforKey(affectedIDs, "affected");
		}
	}
	/// <summary>
	/// Rebuilds m_affectedTargets from the saved UIDs and re-adds this status effect to each unit;
	/// UIDs with no matching unit in CombatManager are skipped.
	/// </summary>
	public override void postLoadFixup()
	{
		// Affected IDs
		NSMutableArray affectedIDs = (NSMutableArray)getDictionary().objectForKey("affected");
		if(affectedIDs != null)
		{
			foreach(var i in affectedIDs)
			{
				int uid = i.intValue();
				Unit unit = CombatManager.it().getUnitFromUID(uid);
				if(unit != null)
				{
					unit.addStatusEffect(this);
					m_affectedTargets.Add(unit);
				}
			}
		}
	}
	
	// Input
	public override bool onTap( UnityEngine.Vector4 worldPos )
	{
		return false;
	}
	
	// Options
	public override void calculateOptions()
	{
	}

	// Display
	public override void startDisplayingOptions()
	{
    // Caching here lets onPush request the animation as already cached.
    getOwner().cacheAnimation ( m_animation );
		base.startDisplayingOptions();
	}
	
	public override void stopDisplayingOptions()
	{
		base.stopDisplayingOptions();
	}

  // State
  public override void onAnimationEvent(AnimationEvent eventVar)
	{
    // The event after the knock-down pass ends the state.
    if ( m_completedEvent )
    {
      getOwner().popState ( this );
      return;
    }
    // Loop through the player units and knock down the ones that fail to resist.
    UnitGroup playerUnitGroup = Dungeon.it().getPlayerUnitGroup();
    if ( playerUnitGroup == null )
    {
      // With no player group nothing is rolled, but the flag still flips so the next event pops
      // the state.
      m_completedEvent = true;
      return;
    }

    int noOfUnits = playerUnitGroup.getUnitCount();
    for ( int i = 0; i < noOfUnits; ++i )
    {
      Unit unit = playerUnitGroup.getUnit ( i );
      // No point in knocking down a knocked down character. 
      if ( unit.isStanding ( )  == false )
      {
        continue;
      }
      // Only units that appear during the power phase are affected by the Waaagh
      UnitTalentPowerStore powerStore = unit.getPowerStore();	
      // Same eligibility filter as canBeTriggered and onPush: the unit must be standing and have a
      // power store that appears during the power phase.
      if ( powerStore == null || powerStore.getAppearsDuringPowerPhase ( ) == false )
      {
        continue;
      }
      // Resist and ignore otherwise
      int roll = Dungeon.it().rollDice ( 2, 6 );
      // Resist check: a 2D6 roll at or under the unit's metadata level. For example, a level 4
      // unit resists on 2 to 4 (6 of 36 outcomes) and is knocked down on 5 or more.
      if ( roll <= unit.getMetadata().getLevel() )
      {
        CombatTextManager.it().triggerCombatTextUp ( unit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_RESIST") );
      }
      else
      {
        // knockDown can leave the unit standing, so only units that are really down get the text,
        // the status effect and a place in m_affectedTargets.
        unit.knockDown ( false );
        // Unit is still standing, no need to show the Waaagh text
        if ( unit.isStanding ( )  == true )
        {
          continue;
        }
        CombatTextManager.it().triggerCombatTextUp ( unit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName() );
        unit.addStatusEffect ( this );
        m_affectedTargets.Add ( unit );
      }
    }
    m_completedEvent = true;
	}
	

	/// <summary>
	/// True only when the base allows it and at least one player unit passes the eligibility
	/// filter; otherwise the skill has nothing to affect.
	/// </summary>
	public override bool canBeTriggered()
	{
		if (base.canBeTriggered()==false)
			return false;

    UnitGroup playerUnitGroup = Dungeon.it().getPlayerUnitGroup();
    if ( playerUnitGroup == null )
    {
      return false;
    }

    // See if there is anyone to affect with the Waaagh
    int noOfUnits = playerUnitGroup.getUnitCount();
    for ( int i = 0; i < noOfUnits; ++i )
    {
      Unit unit = playerUnitGroup.getUnit ( i );
      // No point in knocking down a knocked down character. 
      if ( unit.isStanding ( )  == false )
      {
        continue;
      }
      // Only units that appear during the power phase are affected by the Waaagh
      UnitTalentPowerStore powerStore = unit.getPowerStore();	
      if ( powerStore != null && powerStore.getAppearsDuringPowerPhase ( ) == true )
      {
        return true;
      }
    }
		
    return false;
	}

	public override void performMechanic()
	{
    // Pushing this as a state runs onPush and routes the owner's animation events to
    // onAnimationEvent.
    getOwner().pushState( this );
	}
	
	// Owner
	public override void onOwnerDeath()
	{
		base.onOwnerDeath();
		// Frees the targets so they don't stay knocked down with this effect once the owner is
		// dead.
		clearAffectedTargets();
	}
	
	// Event
	public override void onDungeonStateChangedFrom(string stateName)
	{
		base.onDungeonStateChangedFrom(stateName);
		
		// Targets are released only when the dungeon leaves the player turn, so the knock-down
		// lasts through that turn.
		if (stateName != DungeonStatePlayerTurn.getNameStatic())
		{
			return;
		}
		
		clearAffectedTargets();
	}
	
	public override void onPush()
	{
		base.onPush();
    // Use cached animation
    getOwner().requestAnimation( m_animation, false, 1.0f );

    // Resets the phase flag so each push gets exactly one knock-down pass.
    m_completedEvent = false;

		CombatTextManager.it().triggerCombatText(getOwner().getPosition(), new UnityEngine.Vector4(0, 0, 0, 0), UIColor.redColor, 1.0f, getDisplayName());
    
		// Calculate a box around the affected characters and centre the camera
		UnityEngine.Vector2 minPos = getOwner().getPosition();
		UnityEngine.Vector2 maxPos = minPos;
		
    UnitGroup playerUnitGroup = Dungeon.it().getPlayerUnitGroup();
    if ( playerUnitGroup == null )
    {
      // Without a player group the camera is not reframed.
      return;
    }
    int noOfUnits = playerUnitGroup.getUnitCount();
    for ( int i = 0; i < noOfUnits; ++i )
    {
      Unit unit = playerUnitGroup.getUnit ( i );
      // No point in knocking down a knocked down character.
      if ( unit.isStanding ( ) == false )
      {
        continue;
      }
      // Only units that appear during the power phase are affected by the Waaagh
      UnitTalentPowerStore powerStore = unit.getPowerStore();	
      if ( powerStore == null || powerStore.getAppearsDuringPowerPhase ( ) == false )
      {
        continue;
      }
			UnityEngine.Vector4 unitPos = unit.getPosition();
			
			float dist = VectorMathHelpers.Vector4Distance( getOwner().getPosition(), unitPos );
			if ( dist > 8 )
			{
				continue;
			}
			
			
			if ( unitPos.x < minPos.x )
			{
				minPos.x = unitPos.x;
			}
			else if ( unitPos.x > maxPos.x )
			{
				maxPos.x = unitPos.x;
			}
			if ( unitPos.y < minPos.y )
			{
				minPos.y = unitPos.y;
			}
			else if ( unitPos.y > maxPos.y )
			{
				maxPos.y = unitPos.y;
			}			
		}
		// Frame within our screen space		
		ELROREL.Camera.getActiveCamera().frameDropgameLocations(minPos, maxPos, 0.5f, 3.0f);
	}
	
  // Properties
	public override int getPropertyModifier(eCharacterProperty property)
	{
		// Returns -1000 for movement, attacks and ranged attacks and 0 for every other property;
		// this object is the status effect added to each knocked-down unit.
		switch(property)
		{
			case eCharacterProperty.eMovement:
      case eCharacterProperty.eAttacks:
      case eCharacterProperty.eRangedAttacks:
				return -1000;
		}
		return 0;
	}

	public void clearAffectedTargets()
	{	
		// Removes this effect from each target and stands it back up unless its wounds are 0, then
		// empties the list, so a second call does nothing.
		foreach(var i in m_affectedTargets)
		{
      i.removeStatusEffect(this);
			if ( i.getWounds ( ) != 0 ) // there is an odd condition that if the skill kills, the unit stays knocked down
			{
				i.standUp();
			}
		}
		m_affectedTargets.clear();
	}
	
}
