/*
 * Configures, builds and runs an AI skill that strikes the whole player group at once. The static
 * registrar hands the name, factory, editor schema and SQL converter to the talent system. The
 * editor schema and the converter list the seven parameters in the same order, and the constructor
 * reads them back by key. At runtime onPush plays the animation, frames the camera and rolls a
 * resist for each enemy slot into m_effected. onAnimationEvent then runs twice: once to apply
 * damage, talents and effects to each affected unit, and once more to pop the state and report the
 * mechanic.
 */
using UnityEngine;

public class UnitSkillAIGroupEffect : IUnitSkillAI
{
	///////////////////////////////////////////////////////////
	// registration
	///////////////////////////////////////////////////////////
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	
	/// <summary>
	/// Builds the editor schema: a "name" plus a "required" dictionary whose entries are keyed
	/// "0".."6", each carrying a display name, tooltip, value type and pindex.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary returnDictionary = new NSMutableDictionary();
		
		returnDictionary.setObjectforKey(getNameStatic(), "name");
		
		// curKey is both the entry's key and its pindex, so the entries must stay in the same
		// order as the p-columns read by convertSQLDictionaryToGameDictionary.
		int curKey = 0;
		NSMutableDictionary propertyDictionary = new NSMutableDictionary();
		
		// resist roll
		NSMutableDictionary tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Resist roll", "name");
		tmpDict.setObjectforKey("dicemaths on target", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeString), "type");
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// resist required
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Resist roll required", "name");
		tmpDict.setObjectforKey(string.Empty, "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");	
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// animation
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Animation", "name");
		tmpDict.setObjectforKey("animation to play, plays atack if 0", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeString), "type");	
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// damage
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("Damage", "name");
		tmpDict.setObjectforKey("damage string in Dice Maths", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeString), "type");	
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// applied talent ID
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("applied talent", "name");
		tmpDict.setObjectforKey("damage string in Dice Maths", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");	
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// applied talent duration
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("duration", "name");
		tmpDict.setObjectforKey("of applied talent", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeInt), "type");	
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		// target effect
		tmpDict = new NSMutableDictionary();
		tmpDict.setObjectforKey("target effect", "name");
		tmpDict.setObjectforKey("of applied talent", "tooltip");
		tmpDict.setObjectforKey(NSNumber.numberWithInt((int)DictionaryValueType.DictionaryValueTypeString), "type");	
		tmpDict.setObjectforKey(NSNumber.numberWithInt(curKey), "pindex");
		tmpDict.setObjectforKey(string.Empty, "sql");
		propertyDictionary.setObjectforKey(tmpDict, NSNumber.numberWithInt(curKey).stringValue());
		curKey++;
		
		returnDictionary.setObjectforKey(propertyDictionary, "required");
		
		return returnDictionary;
	}
	
	/// <summary>
	/// Copies id and the type column, then maps columns p1..p7 in order to resistroll,
	/// resistrequired, animation, damage, appliedtalent, duration and effect; a null column leaves
	/// its key out of the result.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		
		object idProperty = sql.objectForKey("id");
		if (idProperty != null)
		{
			dictionary.setObjectforKey(idProperty, "id");
		}
		
		object typeProperty = sql.objectForKey(typeIdentifier);
		if (typeProperty != null)
		{
			dictionary.setObjectforKey(typeProperty, "type");
		}
		
		// i starts at 1 because the first schema entry (pindex 0) is stored in column p1.
		int i = 1;
		NSObject property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "resistroll");
		}
		i++;
		
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "resistrequired");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "animation");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "damage");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "appliedtalent");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "duration");
		}
		i++;
		
		property = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i",i) );
		if (property != null)
		{
			dictionary.setObjectforKey(property, "effect");
		}
		i++;
		
		return dictionary;
	}
	
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		return new UnitSkillAIGroupEffect(dict);
	}
	
	public static string getNameStatic()
	{
		return "ai_group_effect";
	}
	
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	/// <summary>
	/// Matches this skill's own name first, then defers to the base chain so that queries for
	/// parent talent types still succeed.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
		if ( typeName.Equals( getNameStatic() ) )
		   return true;
		return IUnitTalentRespondsToIUnitTalent(typeName);
	}
	
	///////////////////////////////////////////////////////////
	// constructor destructor
	///////////////////////////////////////////////////////////
	public UnitSkillAIGroupEffect(NSMutableDictionary dict): base(dict)
	{
		// Reads every key produced by the converter; the resist roll and damage stay as dice-maths
		// strings and are evaluated only at use time.
		m_resistRoll = (string)dict.objectForKey("resistroll");
		
		m_resistRollRequired = dict.objectForKey("resistrequired").intValue();
		m_animation = (string)dict.objectForKey("animation");
		// A blank animation name falls back to "attack".
		if ( m_animation.Equals(string.Empty))
			m_animation = "attack";
		m_damage = (string)dict.objectForKey("damage");
		m_appliedTalentID = dict.objectForKey("appliedtalent").intValue();
		m_duration = dict.objectForKey("duration").intValue();
		m_targetEffect = (string)dict.objectForKey("effect");
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	///////////////////////////////////////////////////////////
	//
	///////////////////////////////////////////////////////////
	
	public override void startDisplayingOptions()
	{
		// Caches the animation here so it is ready before onPush requests it.
		getOwner().cacheAnimation(m_animation);
		
		base.startDisplayingOptions();
	}
	
	///////////////////////////////////////////////////////////
	//
	///////////////////////////////////////////////////////////
	public override void onAnimationEvent(AnimationEvent eventVar)
	{		
		// The first call, with the transfer not yet complete, applies the effects and sets the
		// flag; the next call, from the custom animation callback, pops this state and reports the
		// mechanic.
		if ( getCompletedTransfer() )
		{
			// triggered from custom animation callback
			// handle 'submitted' damage
			getOwner().popState(this);
			onMechanicPerformed();
		}
		else
		{
			UnitGroup enemyGroup = Dungeon.it().getPlayerUnitGroup();
			// Without a player group nothing is applied, but the flag is still set so the next
			// event can pop the state.
			if ( enemyGroup == null )
			{
				// fail safe
				setCompletedTransfer(true);
				return;
			}
			
			int numberOfEnemyUnits = enemyGroup.getUnitCount();
			// Index i must match the index used when onPush filled m_effected, so the group order
			// has to stay the same between push and this event.
			for ( int i = 0; i < numberOfEnemyUnits; i++ )
			{
				Unit enemyUnit = enemyGroup.getUnit(i);
				if ( !enemyUnit.isAlive() || !enemyUnit.isPlaced() )
					continue;
				// A false flag means the resist roll succeeded in onPush; those units only show
				// the localised resist text.
				if ( !m_effected[i])
				{
					// not effected by attack
					CombatTextManager.it().triggerCombatTextUp( enemyUnit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_RESIST") );
				}
				else
				{
					// process attack on this guy
					int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_damage);
					// Damage is rolled separately for each unit from the owner's stats, and a
					// result below 1 skips the attack entirely.
					if ( damage >= 1 )
					{
						// apply the damage
						CombatResult result = CombatManager.it().registerMagicAttack(this, enemyUnit.getGetHitTalent(), damage);
						CombatManager.it().applyAttack(ref result);
					}
					
					// also apply the talent
		    		if ( m_appliedTalentID > 0 )
		    		{
		    			NSDictionary talentDictionary = TalentManager.it().getDictionaryForTalentWithID(m_appliedTalentID);
						// Deep-copies the template dictionary so that each target's talent
						// instance can change its own dictionary without affecting the shared
						// template or other targets.
						NSMutableDictionary mutableTalentDictionary = talentDictionary.copyMutableDeep();
						IUnitTalent tmpTalent = UnitTalentFactory.it().createObject(mutableTalentDictionary);
						// Added as temporary, with m_duration counted against the player-turn
						// state.
						tmpTalent.addToUnitTemporary(enemyUnit, DungeonStatePlayerTurn.getNameStatic(), m_duration);
						// Only stat-modifier talents need triggerEffects to be called explicitly
						// after they are added.
						if ( UnitTalentStatModifier.getNameStatic().Equals( tmpTalent.getNameIUnitTalent() ) )
						{
							UnitTalentStatModifier statModTalent = (UnitTalentStatModifier)tmpTalent;
							statModTalent.triggerEffects();
						}						
					}
					
					// trigger target effect
					if ( m_targetEffect != null && m_targetEffect.Length > 0 )
					  EffectManager.it().triggerTemporaryEffect(m_targetEffect, enemyUnit);
				}
			}
			
			// Marks the first pass as done, so the next animation event takes the pop branch.
			setCompletedTransfer(true);
		}
	}
	
	///////////////////////////////////////////////////////////
	//
	///////////////////////////////////////////////////////////
	public override void onPush()
	{
		base.onPush();
		// Requests the animation first, so the later animation events that drive onAnimationEvent
		// can arrive.
		getOwner().requestAnimation(m_animation, false, 1.0f);
		
		CombatTextManager.it().triggerCombatTextUp( getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName() );
		
		Vector4 endPoint = new Vector4();
		// Tracks the living, placed enemy farthest from the owner, so the camera can frame the
		// owner together with that enemy.
		float maxDistEndPoint = 0;
		UnitGroup enemyGroup = Dungeon.it().getPlayerUnitGroup();
		int numberOfEnemyUnits = enemyGroup.getUnitCount();
		for ( int i = 0; i < numberOfEnemyUnits; i++ )
		{
			Unit enemyUnit = enemyGroup.getUnit(i);
			Vector4 enemyPos = enemyUnit.getPosition();
			float distance = VectorMathHelpers.Vector4Distance( getOwner().getPosition() , enemyPos);
			if ( enemyUnit.isAlive() && enemyUnit.isPlaced() &&  distance > maxDistEndPoint )
			{
				maxDistEndPoint = distance;
				endPoint = enemyPos;
			}

			// setup effectied
			int roll = DiceMaths.it().getResultFromStringForUnit(enemyUnit, m_resistRoll);
			// The resist is rolled with the enemy unit as context; a roll below the requirement
			// means the unit is hit. For example, with a requirement of 10, a roll of 7 sets true
			// and a roll of 12 sets false. Dead or unplaced units are rolled too, but
			// onAnimationEvent skips them.
			if ( roll < m_resistRollRequired )
			{
				// unit is in group
				m_effected[i] = true;
			}
			else
			{
				m_effected[i] = false;
			}
		}
		
		// Stays zero, and the camera is left alone, when no living, placed enemy is at a positive
		// distance.
		if ( maxDistEndPoint > 0 )
			ELROREL.Camera.getActiveCamera().frameDropgameLocations( (Vector2)getOwner().getPosition(), (Vector2)endPoint, 0.5f, 3.0f );
	}

	string m_damage;
	string m_resistRoll;
	string m_animation;
	string m_targetEffect;
	int m_resistRollRequired;
	int m_appliedTalentID;
	int m_duration;
	/// <summary>
	/// One hit flag per player-group slot, written in onPush and read in onAnimationEvent; it is
	/// sized for four slots.
	/// </summary>
	bool[] m_effected = new bool[4];
}
