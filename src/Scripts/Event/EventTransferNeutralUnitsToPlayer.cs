/*
 * Converts the neutral units in the dungeon's revealed rooms, walked in index order up to the
 * first unrevealed room, into player-controlled warriors, then requests its finish. For each
 * neutral unit, onEventBegin captures its character sheet ID, transform and stand position, then
 * destroys the unit group that owns it. It then creates two replacements: a meta unit added to the
 * party roster, and a dungeon unit placed at the old transform in the player's unit group. The
 * dungeon unit takes its inventory talent from the meta unit, and addItemsToTutorialUnit sets
 * names, wounds and equipment for two warrior types. During combat, the new dungeon unit is also
 * added to the combat manager.
 */
using UnityEngine;
using ExtensionMethods;

public class EventTransferNeutralUnitsToPlayer : IEvent
{
	public EventTransferNeutralUnitsToPlayer( NSMutableDictionary dictionary ) : base( dictionary )
	{
	}
	
	private static IEventRegistrar s_registrar = new IEventRegistrar( getNameStatic(), 
	                                                                 new IEventCreationFunction( create ), 
	                                                                 new EditorExportFunction( getEditorExportDictionary ), 
	                                                                 new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );
	
	/// <summary>
	/// Exposes no editor parameters: both the required and optional sets are empty.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( getNameStatic(), "name" );
		NSMutableDictionary require_dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( require_dictionary, "required" );

		NSMutableDictionary optional_dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( optional_dictionary, "optional" );
		return dictionary;
	}
	
	/// <summary>
	/// Only id and the type column named by typeIdentifier are carried over, each only when
	/// present.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary game = new NSMutableDictionary();
		
		object id_std = sql.objectForKey( "id" );
		if ( id_std != null )
		{
			game.setObjectforKey( id_std, "id" );
		}
		object type_std = sql.objectForKey( typeIdentifier );
		if ( type_std != null )
		{
			game.setObjectforKey( type_std, "type" );
		}
		return game;
	}
	
	public static IEvent create( NSMutableDictionary dictionary )
	{
		return new EventTransferNeutralUnitsToPlayer( dictionary );
	}
	
	public static string getNameStatic() 
	{
		return "tut_transfer_neutral_units";
	}
	
	public override string getNameIEvent() 
	{
		return getNameStatic();
	}
	
	public override bool respondsToIEvent( string typeName )
	{
		if ( typeName.Equals( getNameStatic() ) == true ) return true;
		return base.respondsToIEvent( typeName );
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}

	public override void onEventBegin()
	{
		// With no active dungeon nothing is converted, but the event still requests its finish.
		if ( Dungeon.isActive() == true )
		{
			int numRooms = Dungeon.it().getRoomCount();
			int i = 0;
			DungeonRoom room = Dungeon.it().getRoom( i );
			// The walk stops at the first room that is null or not revealed, so revealed rooms
			// after an unrevealed one are not processed.
			while ( ( room != null ) && ( room.getRevealed() == true ) )
			{
				UnitList units = room.getUnitList();
				for ( int j = 0 ; j < units.Count ; ++j )
				{
					Unit u = units[j];
					if ( u.getPlayerType() == ePlayerType.ePlayerNeutral )
					{
						// The ID, facing, position and stand data are all read from the neutral
						// unit before its group is destroyed.
						int csid = u.getDictionary().objectForKey( "csid" ).intValue();
						WQWarriorType wt = (WQWarriorType)getUnitWarriorTypeID( csid );
						// Rotation by the unit's facing about the z axis, with column 3 set to the
						// position to form the translation part.
						Matrix4x4 trans = VectorMathHelpers.Matrix4x4MakeRotation( u.getFacing(), 0.0f, 0.0f, 1.0f );
						trans.SetColumn( 3, u.getPosition() );
						NSMutableDictionary newStandDict = (NSMutableDictionary)u.getDictionary().objectForKey( "stand" );
						destroyNeutralUnitGroup( u );
						Unit metaUnit = createNewMetaUnit( (int)wt, csid );
						Unit dungeonUnit = createNewDungeonUnit( (int)wt, csid, newStandDict, metaUnit, trans );
						addItemsToTutorialUnit( dungeonUnit );
						// Outside combat this step is skipped; during combat the new unit is
						// registered with the combat manager as well.
						if ( CombatManager.it().getInCombat() == true )
						{
							CombatManager.it().addUnit( dungeonUnit );
						}
						// After a conversion the scan restarts at index 0 (the loop's ++j turns -1
						// into 0), because destroying the group and adding units may change the
						// list. The loop ends only once a full pass finds no neutral unit.
						j = -1;
					}
				}
				++i;
				room = null;
				if ( i < numRooms )
				{
					room = Dungeon.it().getRoom( i );
				}
			}

		}
		requestFinishEvent();
	}
	
	public override bool doesEventPauseGame()
	{
		return false;
	}

	/// <summary>
	/// Looks up the character sheet's display_name and doubles its single quotes for use inside an
	/// SQL string literal. It then runs a HeroTypes query and returns the integer in the first
	/// column of the first row.
	/// </summary>
	private int getUnitWarriorTypeID( int csid )
	{
		NSString query = NSString.stringWithFormat( "SELECT display_name FROM CharacterSheets WHERE ID=%i", csid );
		SQLResult result = new SQLResult( Database.it().queryDatabase( query ) );
		string display_name = result.stringForColumnIndex( 0, 0 );
		if ( display_name != null )
		{
			display_name = display_name.Replace( "'", "''" );
		}
		query = NSString.stringWithFormat( "SELECT * FROM HeroTypes WHERE architype='%'", display_name );
		SQLResult result2 = new SQLResult( Database.it().queryDatabase( query ) );
		return result2.intForColumnIndex( 0, 0 );
	}

	/// <summary>
	/// The meta unit is built with the last flag true and without the stand and mini entries. It is
	/// then added to the party's warrior roster under its warrior type, and the local dictionary is
	/// released once the unit exists.
	/// </summary>
	private Unit createNewMetaUnit( int warriorType, int csid )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateTutorialWarriorUnitDictionary( dictionary, string.Empty, (WQWarriorType)warriorType, csid, true );
		Unit newUnit = null;
		dictionary.removeObjectForKey( "stand" );
		dictionary.removeObjectForKey( "mini" );
		newUnit = new Unit( dictionary );
		Adventure.it().getParty().addWarriorUnit( (WQWarriorType)warriorType, newUnit );
		dictionary.release();
		return newUnit;
	}

	/// <summary>
	/// The dungeon unit is built with the flag false, keeps only x and y from the old stand
	/// dictionary, and is marked mini. It takes its inventory talent from the meta unit instead of
	/// keeping its own.
	/// </summary>
	private Unit createNewDungeonUnit( int warriorType, int csid, NSMutableDictionary oldStandDict, Unit newMetaUnit, Matrix4x4 oldTransform )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateTutorialWarriorUnitDictionary( dictionary, string.Empty, (WQWarriorType)warriorType, csid, false );
		NSMutableDictionary standDict = new NSMutableDictionary();
		standDict.setObjectforKey( oldStandDict.objectForKey( "x" ), "x" );
		standDict.setObjectforKey( oldStandDict.objectForKey( "y" ), "y" );
		dictionary.setObjectforKey( standDict, "stand" );
		dictionary.setObjectforKey( true, "mini" );
		Unit newUnit = new Unit( dictionary );
		IUnitTalent invTalent = newMetaUnit.getTalent( UnitTalentInventory.getNameStatic() );
		newUnit.addTalent( invTalent );
		dictionary.release();
		oldStandDict.release();

		// The next free party slot is recorded with this warrior type before the unit joins the
		// player group.
		int slot = Adventure.it().getParty().getNextFreePartySlot();
		Adventure.it().getParty().setCurrentDungeonParty( slot, (WQWarriorType)warriorType );

		newUnit.setPlayerType( ePlayerType.ePlayerLocal );
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		if ( playerGroup != null )
		{
			// When the dungeon has no player group, the unit gets no owner but still receives its
			// transform and power.
			newUnit.setOwner( playerGroup );
			playerGroup.addUnit( newUnit );
		}
		newUnit.setTransform( oldTransform );

		UnitTalentPowerStore powerStore = newUnit.getPowerStore();
		if ( powerStore != null )
		{
			powerStore.fillWithPower();
		}

		return newUnit;
	}

	private void addItemsToTutorialUnit( Unit unit )
	{
		// Only the grey wizard and elf waywatcher types receive a name, a wound value and
		// equipment; any other type is left unchanged. Each item is added to the inventory of the
		// stated quality and then equipped.
		WQWarriorType unitTypeID = unit.getWarriorTypeID();
		if ( unitTypeID == WQWarriorType.eWQWarriorGreyWizard )
		{
			UnitTalentGetHit talent = unit.getGetHitTalent();
			talent.setWounds( 5 );
			unit.setName( "Magnus Streed" );

			UnitTalentInventory inventoryTalent = (UnitTalentInventory)unit.getTalent( "inventory" );

			ItemInstance orb = new ItemInstance( 113, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( orb );
			orb.equipToUnit();
			ItemInstance rope = new ItemInstance( 150, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( rope );
			rope.equipToUnit();
			ItemInstance shield = new ItemInstance( 368, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( shield );
			shield.equipToUnit();
		}
		else if ( unitTypeID == WQWarriorType.eWQWarriorElfWaywatcher )
		{
			unit.setName( "Lafae Duynhel" );
			UnitTalentGetHit talent = unit.getGetHitTalent();
			talent.setWounds( 7 );
			UnitTalentInventory inventoryTalent = (UnitTalentInventory)unit.getTalent( "inventory" );
			ItemInstance ammo = new ItemInstance( 133, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualityLegendary ).addItem( ammo );
			ammo.equipToUnit();
			ItemInstance bow = new ItemInstance( 117, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( bow );
			bow.equipToUnit();
			ItemInstance chainmail = new ItemInstance( 356, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( chainmail );
			chainmail.equipToUnit();
			ItemInstance badbow = new ItemInstance( 405, -1 );
			inventoryTalent.getInventory( WQItemQuality.eWQItemQualityFirst ).addItem( badbow );
			badbow.equipToUnit();
		}
	}

	private void destroyNeutralUnitGroup( Unit unit )
	{
		// Removes the whole group that owns the unit, found by reference among the dungeon's
		// groups. A unit with no owner, or an owner not in that list, leaves the dungeon
		// unchanged.
		UnitGroup currGroup = unit.getOwner();
		if ( currGroup == null )
		{
			return;
		}
		int numGroups = Dungeon.it().getUnitGroupCount();
		for ( int i = 0 ; i < numGroups ; ++i )
		{
			UnitGroup g = Dungeon.it().getUnitGroup( i );
			if ( g == currGroup )
			{
				Dungeon.it().destroyUnitGroupWithIndex( i );
				break;
			}
		}
	}
}
