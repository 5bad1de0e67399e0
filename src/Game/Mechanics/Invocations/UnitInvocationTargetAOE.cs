/*
 * Deals rolled magic damage to an enemy and to every unit adjacent to it, and can also stun them
 * or knock them down. The constructor reads the damage dice string and the stun flag from the
 * dictionary that convertSQLDictionaryToGameDictionary builds out of columns p1 to p7. The last
 * two of those columns are Damage and Stun Targets, which the editor export lists after the five
 * shared presentation fields. canBeTriggered requires a visible enemy, and isValidTarget accepts
 * only enemies of the owner's player type. performMechanic resolves damage and stun on the target,
 * spreads the same roll to its neighbours, then calls the base invocation.
 */
using System;
using UnityEngine;

public class UnitInvocationTargetAOE : IUnitInvocation
{
	
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));
	
	
	/// <summary>
	/// A dice expression rolled for the owner each time the mechanic runs; the target and all of
	/// its neighbours share one roll.
	/// </summary>
	private string m_damageString;
	/// <summary>
	/// When set, AI-controlled victims get a temporary stun and units of other owners are knocked
	/// down.
	/// </summary>
	private bool	m_stunsTargets;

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
	
	public UnitInvocationTargetAOE( NSMutableDictionary dictionary )
		: base( dictionary )
	{
		m_damageString = (string) dictionary.objectForKey( "damage" );
		// Unwrapped through NSObject.boolValue, matching the wrapped object the SQL conversion
		// stores under stunstargets.
		m_stunsTargets = ((NSObject) dictionary.objectForKey( "stunstargets" )).boolValue();
		
		// Line-of-sight targeting, in line with canBeTriggered looking only at visible enemies.
		setTargettingType( eTargettingType.eTargettingLos );
	}


	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary ed_data = new NSMutableDictionary();
		ed_data.setObjectforKey( getNameStatic(), "name" );
	
		int i = 0;
		NSMutableDictionary req = new NSMutableDictionary();
		
		NSMutableDictionary req0 = new NSMutableDictionary();
		req0.setObjectforKey( "Animation", "name" );
		req0.setObjectforKey( "", "tooltip" );
		req0.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req0.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req0.setObjectforKey( "", "sql" );
		req.setObjectforKey( req0, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		NSMutableDictionary req1 = new NSMutableDictionary();
		req1.setObjectforKey( "Audio", "name" );
		req1.setObjectforKey( "", "tooltip" );
		req1.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req1.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req1.setObjectforKey( "", "sql" );
		req.setObjectforKey( req1, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		NSMutableDictionary req2 = new NSMutableDictionary();
		req2.setObjectforKey( "Cast effect", "name" );
		req2.setObjectforKey( "", "tooltip" );
		req2.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req2.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req2.setObjectforKey( "", "sql" );
		req.setObjectforKey( req2, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		NSMutableDictionary req3 = new NSMutableDictionary();
		req3.setObjectforKey( "Target effect", "name" );
		req3.setObjectforKey( "eg 'target'", "tooltip" );
		req3.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req3.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req3.setObjectforKey( "", "sql" );
		req.setObjectforKey( req3, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		NSMutableDictionary req4 = new NSMutableDictionary();
		req4.setObjectforKey( "Selected target effect", "name" );
		req4.setObjectforKey( "eg 'targetbright'", "tooltip" );
		req4.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req4.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req4.setObjectforKey( "", "sql" );
		req.setObjectforKey( req4, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		NSMutableDictionary req5 = new NSMutableDictionary();
		req5.setObjectforKey( "Damage", "name" );
		req5.setObjectforKey( "", "tooltip" );
		req5.setObjectforKey( NSNumber.numberWithInt( 2 ), "type" );
		req5.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req5.setObjectforKey( "", "sql" );
		req.setObjectforKey( req5, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		// Stun Targets is the only parameter with type 0 instead of 2; it sits at pindex 6 and is
		// read back from column p7.
		NSMutableDictionary req6 = new NSMutableDictionary();
		req6.setObjectforKey( "Stun Targets", "name" );
		req6.setObjectforKey( "", "tooltip" );
		req6.setObjectforKey( NSNumber.numberWithInt( 0 ), "type" );
		req6.setObjectforKey( NSNumber.numberWithInt( i ), "pindex" );
		req6.setObjectforKey( "", "sql" );
		req.setObjectforKey( req6, NSNumber.numberWithInt( i ).stringValue() );
		i++;
		
		ed_data.setObjectforKey( req, "required" );
	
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
		
		NSObject nsobject_Anim = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_Anim != null)
		{
			d.setObjectforKey( nsobject_Anim, "animation");
		}
		c++;
		
		NSObject nsobject_Audio = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_Audio != null)
		{
			d.setObjectforKey( nsobject_Audio, "audio");
		}
		c++;
		
		NSObject nsobject_Effect = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_Effect != null)
		{
			d.setObjectforKey( nsobject_Effect, "effect");
		}
		c++;

		NSObject nsobject_TargetEffect = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_TargetEffect != null)
		{
			d.setObjectforKey( nsobject_TargetEffect, "targeteffect");
		}
		c++;

		NSObject nsobject_SelectedTargetEffect = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_SelectedTargetEffect != null)
		{
			d.setObjectforKey( nsobject_SelectedTargetEffect, "selectedtargeteffect");
		}
		c++;

		NSObject nsobject_Damage = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_Damage != null)
		{
			d.setObjectforKey( nsobject_Damage, "damage");
		}
		c++;

		// p7 holds the stun flag and is stored still wrapped; the constructor unwraps it.
		NSObject nsobject_StunsTargets = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i", c) );
		if (nsobject_StunsTargets != null)
		{
			d.setObjectforKey( nsobject_StunsTargets, "stunstargets");
		}
		c++;

		return d;
	}
	
	public static IUnitTalent create( NSMutableDictionary dict )
	{
		return new UnitInvocationTargetAOE( dict );
	}
	
	public static string getNameStatic() { return "inv_target_aoe"; }
	
	public override void Dispose()
	{
		base.Dispose();
	}
		

	
	public override void performMechanic()
	{
		
		// Each of the three early exits below calls base.performMechanic but applies no damage or
		// stun to the target or to its neighbours.
		if ( getTarget() == null )
		{
			base.performMechanic();
			return;
		}
		
		// The target's owner must have an AI controller; a target whose owner has none is left
		// untouched by this invocation.
		if ( getTarget().getOwner().getAIController() == null )
		{
			base.performMechanic();
			return;
		}
		
		UnitTalentGetHit gh = getTarget().getGetHitTalent();
		if ( gh == null )
		{
			base.performMechanic();
			return;
		}
		
		// Rolled once; for example, a roll of 4 hits the target for 4 and each qualifying
		// neighbour for 4 as well.
		int damage = DiceMaths.it().getResultFromStringForUnit( getOwner(), m_damageString, DiceRollMode.eDiceRollResult );
		// Zero and negative rolls register no attack; only a positive result reaches
		// CombatManager.
		if ( damage != 0 )
		{
			if ( damage > 0 )
			{
				CombatResult combatResult = CombatManager.it().registerMagicAttack( this, gh, damage );
				CombatManager.it().applyAttack( ref combatResult );
			}
		
		}
		
		if ( m_stunsTargets )
		{
			// The target only ever gets the AI stun, never a knockdown, because the check above
			// already required an AI-controlled owner. The call passes the power phase state name
			// and 1.
			GlobalMembersDungeonHelper.createAndAddAIStunTalentToUnitTemporary( getTarget(), DungeonStatePowerPhase.getNameStatic(), 1 );
		}
	

		// Neighbours are collected with no side check, so the owner's allies standing next to the
		// target are hit and stunned too.
		UnitList adjacentUnits = new UnitList();
		getTarget().getListOfAdjacentUnits( adjacentUnits );
		
		
		foreach( Unit u in adjacentUnits )
		{
			// Units with no get-hit talent, or already dead, are skipped entirely, including the
			// stun.
			if ( u.getGetHitTalent() == null || !u.isAlive() )
			{
				continue;
			}
			
	
			if ( damage > 0 )
			{
				CombatResult combatResult = CombatManager.it().registerMagicAttack( this, u.getGetHitTalent(), damage );
				CombatManager.it().applyAttack( ref combatResult );
			}
		
			
			if ( m_stunsTargets )
			{
				// Unlike the main target, a neighbour can have a non-AI owner; such units are
				// knocked down instead of stunned.
				if ( u.getOwner().getAIController() != null )
				{
					GlobalMembersDungeonHelper.createAndAddAIStunTalentToUnitTemporary( u, DungeonStatePowerPhase.getNameStatic(), 1 );
				}
				else
				{
					u.knockDown( false );
				}
			}
		}

		
		base.performMechanic();
	}
	
	/// <summary>
	/// Override to decide what units this targets.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	protected override bool isValidTarget( Unit target )
	{
		// Only enemies of the owner by player type pass; alive and placed state are not checked
		// here.
		if ( !GlobalMembersBoardColourAsset.areEnemies( target.getPlayerType(), getOwner().getPlayerType() ) )
		{
			return false;
		}
		
		return true;
	}
	
	
	public override bool canBeTriggered()
	{
		if ( !base.canBeTriggered() )
		{
			return false;
		}
		
		// The invocation is available whenever this list of visible enemies ends up non-empty.
		UnitList visibleEnemies = new UnitList();
		getOwner().getListOfVisibleEnemies( visibleEnemies, true );
		
		return !visibleEnemies.empty();
		
	}
}
