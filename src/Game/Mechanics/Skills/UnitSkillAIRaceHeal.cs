/*
 * Lets a unit heal every damaged, placed unit of one race in AI-owned groups, with the work driven
 * through the owner's state stack and animation events. performMechanic pushes the skill as a
 * state, and onPush plays the configured animation and shows the skill name as combat text. The
 * first animation event rolls the heal once and applies it; the next one pops the state and
 * reports the mechanic as performed. canBeTriggered uses the same group, race, alive, placed and
 * wounds filter as the heal loop and succeeds on the first match. The SQL conversion maps p1 to
 * heal, p2 to raceid and p3 to animation.
 */
using System;
using UnityEngine;

/// <summary>
/// Heals every wounded AI unit of the target race
/// </summary>
public class UnitSkillAIRaceHeal : IUnitSkill
{
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));


	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	public override bool respondsToIUnitTalent( string typeName )
	{
		if( typeName.Equals( getNameStatic() ) )
		{
			return true;
		}
		return IUnitTalentRespondsToIUnitTalent( typeName );
	}
	
public UnitSkillAIRaceHeal(NSMutableDictionary dict) : base(dict)
	{
		m_healAmount = (string) dict.objectForKey( "heal" );
		// raceid arrives as a wrapped integer and is cast directly to WQRace.
		m_targetRace = (WQRace) ((NSObject) dict.objectForKey( "raceid" )).intValue() ;
		m_completedTransfer = false;
		
		m_animation = (string) dict.objectForKey( "animation" );
		// An empty animation name falls back to "attack"; the stored value must not be null, or
		// Equals cannot be called on it.
		if ( m_animation.Equals( string.Empty ) )
		{
			m_animation = "attack";
		}
		
	}
	
	private string m_healAmount;
	private WQRace m_targetRace;
	
	private string m_animation;
	/// <summary>
	/// False from onPush until the heal has been applied; the next animation event then ends the
	/// state.
	/// </summary>
	private bool m_completedTransfer;
	
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary ed_data = new NSMutableDictionary();
		ed_data.setObjectforKey( getNameStatic(), "name" );
		
		int i = 0;
		NSMutableDictionary req = new NSMutableDictionary();
	
		NSMutableDictionary req0 = new NSMutableDictionary();
		req0.setObjectforKey( "Heal amount", "name" );
		req0.setObjectforKey( "dice maths on self", "tooltip" );
		req0.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req0.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req0.setObjectforKey( "", "sql" );
		req.setObjectforKey( req0, NSNumber.numberWithInt( i ).stringValue() );
		i++;
	
		NSMutableDictionary req1 = new NSMutableDictionary();
		req1.setObjectforKey( "Target Race", "name" );
		req1.setObjectforKey( "Race ID", "tooltip" );
		req1.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
		req1.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req1.setObjectforKey( "", "sql" );
		req.setObjectforKey( req1, NSNumber.numberWithInt( i ).stringValue() );
		i++;
	
		ed_data.setObjectforKey( req, "required" );
	
		NSMutableDictionary opt = new NSMutableDictionary();
	
		NSMutableDictionary opt0 = new NSMutableDictionary();
		opt0.setObjectforKey( "Animation", "name" );
		opt0.setObjectforKey( "animation to play, plays atack if 0", "tooltip" );
		opt0.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		// The optional Animation takes pindex 2, continuing the counter after the two required
		// entries, and is read from column p3.
		opt0.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		opt0.setObjectforKey( "", "sql" );
		opt.setObjectforKey( opt0, NSNumber.numberWithInt( i ).stringValue() );
		i++;
	
		ed_data.setObjectforKey( opt, "optional" );
	
		return ed_data;
	}
	
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary d = new NSMutableDictionary();
	
		object o_id = sql.objectForKey( "id" );
		if( o_id != null )
		{
			d.setObjectforKey( o_id, "id" );
		}
	
		object o_name = sql.objectForKey( typeIdentifier );
		if( o_name != null )
		{
			d.setObjectforKey( o_name, "type" );
		}
	
		int c = 1;
	
		NSObject nsobject_HealAmount = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_HealAmount != null)
		{
			d.setObjectforKey( nsobject_HealAmount, "heal");
		}
		c++;


		NSObject nsobject_Target = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_Target != null)
		{
			d.setObjectforKey( nsobject_Target, "raceid");
		}
		c++;
	
		NSObject nsobject_Anim = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		// A missing column and an empty string both become an NSObject holding an empty string, so
		// the animation key is always written.
		if (nsobject_Anim == null || (typeof(string).IsInstanceOfType(nsobject_Anim.GetObject())  && nsobject_Anim.GetObject().Equals(string.Empty)))
		{
			nsobject_Anim = new NSObject(string.Empty);
		}
		
		d.setObjectforKey( nsobject_Anim, "animation");
		c++;
	
		return d;
	}
	
	public static IUnitTalent create( NSMutableDictionary dict )
	{
		return new UnitSkillAIRaceHeal( dict );
	}
	public override void Dispose()
	{
		base.Dispose();
	}
			
	public static string getNameStatic() { return "ai_heal_race"; }
	
	public override bool onTap(Vector4 worldPos) 
	{
		return false;
	}
	public override void calculateOptions()
	{
	}
	
	public override void startDisplayingOptions()
	{
		// The animation is also requested here, with the same arguments as in onPush.
		getOwner().requestAnimation( m_animation, false, 1.0f );
		
		base.startDisplayingOptions();
	}
	public override void stopDisplayingOptions()
	{
		base.stopDisplayingOptions();
	}
	public override void onAnimationEvent( AnimationEvent eventVar )
	{
		// On the event after the heal, the state is left before completion is reported.
		if(m_completedTransfer)
		{
			getOwner().popState(this);
			onMechanicPerformed();
			return;
		}
	
		Vector4 location = new Vector4();
		float	location_dist = 0;
		
		// One roll covers every unit; for example, a roll of 6 heals each qualifying unit by 6.
		int healAmount = (int)DiceMaths.it().getResultFromStringForUnit( getOwner(), m_healAmount, DiceRollMode.eDiceRollResult );
		for(int i = 0, n = Dungeon.it().getUnitGroupCount(); i < n; i ++)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(i);
			if(group == null || group.getUnitCount() < 1)
			{
				continue;
			}

			// A group's owner and race are judged from its first unit only; if that unit does not
			// match, the whole group is skipped.
			if(group.getUnit(0).getPlayerType() != ePlayerType.ePlayerAI || group.getUnit(0).getRace() != m_targetRace)
			{
				continue;
			}
			for(int j = 0; j < group.getUnitCount(); j ++)
			{
				Unit unit = group.getUnit(j);
				if(!unit.isAlive() || !unit.isPlaced())
				{
					continue;
				}
				
				UnitTalentGetHit unitGetHit = unit.getGetHitTalent();
				// Units whose wounds value is 1.0 or more are skipped as not needing healing, as
				// are units with no get-hit talent.
				if(unitGetHit == null || unitGetHit.getUnitWounds() >= 1.0f)
				{
					continue;
				}
				
				// Tracks the healed unit farthest from the owner; location_dist starts at 0, so
				// any positive distance replaces it.
				float unit_dist = VectorMathHelpers.Vector4Distance(getOwner().getPosition(), unit.getPosition());
				if(unit_dist > location_dist)
				{
					location_dist = unit_dist;
					location = unit.getPosition();
				}
				
				unitGetHit.applyHealing(healAmount,true );
			}
			
		}
		// The camera moves only when that farthest healed unit is more than 1.0 away, so healing
		// only nearby units, or none, leaves the camera alone.
		if(location_dist > 1.0f)
		{
			ELROREL.Camera.getActiveCamera().frameDropgameLocations(getOwner().getPosition(),location,.5f,3);
		}
		
		
		// Set even when nobody was healed, so the next animation event always ends the state.
		m_completedTransfer = true;
	}
	
	public override bool canBeTriggered()
	{
		// Same filter as the heal loop, but it returns true at the first eligible unit and false
		// if none is found.
		for(int i = 0, n = Dungeon.it().getUnitGroupCount(); i < n; i ++)
		{
			UnitGroup group = Dungeon.it().getUnitGroup(i);
			if(group.getUnitCount() < 1)
			{
				continue;
			}
			if(group.getUnit(0).getPlayerType() != ePlayerType.ePlayerAI || group.getUnit(0).getRace() != m_targetRace)
			{
				continue;
			}
			for(int j = 0; j < group.getUnitCount(); j ++)
			{
				Unit unit = group.getUnit(j);
				if(!unit.isAlive() || !unit.isPlaced())
				{
					continue;
				}
				
				UnitTalentGetHit unitGetHit = unit.getGetHitTalent();
				if(unitGetHit == null || unitGetHit.getUnitWounds() >= 1.0f)
				{
					continue;
				}
				return true;
			}
			
		}
		
		return false;
	}
	
	public override void performMechanic()
	{
		// Nothing is healed here; the work happens in onAnimationEvent once the owner runs this
		// skill as its state.
		getOwner().pushState(this);
	}
	
	public override void onPush() 
	{
		base.onPush();
		getOwner().requestAnimation( m_animation, false, 1.0f );
		CombatTextManager.it().triggerCombatTextUp( getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
		// Reset on every push so that a reused instance heals again instead of ending at its first
		// event.
		m_completedTransfer = false;
	}
}
