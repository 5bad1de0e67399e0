/*
 * Moves the owning unit to a randomly chosen empty tile of the room it stands in. The static
 * registrar pairs the talent's name with create, the editor export description and the SQL import,
 * so a row whose columns p1 to p5 hold animation, audio and three effect names becomes the
 * dictionary passed through the constructor to base. canBeTriggered first checks that the room has
 * an empty tile. performMechanic then draws its own random tile, moves the stand there and clears
 * any pin on the move skill before handing over to the base invocation.
 */
using System;
using UnityEngine;

/// <summary>
/// Teleports a unit to a random empty tile in its own room
/// </summary>
public class UnitInvocationLeapOfFaith : IUnitInvocation
{
	/// <summary>
	/// A static initialiser, so the name, factory and both editor converters are handed to
	/// IUnitTalentRegistrar before any instance exists.
	/// </summary>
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
	
	public UnitInvocationLeapOfFaith( NSMutableDictionary dictionary )
		: base( dictionary )
	{
		// Self targeting: the unit acted on is the owner, which is the unit performMechanic moves.
		setTargettingType( eTargettingType.eTargettingSelf );
	}


	/// <summary>
	/// Each of the five text parameters is keyed by its index as a string, "0" to "4", and also
	/// carries that index as pindex.
	/// </summary>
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
	
		ed_data.setObjectforKey( req, "required" );

		return ed_data;
	}
	
	/// <summary>
	/// Copies id and the type name, which is read under typeIdentifier, then reads columns p1 to p5
	/// in export order, so Animation (pindex 0) comes from p1 and Selected target effect (pindex 4)
	/// from p5. A missing column leaves its key out of the dictionary.
	/// </summary>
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
		
		// The counter advances after every read, even when a column is absent, so each later field
		// stays on its own column.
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

		return d;
	}
	
	public static IUnitTalent create( NSMutableDictionary dict )
	{
		return new UnitInvocationLeapOfFaith( dict );
	}
	
	public static string getNameStatic() { return "inv_leapoffaith"; }
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override void performMechanic()
	{
		// With no owner nothing moves, but base.performMechanic still runs.
		if ( getOwner() != null )
		{
			// A fresh random tile is drawn here, independent of the one canBeTriggered found.
			DungeonTile emptyTile = getOwner().getRoom().getRandomEmptyTile();
			if ( emptyTile == null )
			{
				// With no empty tile the method returns before base.performMechanic, so the base
				// step is skipped as well.
				return;
			}
				
			//move
			StandST stand = (StandST)getOwner().getStand();
			stand.removeFromBoard();
			stand.placeOnBoard(emptyTile);
			
			// Only done when the owner has a move skill; the unit ends up unpinned on its new
			// tile.
			IUnitSkillMove moveTalent = (IUnitSkillMove)getOwner().getTalent(IUnitSkillMove.getNameStatic());
			if ( moveTalent != null )
			{
				moveTalent.setPinned( false );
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
		// Any living unit already on the board qualifies, whatever its side.
		return target.isAlive() && target.isPlaced();
	}
	
	public override bool canBeTriggered()
	{
		if (!base.canBeTriggered())
		{
			return false;
		}

		// The tile is only tested for existence here, so performMechanic may pick a different one.
		DungeonTile randomTile = getOwner().getRoom().getRandomEmptyTile();
		if ( randomTile != null )
		{
			return true;
		}
		
		return false;
	}
}
