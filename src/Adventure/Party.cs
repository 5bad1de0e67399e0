/*
 * Keeps the player's roster between dungeons: a map of Unit objects keyed by integer, a four-slot
 * list of warrior types chosen for the current dungeon, a wallet, a 24-slot stash and the highest
 * level ever reached. The constructor that takes a dictionary and _saveDictionary mirror each
 * other key for key, so a party written by one is rebuilt by the other. Lookups by warrior type go
 * through getWarriorUnit. While a dungeon is active it reads the dungeon's player unit group, and
 * otherwise the roster map, so the same query can return different Unit objects depending on
 * Dungeon state. A roster is set up by createNewWarriorSet or createTutorialWarriorSet, and
 * killWarrior and setCurrentDungeonParty rebuild the alias manager's party aliases after changing
 * membership.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Party
{
	/// <summary>
	/// Number of dungeon party slots; every loop over m_currentDungeonParty is bounded by it, so
	/// slot indices run from 0 to 3.
	/// </summary>
	const int	CURRENT_PARTY_MAX_SIZE	= 4;

	Wallet				m_wallet;
	InventoryFixedSize	m_stash;
	/// <summary>
	/// Roster keyed by an int; lookups by warrior type use (int)warriorType as the key, and the
	/// save format writes each key in its string form.
	/// </summary>
	UnitMap				m_units = new UnitMap();
	/// <summary>
	/// Warrior types chosen for the dungeon, one per slot; eWQWarriorNone marks an empty slot,
	/// which getNextFreePartySlot hands out and the party arrays skip.
	/// </summary>
	WQWarriorType [] 	m_currentDungeonParty = new WQWarriorType[CURRENT_PARTY_MAX_SIZE];
	/// <summary>
	/// Only ever raised, by updateHighestLevelReached, so it keeps its value when warriors die or
	/// are removed.
	/// </summary>
	int					m_highestLevelReached;

	/// <summary>
	/// Starts a fresh party with an empty roster, an empty 24-slot stash that accepts every slot
	/// type, and the four default warrior types in slots 0 to 3. The loading constructor falls back
	/// to the same four types when a slot key is missing.
	/// </summary>
	public Party()
	{
		m_highestLevelReached = 0;
		m_wallet = new Wallet( 0, 3 );
		m_stash = new InventoryFixedSize( "stash", 24, ItemSlotType.eItemSlotAll, WQWarriorType.eWQWarriorNone );
		m_currentDungeonParty[0] = WQWarriorType.eWQWarriorFirst;
		m_currentDungeonParty[1] = WQWarriorType.eWQWarriorElfWaywatcher;
		m_currentDungeonParty[2] = WQWarriorType.eWQWarriorDwarfIronbreaker;
		m_currentDungeonParty[3] = WQWarriorType.eWQWarriorGreyWizard;
	}

	/// <summary>
	/// Rebuilds a party from a dictionary written by _saveDictionary; doSave is fixed at false, so
	/// only the read branches run and the body stays parallel to the writer. With a null dictionary
	/// the wallet and stash stay null and every slot holds default(WQWarriorType).
	/// </summary>
	public Party( NSMutableDictionary dictionary )
	{
		m_units = new UnitMap();
		m_currentDungeonParty = new WQWarriorType[ CURRENT_PARTY_MAX_SIZE ];
		bool doSave = false;
		if ( dictionary != null )
		{
			// Cleared first so that a missing m_wallet or m_stash entry leaves them null rather
			// than empty; methods that dereference them, such as getGold and doesPartyOwnItemID,
			// require them to be present.
			m_wallet = null;
			m_stash = null;
			if ( doSave )
			{
				dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[0] ) ), "m_currentDungeonParty[0]" );
			}
			else
			{
				int m_currentDungeonParty0 = 0;
				// A missing slot key falls back to the warrior type the default constructor puts
				// in that slot; the value is read into an int and cast back to the enum.
				GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[0]", WQWarriorType.eWQWarriorFirst ), ref m_currentDungeonParty0 );
				m_currentDungeonParty[0] = (WQWarriorType) m_currentDungeonParty0;
			}
			if ( doSave )
			{
				dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[1] ) ), "m_currentDungeonParty[1]" );
			}
			else
			{
				int m_currentDungeonParty1 = 0;
				GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[1]", WQWarriorType.eWQWarriorElfWaywatcher ), ref m_currentDungeonParty1 );
				m_currentDungeonParty[1] = (WQWarriorType) m_currentDungeonParty1;
			}
			if ( doSave )
			{
				dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[2] ) ), "m_currentDungeonParty[2]" );
			}
			else
			{
				int m_currentDungeonParty2 = 0;
				GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[2]", WQWarriorType.eWQWarriorDwarfIronbreaker ), ref m_currentDungeonParty2 );
				m_currentDungeonParty[2] = (WQWarriorType) m_currentDungeonParty2;
			}
			if ( doSave )
			{
				dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[3] ) ), "m_currentDungeonParty[3]" );
			}
			else
			{
				int m_currentDungeonParty3 = 0;
				GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[3]", WQWarriorType.eWQWarriorGreyWizard ), ref m_currentDungeonParty3 );
				m_currentDungeonParty[3] = (WQWarriorType) m_currentDungeonParty3;
			}
			if ( doSave )
			{
				dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( m_highestLevelReached ), "m_highestLevelReached" );
			}
			else
			{
				// A missing key gives 0, the same starting value as the default constructor.
				GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<int>( dictionary, "m_highestLevelReached", 0 ), ref m_highestLevelReached );
			}
			if ( doSave )
			{
				if ( m_wallet != null )
				{
					NSMutableDictionary walletDictionary = new NSMutableDictionary();
					m_wallet._saveDictionary( walletDictionary );
					dictionary.setObjectforKey( walletDictionary, "m_wallet" );
					ExtensionMethods.Extensions.release( walletDictionary );
				}
			}
			else
			{
				// The wallet is stored as a nested dictionary under m_wallet and rebuilt by its
				// own loading constructor; the stash below follows the same pattern.
				NSMutableDictionary walletDictionary = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey( dictionary, "m_wallet" );
				if ( walletDictionary != null )
				{
					m_wallet = new Wallet( walletDictionary );
				}
				else
				{
					m_wallet = null;
				}
			}
			if ( doSave )
			{
				if ( m_stash != null )
				{
					NSMutableDictionary stashDictionary = new NSMutableDictionary();
					m_stash._saveDictionary( stashDictionary );
					dictionary.setObjectforKey( stashDictionary, "m_stash" );
					ExtensionMethods.Extensions.release( stashDictionary );
				}
			}
			else
			{
				NSMutableDictionary stashDictionary = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey( dictionary, "m_stash" );
				if ( stashDictionary != null )
				{
					m_stash = new InventoryFixedSize( stashDictionary );
				}
				else
				{
					m_stash = null;
				}
			}

			// Units sit in a nested dictionary under units, keyed by the string form of each map
			// key; intValue turns them back into ints, so a unit saved under "3" returns to
			// m_units[3].
			NSMutableDictionary unitDictionary = (NSMutableDictionary)dictionary.objectForKey( "units" );
			foreach ( string key in unitDictionary.Keys )
			{
				NSMutableDictionary currentDictionary = (NSMutableDictionary)unitDictionary.objectForKey( key );
				Unit unit = new Unit( currentDictionary );
				m_units[ ExtensionMethods.Extensions.intValue( key ) ] = unit;
			}
		}
	}
	/// <summary>
	/// Empties the roster map, then disposes the stash and wallet if they are set.
	/// </summary>
	public virtual void Dispose()
	{
		m_units.Clear();
		if (m_stash != null)
		{
			m_stash.Dispose();
		}
		if (m_wallet != null)
		{
			m_wallet.Dispose();
		}
	}

	/// <summary>
	/// Writes the party under the same keys the loading constructor reads; doSave is fixed at true,
	/// so only the write branches run. The wallet and stash are written only when non-null, so a
	/// party saved without them loads back with them null.
	/// </summary>
	public virtual void _saveDictionary( NSMutableDictionary dictionary )
	{
		bool doSave = true;
		if ( doSave )
		{
			// Slot values are stored as plain ints, so the enum's numeric values must stay stable
			// for older saves to load the same warrior types.
			dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[0] ) ), "m_currentDungeonParty[0]" );
		}
		else
		{
			int m_currentDungeonParty0 = 0;
			GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[0]", WQWarriorType.eWQWarriorFirst ), ref m_currentDungeonParty0 );
			m_currentDungeonParty[0] = (WQWarriorType) m_currentDungeonParty0;
		}
		if ( doSave )
		{
			dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[1] ) ), "m_currentDungeonParty[1]" );
		}
		else
		{
			int m_currentDungeonParty1 = 0;
			GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[1]", WQWarriorType.eWQWarriorElfWaywatcher ), ref m_currentDungeonParty1 );
			m_currentDungeonParty[1] = (WQWarriorType) m_currentDungeonParty1;
		}
		if ( doSave )
		{
			dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[2] ) ), "m_currentDungeonParty[2]" );
		}
		else
		{
			int m_currentDungeonParty2 = 0;
			GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[2]", WQWarriorType.eWQWarriorDwarfIronbreaker ), ref m_currentDungeonParty2 );
			m_currentDungeonParty[2] = (WQWarriorType) m_currentDungeonParty2;
		}
		if ( doSave )
		{
			dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( (int)( m_currentDungeonParty[3] ) ), "m_currentDungeonParty[3]" );
		}
		else
		{
			int m_currentDungeonParty3 = 0;
			GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<WQWarriorType>( dictionary, "m_currentDungeonParty[3]", WQWarriorType.eWQWarriorGreyWizard ), ref m_currentDungeonParty3 );
			m_currentDungeonParty[3] = (WQWarriorType) m_currentDungeonParty3;
		}
		if ( doSave )
		{
			dictionary.setObjectforKey( GlobalMembersNSNumberHelper.ValueToNSNumber( m_highestLevelReached ), "m_highestLevelReached" );
		}
		else
		{
			GlobalMembersNSNumberHelper.NSNumberToValue( GlobalMembersSaveLoad.ObjectForKey<int>( dictionary, "m_highestLevelReached", 0 ), ref m_highestLevelReached );
		}
		if ( doSave )
		{
			if ( m_wallet != null )
			{
				// Each nested dictionary is filled by the child's own _saveDictionary and attached
				// under its key before release is called on it.
				NSMutableDictionary walletDictionary = new NSMutableDictionary().initWithCapacity( 0 );
				m_wallet._saveDictionary( walletDictionary );
				dictionary.setObjectforKey( walletDictionary, "m_wallet" );
				ExtensionMethods.Extensions.release( walletDictionary );
			}
		}
		else
		{
			NSMutableDictionary walletDictionary = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey( dictionary, "m_wallet" );
			if ( walletDictionary != null )
			{
				m_wallet = new Wallet( walletDictionary );
			}
			else
			{
				m_wallet = null;
			}
		}
		if ( doSave )
		{
			if ( m_stash != null )
			{
				NSMutableDictionary stashDictionary = new NSMutableDictionary().initWithCapacity( 0 );
				m_stash._saveDictionary( stashDictionary );
				dictionary.setObjectforKey( stashDictionary, "m_stash" );
				ExtensionMethods.Extensions.release( stashDictionary );
			}
		}
		else
		{
			NSMutableDictionary stashDictionary = (NSMutableDictionary)GlobalMembersSaveLoad.ObjectForKey( dictionary, "m_stash" );
			if ( stashDictionary != null )
			{
				m_stash = new InventoryFixedSize( stashDictionary );
			}
			else
			{
				m_stash = null;
			}
		}

		// Every unit runs prepareForSave before its dictionary is read, and the dictionary is
		// stored under the string of its map key; for example, key 2 becomes "2", which the
		// loading constructor parses back with intValue.
		NSMutableDictionary unitDictionary = new NSMutableDictionary();
		foreach ( KeyValuePair<int, Unit> currentObj in m_units )
		{
			Unit unit = currentObj.Value;
			unit.prepareForSave();
			unitDictionary.setObjectforKey( unit.getDictionary(), ExtensionMethods.Extensions.stringValue( NSNumber.numberWithInt( currentObj.Key ) ) );
		}
		dictionary.setObjectforKey( unitDictionary, "units" );
		ExtensionMethods.Extensions.release( unitDictionary );
	}

	/// <summary>
	/// Adds one item for each purchased item-type expansion pack: the database lists the ids of
	/// packs of that type, packs not purchased are skipped, and each remaining pack's expansion
	/// info is read as the item id.
	/// </summary>
	public void createPurchasedItems()
	{
		SQLResult sqlResult = new SQLResult( Database.it().queryDatabase( NSString.stringWithFormat( "SELECT id FROM ExpansionPacks WHERE expansion_type_id=%i", WQExpansionPackTypes.eWQExpansionPackTypeItem ) ) );
		for ( int i = 0; i < sqlResult.getRowCount(); ++i )
		{
			WQExpansionPack expansionPackID = (WQExpansionPack)sqlResult.intForColumnIndex( i, 0 );
			if ( !( Store.defaultStore().isProductPurchased( expansionPackID ) ) )
			{
				continue;
			}
			int itemID = ExtensionMethods.Extensions.intValue( Store.defaultStore().getExpansionInfo( expansionPackID ) );
			// Items go to the stash of Adventure.it().getParty(), which is this instance only when
			// this party is the adventure's current one.
			Adventure.it().getParty().getStash().addItem( new ItemInstance( itemID, -1 ) );
		}
	}

	/// <summary>
	/// Builds the one-warrior tutorial roster: a named eWQWarriorFirst unit under key 1, four items
	/// added to its superior-quality inventory and equipped at once, one added ability, and no
	/// death-blow talent.
	/// </summary>
	public void createTutorialWarriorSet()
	{
		NSMutableDictionary firstDictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( firstDictionary, "Bolthor Gunnvarr", WQWarriorType.eWQWarriorFirst, 70 );
		Unit firstUnit = new Unit( firstDictionary );
		ExtensionMethods.Extensions.release( firstDictionary );
		m_units[1] = firstUnit;

		UnitTalentInventory inventory = (UnitTalentInventory)firstUnit.getTalent( "inventory" );

		ItemInstance maulItem = new ItemInstance( 309, -1 );
		inventory.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( maulItem );
		maulItem.equipToUnitOnStartup();


		ItemInstance helmItem = new ItemInstance( 164, -1 );
		inventory.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( helmItem );
		helmItem.equipToUnitOnStartup();

		ItemInstance chainmailItem = new ItemInstance( 90, -1 );
		inventory.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( chainmailItem );
		chainmailItem.equipToUnitOnStartup();

		ItemInstance bootsItem = new ItemInstance( 139, -1 );
		inventory.getInventory( WQItemQuality.eWQItemQualitySuperior ).addItem( bootsItem );
		bootsItem.equipToUnitOnStartup();

		UnitMetadata firstMetadata = firstUnit.getMetadata();
		firstMetadata.addAbility( 6, -1 );


		// The talent is removed from both the live unit and its save dictionary, so the two stay
		// consistent; the null check covers units created without the talent.
		IUnitTalent deathBlowTalent = firstUnit.getTalent( UnitTalentDeathBlow.getNameStatic() );
		if(deathBlowTalent != null)
		{
			firstUnit.removeTalent( deathBlowTalent );
			firstUnit.removeTalentFromSaveDictionary( deathBlowTalent );
		}
	}

	/// <summary>
	/// Builds a new-game roster: four base warriors under keys 1 to 4, then one extra warrior for
	/// each purchased expansion pack under keys 5 to 11, and finally the purchased stash items.
	/// Each unit is built from a dictionary filled by CreateWarriorUnitDictionary, which is
	/// released once the Unit exists. The unit is stored in the map before it receives its starting
	/// items and abilities.
	/// </summary>
	public void createNewWarriorSet()
	{
		NSMutableDictionary firstDictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( firstDictionary, null, 
			WQWarriorType.eWQWarriorFirst, 1 );
		Unit firstUnit = new Unit( firstDictionary );
		ExtensionMethods.Extensions.release( firstDictionary );
		// Lookups by warrior type use (int)warriorType as the map key, so a unit stored here is
		// found by type only where this number equals that type's enum value.
		m_units[ 1 ] = firstUnit;
		GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( firstUnit );

		NSMutableDictionary secondDictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( secondDictionary, null, 
			WQWarriorType.eWQWarriorElfWaywatcher, 2 );
		Unit secondUnit = new Unit( secondDictionary );
		ExtensionMethods.Extensions.release( secondDictionary );
		m_units[ 2 ] = secondUnit;
		GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( secondUnit );

		NSMutableDictionary thirdDictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( thirdDictionary, null, 
			WQWarriorType.eWQWarriorDwarfIronbreaker, 3 );
		Unit thirdUnit = new Unit( thirdDictionary );
		ExtensionMethods.Extensions.release( thirdDictionary );
		m_units[ 3 ] = thirdUnit;
		GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( thirdUnit );

		NSMutableDictionary fourthDictionary = new NSMutableDictionary();
		GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( fourthDictionary, null,
			WQWarriorType.eWQWarriorGreyWizard, 4 );
		Unit fourthUnit = new Unit( fourthDictionary );
		ExtensionMethods.Extensions.release( fourthDictionary );
		m_units[ 4 ] = fourthUnit;
		GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( fourthUnit );

		// Each optional warrior is added only when its expansion pack is purchased; a skipped pack
		// leaves its key unused, so keys 5 to 11 can have gaps.
		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackFirst ) )
		{
			NSMutableDictionary trollDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( trollDictionary, null, 
				WQWarriorType.eWQWarriorDwarfTrollslayer, 51 );
			Unit trollUnit = new Unit( trollDictionary );
			ExtensionMethods.Extensions.release( trollDictionary );
			m_units[ 5 ] = trollUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( trollUnit );
		}

		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackWarriorPriest ) )
		{
			NSMutableDictionary priestDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( priestDictionary, null, 
				WQWarriorType.eWQWarriorWarriorPriest, 52 );
			Unit priestUnit = new Unit( priestDictionary );
			ExtensionMethods.Extensions.release( priestDictionary );
			m_units[ 6 ] = priestUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( priestUnit );
		}

		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackArchMage ) )
		{
			NSMutableDictionary archMageDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( archMageDictionary, null, 
				WQWarriorType.eWQWarriorArchMage, 71 );
			Unit archMageUnit = new Unit( archMageDictionary );
			ExtensionMethods.Extensions.release( archMageDictionary );
			m_units[ 7 ] = archMageUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( archMageUnit );
		}

		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackBrightWizard ) )
		{
			NSMutableDictionary brightWizardDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( brightWizardDictionary, null, 
				WQWarriorType.eWQWarriorBrightWizard, 1003 );
			Unit brightWizardUnit = new Unit( brightWizardDictionary );
			ExtensionMethods.Extensions.release( brightWizardDictionary );
			m_units[ 8 ] = brightWizardUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( brightWizardUnit );
		}

		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackShadowWarrior ) )
		{
			NSMutableDictionary shadowWarriorDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( shadowWarriorDictionary, null, 
				WQWarriorType.eWQWarriorShadowWarrior, 1004 );
			Unit shadowWarriorUnit = new Unit( shadowWarriorDictionary );
			ExtensionMethods.Extensions.release( shadowWarriorDictionary );
			m_units[ 9 ] = shadowWarriorUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( shadowWarriorUnit );
		}

		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackOgreIrongut ) )
		{
			NSMutableDictionary ogreIrongutDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( ogreIrongutDictionary, null, 
				WQWarriorType.eWQWarriorOgreIrongut, 1005 );
			Unit ogreIrongutUnit = new Unit( ogreIrongutDictionary );
			ExtensionMethods.Extensions.release( ogreIrongutDictionary );
			m_units[ 10 ] = ogreIrongutUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( ogreIrongutUnit );
		}

		if ( Store.defaultStore().isProductPurchased( WQExpansionPack.eWQExpansionPackWitchHunter ) )
		{
			NSMutableDictionary witchHunterDictionary = new NSMutableDictionary();
			GlobalMembersWarriorHelper.CreateWarriorUnitDictionary( witchHunterDictionary, null, 
				WQWarriorType.eWQWarriorWitchHunter, 1100 );
			Unit witchHunterUnit = new Unit( witchHunterDictionary );
			ExtensionMethods.Extensions.release( witchHunterDictionary );
			m_units[ 11 ] = witchHunterUnit;
			GlobalMembersWarriorHelper.GiveUnitStartingItemsAndAbilities( witchHunterUnit );
		}

		// The same call also fills the stash with purchased items, so a new game gets both its
		// roster and its items here.
		createPurchasedItems();
	}

	/// <summary>
	/// Stores or replaces the unit at (int)warriorType, the key that every by-type roster lookup
	/// uses.
	/// </summary>
	public void addWarriorUnit( WQWarriorType warriorType, Unit unit )
	{
		m_units[ (int)( warriorType ) ] = unit;
	}
	/// <summary>
	/// While a dungeon is running with at least one unit group, this searches the player group for
	/// a unit whose metadata has this warrior type. It returns null if the group is missing or has
	/// no match, without consulting the roster map. Otherwise it falls back to the roster map.
	/// </summary>
	public Unit getWarriorUnit( WQWarriorType warriorType )
	{
		if ( Dungeon.isActive() && ( Dungeon.it().getUnitGroupCount() != 0 ) )
		{
			UnitGroup unitGroup = Dungeon.it().getPlayerUnitGroup();
			if ( unitGroup == null )
			{
				return null;
			}
			int unitCount = unitGroup.getUnitCount();
			for ( int i = 0; i < unitCount; ++i )
			{
				Unit unit = unitGroup.getUnit( i );
				if ( unit.getMetadata().getWarriorTypeID() == warriorType )
				{
					return unit;
				}
			}
			return null;
		}

		return getWarriorUnitFromAdventure( warriorType );
	}
	/// <summary>
	/// Reads only the roster map, whatever the dungeon state; returns null when nothing is stored
	/// under (int)warriorType.
	/// </summary>
	public Unit getWarriorUnitFromAdventure( WQWarriorType warriorType )
	{
		if ( !( m_units.ContainsKey( (int)( warriorType ) ) ) )
		{
			return null;
		}
		return m_units[ (int)( warriorType ) ];
	}
	/// <summary>
	/// Scans the relevant party and keeps the first unit with the largest value. Starting at -1
	/// lets any value of 0 or more win, and the strict comparison keeps the earlier unit on ties.
	/// Returns null if no unit resolves.
	/// </summary>
	public Unit getWarriorWithHighestProperty( eCharacterProperty property )
	{
		int highestValue = -1;
		Unit returnUnit = null;
		NSMutableArray<int> partyArray = getReleventPartyArray();
		foreach( int currentWarriorID in partyArray  )
		{
			Unit currentUnit = getWarriorUnit( (WQWarriorType)( currentWarriorID ) );
			if ( currentUnit == null )
			{
				continue;
			}
			int currentValue = currentUnit.getProperty( property );
			if ( currentValue > highestValue )
			{
				highestValue = currentValue;
				returnUnit = currentUnit;
			}
		}

		return returnUnit;
	}

	/// <summary>
	/// Mirror of getWarriorWithHighestProperty, starting from a large value; for values 7, 3 and 3
	/// it returns the first unit with 3.
	/// </summary>
	public Unit getWarriorWithLowestProperty( eCharacterProperty property )
	{
		int lowestValue = 99999999;
		Unit returnUnit = null;
		NSMutableArray<int> partyArray = getReleventPartyArray();
		foreach( int currentWarriorID in partyArray  )
		{
			Unit currentUnit = getWarriorUnit( (WQWarriorType)( currentWarriorID ) );
			if ( currentUnit == null )
			{
				continue;
			}
			int currentValue = currentUnit.getProperty( property );
			if ( currentValue < lowestValue )
			{
				lowestValue = currentValue;
				returnUnit = currentUnit;
			}
		}
		return returnUnit;
	}

	/// <summary>
	/// The first unit found sets both the result and the value to beat, so a lone unit is returned
	/// whatever its wounds; later units replace it only with a strictly higher count.
	/// </summary>
	public Unit getWarriorWithHighestWounds()
	{
		int highestValue = -1;
		Unit returnUnit = null;
		NSMutableArray<int> partyArray = getReleventPartyArray();
		foreach ( System.ValueType currentObject in partyArray )
		{
			Unit currentUnit = getWarriorUnit( (WQWarriorType)(int)( currentObject ) );
			if ( currentUnit == null )
			{
			}
			else if ( returnUnit == null )
			{
				returnUnit = currentUnit;
				highestValue = currentUnit.getWounds();
			}
			else
			{
				int currentValue = currentUnit.getWounds();
				if ( currentValue > highestValue )
				{
					highestValue = currentValue;
					returnUnit = currentUnit;
				}
			}
		}

		return returnUnit;
	}

	/// <summary>
	/// The first unit found becomes the result. Later units replace it when their wound count is
	/// strictly below lowestValue, which starts high and is set from the first unit only if that
	/// unit's wounds are non-zero.
	/// </summary>
	public Unit getWarriorWithLowestWounds()
	{
		int lowestValue = 99999999;
		Unit returnUnit = null;
		NSMutableArray<int> partyArray = getReleventPartyArray();

		foreach ( int currentObject in partyArray )
		{
			Unit currentUnit = getWarriorUnit( (WQWarriorType)( currentObject ) );
			if ( currentUnit == null )
			{
			}
			else if ( returnUnit == null )
			{
				returnUnit = currentUnit;
				if ( currentUnit.getWounds() != 0 )
				{
					lowestValue = currentUnit.getWounds();
				}
			}
			else
			{
				int currentValue = currentUnit.getWounds();
				if ( currentValue < lowestValue )
				{
					lowestValue = currentValue;
					returnUnit = currentUnit;
				}
			}
		}

		return returnUnit;
	}

	/// <summary>
	/// Removes the unit from the roster and disposes it. Every dungeon slot holding this type is
	/// then emptied so getNextFreePartySlot can hand it out again, and the party aliases are
	/// rebuilt.
	/// </summary>
	public void killWarrior( WQWarriorType warriorType )
	{
		Unit unitToDelete = m_units[ (int)( warriorType ) ];
		m_units.Remove( (int)( warriorType ) );
		if(unitToDelete != null)
			unitToDelete.Dispose();
		for ( int i = 0; i < CURRENT_PARTY_MAX_SIZE; ++i )
		{
			if ( m_currentDungeonParty[i] == warriorType )
			{
				m_currentDungeonParty[i] = WQWarriorType.eWQWarriorNone;
			}
		}
        AliasManager.it().regeneratePartyAliases();
	}

	public void killAllWarriors()
	{
		// Works from a copied key list because killWarrior removes entries from m_units while the
		// loop runs.
		NSMutableArray<int> partyArray = getFullPartyArray();

		foreach( var currentObject in partyArray )
		{
			killWarrior( (WQWarriorType)( ExtensionMethods.Extensions.intValue( currentObject ) ) );
		}
	}

	/// <summary>
	/// Unequips each roster unit's whole inventory before a dungeon; prepareWarriorsForMetaGame
	/// does the reverse.
	/// </summary>
	public void prepareWarriorsForDungeon()
	{
		var unitItr = m_units.Values.GetEnumerator();

		while ( unitItr.MoveNext() )
		{
			unitItr.Current.unequipEntireInventory();
		}
	}

	public void prepareWarriorsForMetaGame()
	{
		var unitItr = m_units.Values.GetEnumerator();

		while ( unitItr.MoveNext() )
		{
			unitItr.Current.equipEntireInventory();
		}
	}

	/// <summary>
	/// Returns the lowest roster level; an empty roster leaves the 100 sentinel in place, which is
	/// turned into 0. For example, levels 5, 3 and 8 give 3.
	/// </summary>
	public int getLowestLevel()
	{
		int lowestLevel = 100;
		var unitItr = m_units.Values.GetEnumerator();
		while ( unitItr.MoveNext() )
		{
			int currentLevel = unitItr.Current.getMetadata().getLevel();
			if ( currentLevel < lowestLevel )
			{
				lowestLevel = currentLevel;
			}
		}

		if ( lowestLevel == 100 )
		{
			lowestLevel = 0;
		}
		return lowestLevel;
	}

	/// <summary>
	/// The same scan for the highest level, with a -1 sentinel, so an empty roster gives 0.
	/// </summary>
	public int getHighestLevel()
	{
		int highestLevel = -1;
		var unitItr = m_units.Values.GetEnumerator();
		while ( unitItr.MoveNext() )
		{
			int currentLevel = unitItr.Current.getMetadata().getLevel();
			if ( currentLevel > highestLevel )
			{
				highestLevel = currentLevel;
			}
		}

		if ( highestLevel == -1 )
		{
			highestLevel = 0;
		}

		return highestLevel;
	}

	/// <summary>
	/// Averages the levels of the units in the four dungeon slots, resolved through getWarriorUnit
	/// so the live units count during a dungeon. Slots that don't resolve and units without
	/// metadata are left out of both the sum and the count, and a count of zero gives 0.
	/// </summary>
	public int getAverageLevelOfDungeonParty()
	{
		int count = 0;
		int levelTotal = 0;
		for ( int i = 0; i < CURRENT_PARTY_MAX_SIZE; ++i )
		{
			Unit currentUnit = getWarriorUnit( m_currentDungeonParty[i] );
			if ( currentUnit == null )
			{
				continue;
			}
			UnitMetadata metadata = currentUnit.getMetadata();
			if ( metadata == null )
			{
				continue;
			}
			count++;
			levelTotal += metadata.getLevel();
		}

		if ( count < 1 )
		{
			return 0;
		}

		// Mathf.RoundToInt rounds halves to the even integer: levels 3 and 4 average 3.5 and give
		// 4, while levels 2 and 3 average 2.5 and give 2.
		int returnLevel = Mathf.RoundToInt( ( (float)( levelTotal ) / (float)( count ) ) );
		return returnLevel;
	}

	public void updateHighestLevelReached()
	{
		int level = getHighestLevel();
		if ( level > m_highestLevelReached )
		{
			m_highestLevelReached = level;
		}
	}

	public int getHighestLevelReached()
	{
		return m_highestLevelReached;
	}

	public Wallet getWallet()
	{
		return m_wallet;
	}

	/// <summary>
	/// Requires a wallet; the loading constructor leaves m_wallet null when the save has no wallet
	/// entry.
	/// </summary>
	public int getGold()
	{
		return m_wallet.getGold();
	}

	/// <summary>
	/// Copies the roster keys into a new array, so callers may change the roster while iterating
	/// the result.
	/// </summary>
	public NSMutableArray<int> getFullPartyArray()
	{
		NSMutableArray<int> retArray = new NSMutableArray<int>();
		retArray.AddRange( m_units.Keys );
		return retArray;
	}

	public int getPartyCount()
	{
		return m_units.Count;
	}

	/// <summary>
	/// Counts the non-empty dungeon slots, whether or not a unit exists for them.
	/// </summary>
	public int getDungeonPartyCount()
	{
		NSMutableArray<int> partyArray = getDungeonPartyArray();
		return partyArray.count();
	}

	/// <summary>
	/// Returns the index of the first empty slot, or -1 when all four are filled.
	/// </summary>
	public int getNextFreePartySlot()
	{
		for ( int i = 0; i < CURRENT_PARTY_MAX_SIZE; ++i )
		{
			if ( m_currentDungeonParty[i] == WQWarriorType.eWQWarriorNone )
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The slot must be 0 to 3 because the array is indexed directly; party aliases are rebuilt
	/// after each change.
	/// </summary>
	public void setCurrentDungeonParty( int slot, WQWarriorType type )
	{
		m_currentDungeonParty[slot] = type;
		AliasManager.it().regeneratePartyAliases();
	}

	public WQWarriorType getCurrentDungeonParty( int slot )
	{
		return m_currentDungeonParty[slot];
	}

	public NSMutableArray<int> getDungeonPartyArray()
	{
		NSMutableArray<int> retArray = new NSMutableArray<int>();
		for ( int i = 0; i < CURRENT_PARTY_MAX_SIZE; ++i )
		{
			WQWarriorType key = m_currentDungeonParty[i];
			if ( key != WQWarriorType.eWQWarriorNone )
			{
				retArray.addObject( (int)( key ) );
			}
		}
		return retArray;
	}

	/// <summary>
	/// Like getDungeonPartyArray, but keeps only slots whose unit resolves through getWarriorUnit
	/// and reports isAlive.
	/// </summary>
	public NSMutableArray<int> getAliveDungeonPartyArray()
	{
		NSMutableArray<int> retArray = new NSMutableArray<int>();
		for ( int i = 0; i < CURRENT_PARTY_MAX_SIZE; ++i )
		{
			WQWarriorType key = m_currentDungeonParty[i];
			if ( key != WQWarriorType.eWQWarriorNone )
			{
				Unit currentUnit = getWarriorUnit( key );
				if ( currentUnit != null && currentUnit.isAlive() )
				{
					retArray.addObject( (int)( key ) );
				}
			}
		}
		return retArray;
	}

	/// <summary>
	/// During a dungeon only the chosen slots count; outside one, the whole roster does.
	/// </summary>
	public NSMutableArray<int> getReleventPartyArray()
	{
		if ( Dungeon.isActive() )
		{
			return getDungeonPartyArray();
		}
		else
		{
			return getFullPartyArray();
		}
	}

	/// <summary>
	/// Walks every warrior type from eWQWarriorFirst up to, but not including, eWQWarriorEnd and
	/// decreases long-term talents on each roster unit found; roster keys outside that range are
	/// not visited.
	/// </summary>
	public void onDungeonFinished()
	{
		for ( WQWarriorType currentWarriorType = WQWarriorType.eWQWarriorFirst; currentWarriorType < WQWarriorType.eWQWarriorEnd; ++currentWarriorType )
		{
			Unit currentUnit = getWarriorUnitFromAdventure( currentWarriorType );
			if ( currentUnit == null )
			{
				continue;
			}
			currentUnit.getMetadata().decreaseLongTermTalents();
		}
	}

	/// <summary>
	/// Checks the stash first, then each roster unit's inventory talent; requires a non-null stash.
	/// </summary>
	public bool doesPartyOwnItemID( int itemID )
	{
		// stash
		bool hasItem = m_stash.hasItemWithID( itemID );
		if ( hasItem )
		{
			return true;
		}

		// Party
		var itr = m_units.Values.GetEnumerator();
		while ( itr.MoveNext() )
		{
			UnitTalentInventory inventoryTalent = (UnitTalentInventory)( itr.Current.getTalent( UnitTalentInventory.getNameStatic() ) );
			if ( inventoryTalent != null )
			{
				if ( inventoryTalent.hasItemWithID( itemID ) )
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Units without an inventory talent are skipped; for the rest, only the First, Superior and
	/// Legendary quality inventories are checked.
	/// </summary>
	public bool doesPartyHavePerishables()
	{
		// stash
		if ( m_stash.doesContainPerishables() )
		{
			return true;
		}

		// party.
		NSMutableArray<int> partyArray = getFullPartyArray();

		foreach ( var currentObject in partyArray )
		{
			Unit currentUnit = getWarriorUnitFromAdventure( (WQWarriorType)( ExtensionMethods.Extensions.intValue( currentObject ) ) );
			if ( currentUnit == null )
			{
				continue;
			}
			UnitTalentInventory inventoryTalent = (UnitTalentInventory)( currentUnit.getTalent( UnitTalentInventory.getNameStatic() ) );
			if ( inventoryTalent == null )
			{
				continue;
			}
			if ( inventoryTalent.getInventory( WQItemQuality.eWQItemQualityFirst ).doesContainPerishables() )
			{
				return true;
			}
			if ( inventoryTalent.getInventory( WQItemQuality.eWQItemQualitySuperior ).doesContainPerishables() )
			{
				return true;
			}
			if ( inventoryTalent.getInventory( WQItemQuality.eWQItemQualityLegendary ).doesContainPerishables() )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Searches the stash, then each roster unit's inventory in map order, and returns the first
	/// match. returnOwner is set only when the item is found on a unit; for a stash hit or no match
	/// it keeps the caller's value, so passing null tells the cases apart.
	/// </summary>
	public ItemInstance findItemID( int itemID, ref Unit returnOwner )
	{
		ItemInstance item = null;

		// stash
		item = m_stash.findItemWithID( itemID );
		if ( item != null )
		{
			return item;
		}

		var unitsItr = m_units.Values.GetEnumerator();
		while ( unitsItr.MoveNext() )
		{
			UnitTalentInventory inventoryTalent = (UnitTalentInventory)( unitsItr.Current.getTalent( UnitTalentInventory.getNameStatic() ) );

			if ( inventoryTalent == null )
			{
                continue;
			}

			item = inventoryTalent.getItemWithID( itemID );

			if ( item != null )
			{
				returnOwner = unitsItr.Current;
				return item;
			}
		}

		return null;
	}

	public InventoryFixedSize getStash()
	{
		return m_stash;
	}
}
