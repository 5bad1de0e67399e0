/*
 * Builds the nested dictionary that describes a new warrior unit, gives an existing unit its
 * starting gear and abilities, and records summaries of dead or retired warriors.
 * CreateWarriorUnitDictionary and CreateTutorialWarriorUnitDictionary read HeroNames, HeroTypes,
 * CharacterSheets and Talents rows through the Database singleton. They write the keys player,
 * csid, name, metadata, stand, charactersheet, states and talents into a dictionary the caller
 * supplies. GiveUnitStartingItems and GiveUnitStartingAbilities switch on the warrior type held in
 * a unit's metadata. GiveUnitStartingItems casts the unit's "inventory" talent, so it needs a unit
 * that carries the inventory entry these builders add: the full builder always adds it, the
 * tutorial builder only when addInventory is true. SaveDeadWarrior and SaveRetiredWarrior append a
 * record to a list kept in a blackboard folder.
 */
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;



/// <summary>
/// Static helper class with no fields of its own; every method works only on the dictionary or Unit
/// passed in and on the shared Database, DiceMaths, RandomNumbers, UnitTalentFactory and blackboard
/// objects.
/// </summary>
public static class GlobalMembersWarriorHelper
{

	/// <summary>
	/// Fills the given dictionary in place and returns nothing. The caller owns the dictionary, and
	/// any keys already in it under the same names are overwritten. A null name means pick a random
	/// stored name for the warrior type. csID chooses the CharacterSheets row, independent of
	/// warriorType, so the two must agree for the stats to match the class. Every query reads row
	/// 0, so the HeroTypes, CharacterSheets and each Talents id used here must exist in the
	/// database.
	/// </summary>
	internal static void CreateWarriorUnitDictionary(NSMutableDictionary dictionary, string name, WQWarriorType warriorType, int csID)
	{
		// Every unit built here is marked as belonging to the local player. The csid is kept as
		// well, so the unit still records which character sheet row its stats came from.
		dictionary.setObjectforKey(ePlayerType.ePlayerLocal, "player");
		dictionary.setObjectforKey(csID, "csid");
		// A non-null name, including an empty string, is stored exactly as given; only null
		// triggers the database lookup.
		if (name == null)
		{
			string nameStatement = NSString.stringWithFormat("SELECT name FROM HeroNames WHERE hero_type_id=%i", (int)warriorType);
			SQLResult nameResult = new SQLResult(Database.it().queryDatabase(nameStatement));
			// The row count is the modulus, so the picked index lies between 0 and count-1 as long
			// as NextNumber returns a non-negative value. For example, with 7 names and a random
			// value of 23, row 23 % 7 = 2 is chosen. At least one HeroNames row must exist for the
			// type, otherwise the integer modulo by zero throws.
			int randomResult = RandomNumbers.NextNumber() % nameResult.getRowCount();

			// Column index 0 is the only column selected by the query above, so it holds the name.
			dictionary.setObjectforKey(nameResult.stringForColumnIndex(randomResult, 0), "name");
		}
		else
		{
			dictionary.setObjectforKey(name, "name");
		}

		// The HeroTypes row dictionary becomes the unit's metadata. It is extended in place with
		// progression fields, not copied into a new dictionary.
		string metaStatement = NSString.stringWithFormat("SELECT * FROM HeroTypes WHERE id=%i", (int)warriorType);
		SQLResult metaResult = new SQLResult(Database.it().queryDatabase(metaStatement));
		NSMutableDictionary metadata = metaResult.getSQLRow(0);

		// A new warrior starts at level 0 with no experience, overflow, per-dungeon experience or
		// per-dungeon gold, and no goals completed. It also starts with an empty abilities
		// dictionary and an empty longterm_talents array, ready to be filled later.
		metadata.setObjectforKey(0, "level");
		metadata.setObjectforKey(0, "xp");
		metadata.setObjectforKey(0, "xp_overflow");
		metadata.setObjectforKey(0, "xp_dungeon");
		metadata.setObjectforKey(0, "gold_dungeon");
		metadata.setObjectforKey(0, "ability_count");
		metadata.setObjectforKey(new NSMutableDictionary(), "abilities");
		metadata.setObjectforKey(new NSMutableArray(), "longterm_talents");
		// has_received_blessing starts false for a freshly created warrior.
		metadata.setObjectforKey(false, "has_received_blessing");
		metadata.setObjectforKey(0, "goals_completed");
		dictionary.setObjectforKey(metadata, "metadata");


		// The stand entry is an empty dictionary; nothing in this method puts values into it.
		NSMutableDictionary unitStand = new NSMutableDictionary();

		dictionary.setObjectforKey(unitStand, "stand");

		// The stats come from the CharacterSheets row chosen by csID. Each intForColumn call below
		// reads row 0 of this single result.
		string charactersheetQueryStatement = NSString.stringWithFormat("SELECT * FROM CharacterSheets WHERE id=%i", csID);
		
		SQLResult charactersheetQueryResult = new SQLResult(Database.it().queryDatabase(charactersheetQueryStatement));
		
		// Starting wounds are a 1D6 roll plus the sheet's base wounds. A first roll of 1 is
		// rerolled once, and the second result stands even if it is 1 again. Worked example: base
		// wounds 9, first roll 1, reroll 3, giving 9 + 3 = 12. A first roll of 5 gives 14 with no
		// reroll.
		int wounds = DiceMaths.it().getResultFromString("1D6", DiceRollMode.eDiceRollResult);
		if (wounds == 1) {
			wounds = DiceMaths.it().getResultFromString("1D6", DiceRollMode.eDiceRollResult);
		}
		wounds += charactersheetQueryResult.intForColumn(0, "wounds");
		
		// The character sheet keys are the numeric values of the CharacterSheetIndex members
		// converted to strings, not the column names. Code that reads the sheet must use the same
		// enum-to-string keys.
		NSMutableDictionary characterSheet = new NSMutableDictionary();
		
		//set values
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "move"), ((int)CharacterSheetIndex.CharacterSheetIndex_Move).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "weapon_skill"), ((int)CharacterSheetIndex.CharacterSheetIndex_WeaponSkill).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "ballistic_skill"), ((int)CharacterSheetIndex.CharacterSheetIndex_BallisticSkill).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "strength"), ((int)CharacterSheetIndex.CharacterSheetIndex_Strength).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "damage_dice"), ((int)CharacterSheetIndex.CharacterSheetIndex_DamageDice).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "toughness"), ((int)CharacterSheetIndex.CharacterSheetIndex_Toughness).ToString());
		// Wounds is the one sheet value not copied straight from the row; it takes the rolled
		// total computed above.
		characterSheet.setObjectforKey(wounds, ((int)CharacterSheetIndex.CharacterSheetIndex_Wounds).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "initiative"), ((int)CharacterSheetIndex.CharacterSheetIndex_Initiative).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "attacks"), ((int)CharacterSheetIndex.CharacterSheetIndex_Attacks).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "luck"), ((int)CharacterSheetIndex.CharacterSheetIndex_Luck).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "willpower"), ((int)CharacterSheetIndex.CharacterSheetIndex_Willpower).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "wisdom"), ((int)CharacterSheetIndex.CharacterSheetIndex_Wisdom).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "escape_pinning"), ((int)CharacterSheetIndex.CharacterSheetIndex_EscapePinning).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "ranged_attacks"), ((int)CharacterSheetIndex.CharacterSheetIndex_RangedAttacks).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "hit_modifier"), ((int)CharacterSheetIndex.CharacterSheetIndex_HitModifier).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "ranged_hit_modifier"), ((int)CharacterSheetIndex.CharacterSheetIndex_RangedHitModifier).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "base_damage"), ((int)CharacterSheetIndex.CharacterSheetIndex_BaseDamage).ToString());

		dictionary.setObjectforKey(characterSheet, "charactersheet");
		
		
		// The unit starts with a single state, the name returned by UnitStateIdle.getNameStatic().
		NSMutableArray states = new NSMutableArray();
		
		states.addObject(UnitStateIdle.getNameStatic());
		
		dictionary.setObjectforKey(states, "states");
		
		// Talent entries are appended in a fixed order: talent 179, then any class-specific
		// talent, then inventory, gethit, knocked_down and finally talent 147.
		NSMutableArray talents = new NSMutableArray();
	
		// Every warrior type gets the Talents row with id 179, converted by UnitTalentFactory
		// using the base_talent_name key.
		SQLResult unarmedTalentResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 179)));
		NSMutableDictionary unarmedTalent = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", unarmedTalentResult.getSQLRow(0));

		talents.addObject(unarmedTalent);
		
		// Five warrior types each get one extra talent row from the database; the Grey Wizard and
		// the Bright Wizard both receive id 28. Types listed in the final case group, and any
		// value not listed at all, add nothing here.
		switch(warriorType) {
			case WQWarriorType.eWQWarriorGreyWizard:
			{
				SQLResult prayersQueryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 28)));
				NSMutableDictionary prayers = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", prayersQueryResult.getSQLRow(0));
				
				talents.addObject(prayers);
			}break;
			// The Warrior Priest's extra talent is row 359.
			case WQWarriorType.eWQWarriorWarriorPriest:
			{
				SQLResult tankyQueryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 359)));
				NSMutableDictionary tanky = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", tankyQueryResult.getSQLRow(0));
				
				talents.addObject(tanky);
			}break;
			// The Arch Mage's extra talent is row 1.
			case WQWarriorType.eWQWarriorArchMage:
			{
				SQLResult spellsQueryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 1)));
				NSMutableDictionary spells = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", spellsQueryResult.getSQLRow(0));
				
				talents.addObject(spells);
			}break;
			case WQWarriorType.eWQWarriorBrightWizard:
			{
				SQLResult prayersQueryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 28)));
				NSMutableDictionary prayers = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", prayersQueryResult.getSQLRow(0));
				
				talents.addObject(prayers);
			}break;
			// The Witch Hunter's extra talent is row 2000.
			case WQWarriorType.eWQWarriorWitchHunter:
			{
				SQLResult patrolQueryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 2000)));
				NSMutableDictionary patrol = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", patrolQueryResult.getSQLRow(0));
				
				talents.addObject(patrol);
			}break;
			case WQWarriorType.eWQWarriorFirst:
			case WQWarriorType.eWQWarriorElfWaywatcher:
			case WQWarriorType.eWQWarriorDwarfIronbreaker:
			case WQWarriorType.eWQWarriorDwarfTrollslayer:
			case WQWarriorType.eWQWarriorShadowWarrior:
			case WQWarriorType.eWQWarriorOgreIrongut:
			{
				// no special talents
			}break;
		}

		// Unlike the other talents, the inventory talent is built in code rather than read from
		// the Talents table. Its type key is "inventory", the same name GiveUnitStartingItems
		// looks up.
		NSMutableDictionary inventory = new NSMutableDictionary();
		
		inventory.setObjectforKey("inventory", "type");

		NSMutableDictionary greenInventory = new NSMutableDictionary();
		// Each of the three colour-restricted inventories has 4 slots and is created for this
		// warrior type. Only its saved dictionary form is kept.
		InventoryFixedSize greenFixedSize = new InventoryFixedSize("items_green", 4, ItemSlotType.eItemSlotGreenOnly, warriorType);
		greenFixedSize._saveDictionary(greenInventory);
		// Each InventoryFixedSize object is disposed once _saveDictionary has written it out. Any
		// later use of the inventory works from the stored dictionary, not from this object.
		if ((object)greenFixedSize != null){greenFixedSize.Dispose();}
		inventory.setObjectforKey(greenInventory, "items_green");
		NSMutableDictionary blueInventory = new NSMutableDictionary();
		
		// The blue inventory follows the same pattern, with 4 slots limited to eItemSlotBlueOnly.
		InventoryFixedSize blueFixedSize = new InventoryFixedSize("items_blue", 4, ItemSlotType.eItemSlotBlueOnly, warriorType);
		blueFixedSize._saveDictionary(blueInventory);
		if ((object)blueFixedSize != null){blueFixedSize.Dispose();}
		inventory.setObjectforKey(blueInventory, "items_blue");
		NSMutableDictionary orangeInventory = new NSMutableDictionary();
		
		// The orange inventory follows the same pattern, with 4 slots limited to
		// eItemSlotOrangeOnly.
		InventoryFixedSize orangeFixedSize = new InventoryFixedSize("items_orange", 4, ItemSlotType.eItemSlotOrangeOnly, warriorType);
		orangeFixedSize._saveDictionary(orangeInventory);
		if ((object)orangeFixedSize != null){orangeFixedSize.Dispose();}
		inventory.setObjectforKey(orangeInventory, "items_orange");
		
		// The three sub-dictionaries sit under items_green, items_blue and items_orange inside the
		// single inventory talent entry.
		talents.addObject(inventory);

		// The gethit talent carries the same rolled wounds value as the character sheet, wrapped
		// in an NSNumber. Both therefore start equal, e.g. 12 and 12 in the example above.
		NSMutableDictionary getHitDictionary = new NSMutableDictionary();
		
		getHitDictionary.setObjectforKey("gethit", "type");
		getHitDictionary.setObjectforKey(NSNumber.numberWithInt(wounds), "wounds");

		talents.addObject(getHitDictionary);
		
		// The knocked_down talent holds only its type key and no other settings.
		NSMutableDictionary knockedDownDictionary = new NSMutableDictionary();
		
		knockedDownDictionary.setObjectforKey("knocked_down", "type");
		
		talents.addObject(knockedDownDictionary);
		
		// Talent 147 is appended last. Its query is a literal string, whereas the other talent
		// queries are built with stringWithFormat.
		SQLResult moveActResult = new SQLResult(Database.it().queryDatabase("SELECT * FROM Talents WHERE id=147"));
		NSMutableDictionary moveAct = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", moveActResult.getSQLRow(0));
		
		talents.addObject(moveAct);
		
		// The talents array is attached only after all entries have been appended.
		dictionary.setObjectforKey(talents, "talents");
	}

	/// <summary>
	/// Adds a fixed set of items to a unit's inventory talent according to its warrior type, and
	/// equips each item right after adding it. equipImmediately chooses between equipToUnit and
	/// equipToUnitOnStartup for every item, except in the Witch Hunter case. The unit must already
	/// carry an "inventory" talent of type UnitTalentInventory, because each case casts it. Calling
	/// this twice adds the items a second time, since nothing checks for existing items.
	/// </summary>
	internal static void GiveUnitStartingItems(Unit unit, bool equipImmediately) 
	{
		UnitMetadata metadata = unit.getMetadata();

		// Each case repeats the same steps: get the inventory talent, then for each item create an
		// ItemInstance with an item id and -1, add it to the sub-inventory for a quality, and
		// equip it. A warrior type with no case gets no items.
		switch(metadata.getWarriorTypeID()) {
			case WQWarriorType.eWQWarriorFirst:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				// Items go to the eWQItemQualityFirst sub-inventory unless a case names another
				// quality. The second constructor argument is -1 for every item here.
				ItemInstance dagger = new ItemInstance(407,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(dagger);
				if (equipImmediately){
					dagger.equipToUnit();
				}else{
					dagger.equipToUnitOnStartup();
				}
				
				ItemInstance hand_crossbow = new ItemInstance(435,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(hand_crossbow);
				if (equipImmediately){
					hand_crossbow.equipToUnit();
				}else{
					hand_crossbow.equipToUnitOnStartup();
				}
				
				ItemInstance hatOfKnoweldge = new ItemInstance(123,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(hatOfKnoweldge);
				if (equipImmediately){
					hatOfKnoweldge.equipToUnit();
				}else{
					hatOfKnoweldge.equipToUnitOnStartup();
				}
				
				// Item 49 is given by eight of the eleven cases: First, Elf Waywatcher, Dwarf
				// Ironbreaker, Grey Wizard, Dwarf Trollslayer, Warrior Priest, Arch Mage and
				// Bright Wizard. The Shadow Warrior, Ogre Irongut and Witch Hunter do not receive
				// it.
				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
				
			}break;
			case WQWarriorType.eWQWarriorElfWaywatcher:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				// Item 395 is also handed out by the Arch Mage and Shadow Warrior cases.
				ItemInstance dagger = new ItemInstance(395,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(dagger);
				if (equipImmediately){
					dagger.equipToUnit();
				}else{
					dagger.equipToUnitOnStartup();
				}
				
				ItemInstance waywatchBow = new ItemInstance(386,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(waywatchBow);
				if (equipImmediately){
					waywatchBow.equipToUnit();
				}else{
					waywatchBow.equipToUnitOnStartup();
				}
				
				ItemInstance leatherArmour = new ItemInstance(116,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(leatherArmour);
				if (equipImmediately){
					leatherArmour.equipToUnit();
				}else{
					leatherArmour.equipToUnitOnStartup();
				}
				
				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
				
			}break;
			case WQWarriorType.eWQWarriorDwarfIronbreaker:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				// The Dwarf Ironbreaker gets three items: 3, 119 and 49.
				ItemInstance hammer = new ItemInstance(3,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(hammer);
				if (equipImmediately){
					hammer.equipToUnit();
				}else{
					hammer.equipToUnitOnStartup();
				}

				ItemInstance shield = new ItemInstance(119,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(shield);
				if (equipImmediately){
					shield.equipToUnit();
				}else{
					shield.equipToUnitOnStartup();
				}

				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
			}break;
			case WQWarriorType.eWQWarriorGreyWizard:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				// Item 389 is shared with the Bright Wizard case.
				ItemInstance staff = new ItemInstance(389,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(staff);
				if (equipImmediately){
					staff.equipToUnit();
				}else{
					staff.equipToUnitOnStartup();
				}
				
				ItemInstance robes = new ItemInstance(379,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(robes);
				if (equipImmediately){
					robes.equipToUnit();
				}else{
					robes.equipToUnitOnStartup();
				}

				ItemInstance birdMace = new ItemInstance(127,-1);
				// Item 127 goes into the eWQItemQualitySuperior sub-inventory, not the First one;
				// the equip step is the same.
				unitInventory.getInventory(WQItemQuality.eWQItemQualitySuperior).addItem(birdMace);
				if (equipImmediately){
					birdMace.equipToUnit();
				}else{
					birdMace.equipToUnitOnStartup();
				}
				
				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
			}break;
			case WQWarriorType.eWQWarriorDwarfTrollslayer:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");

				// The Dwarf Trollslayer gets only two items: 370 and 49.
				ItemInstance axe = new ItemInstance(370,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(axe);
				if (equipImmediately){
					axe.equipToUnit();
				}else{
					axe.equipToUnitOnStartup();
				}
				
				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
				
			}break;
			case WQWarriorType.eWQWarriorWarriorPriest:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				// The Warrior Priest gets three items in this order: 398, 49, then 204.
				ItemInstance mace = new ItemInstance(398,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(mace);
				if (equipImmediately){
					mace.equipToUnit();
				}else{
					mace.equipToUnitOnStartup();
				}

				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
				
				ItemInstance chaliceOfLifesBlood = new ItemInstance(204,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(chaliceOfLifesBlood);
				if (equipImmediately){
					chaliceOfLifesBlood.equipToUnit();
				}else{
					chaliceOfLifesBlood.equipToUnitOnStartup();
				}
			}break;
			case WQWarriorType.eWQWarriorArchMage:
			{
				
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");

				ItemInstance waywatchDagger = new ItemInstance(395,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(waywatchDagger);
				if (equipImmediately){
					waywatchDagger.equipToUnit();
				}else{
					waywatchDagger.equipToUnitOnStartup();
				}
				
				// The Arch Mage gets three items: 395, 376 and 49.
				ItemInstance cloakOfEvasion = new ItemInstance(376,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(cloakOfEvasion);
				if (equipImmediately){
					cloakOfEvasion.equipToUnit();
				}else{
					cloakOfEvasion.equipToUnitOnStartup();
				}
				
				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
			}break;
			case WQWarriorType.eWQWarriorBrightWizard:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				ItemInstance staff = new ItemInstance(389,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(staff);
				if (equipImmediately){
					staff.equipToUnit();
				}else{
					staff.equipToUnitOnStartup();
				}
				
				ItemInstance hat = new ItemInstance(1023,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(hat);
				if (equipImmediately){
					hat.equipToUnit();
				}else{
					hat.equipToUnitOnStartup();
				}
				
				ItemInstance lanternOfLight = new ItemInstance(445,-1);
				// Item 445 goes into the eWQItemQualityLegendary sub-inventory. It is the only
				// Legendary-quality item handed out in this method.
				unitInventory.getInventory(WQItemQuality.eWQItemQualityLegendary).addItem(lanternOfLight);
				if (equipImmediately){
					lanternOfLight.equipToUnit();
				}else{
					lanternOfLight.equipToUnitOnStartup();
				}
				
				ItemInstance potion = new ItemInstance(49,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(potion);
				if (equipImmediately){
					potion.equipToUnit();
				}else{
					potion.equipToUnitOnStartup();
				}
			}break;
			// The Shadow Warrior gets exactly two items, 395 and 386, and no item 49.
			case WQWarriorType.eWQWarriorShadowWarrior:
			{
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				ItemInstance dagger = new ItemInstance(395,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(dagger);
				if (equipImmediately){
					dagger.equipToUnit();
				}else{
					dagger.equipToUnitOnStartup();
				}
				
				ItemInstance crossbow = new ItemInstance(386,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(crossbow);
				if (equipImmediately){
					crossbow.equipToUnit();
				}else{
					crossbow.equipToUnitOnStartup();
				}
			}break;
			case WQWarriorType.eWQWarriorOgreIrongut:
			{
				// The Ogre Irongut gets two items: 1005 in the First sub-inventory and 424 in the
				// Superior sub-inventory.
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				ItemInstance unguente = new ItemInstance(1005,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(unguente);
				if (equipImmediately){
					unguente.equipToUnit();
				}else{
					unguente.equipToUnitOnStartup();
				}

				ItemInstance hammer = new ItemInstance(424,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualitySuperior).addItem(hammer);
				if (equipImmediately){
					hammer.equipToUnit();
				}else{
					hammer.equipToUnitOnStartup();
				}
			}break;
			case WQWarriorType.eWQWarriorWitchHunter:
			{
				// Every Witch Hunter item is equipped through equipToUnitOnStartup, whatever
				// equipImmediately says.
				UnitTalentInventory unitInventory = (UnitTalentInventory)unit.getTalent("inventory");
				
				ItemInstance firearm = new ItemInstance(2013,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(firearm);
				firearm.equipToUnitOnStartup();
				
				ItemInstance shield = new ItemInstance(2003,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(shield);
				shield.equipToUnitOnStartup();

				ItemInstance sword = new ItemInstance(2000,-1);
				unitInventory.getInventory(WQItemQuality.eWQItemQualityFirst).addItem(sword);
				sword.equipToUnitOnStartup();

				ItemInstance vest = new ItemInstance(2016,-1);
				// Item 2016 goes into the Superior sub-inventory, while the other three Witch
				// Hunter items use the First one.
				unitInventory.getInventory(WQItemQuality.eWQItemQualitySuperior).addItem(vest);
				vest.equipToUnitOnStartup();
				
			}break;
		}
	}

	/// <summary>
	/// Adds the starting ability ids for the unit's warrior type through metadata.addAbility.
	/// Nothing here checks whether the unit already has them, so running it again repeats the
	/// addAbility calls.
	/// </summary>
	internal static void GiveUnitStartingAbilities(Unit unit) 
	{
		UnitMetadata metadata = unit.getMetadata();
		
		// A unit without metadata is skipped quietly. GiveUnitStartingItems has no such check and
		// calls getWarriorTypeID on the metadata directly.
		if (metadata == null) {
			return;
		}

		switch(metadata.getWarriorTypeID()) {
			// Ability counts per type: one each for First, Elf Waywatcher, Dwarf Trollslayer, Ogre
			// Irongut and Witch Hunter; two for the Warrior Priest; three each for the Grey
			// Wizard, Arch Mage, Bright Wizard and Shadow Warrior; none for the Dwarf Ironbreaker.
			case WQWarriorType.eWQWarriorFirst:
			{
				metadata.addAbility(1);
			}break;
			case WQWarriorType.eWQWarriorElfWaywatcher:
			{
				metadata.addAbility(11);	
			}break;
			// The Dwarf Ironbreaker case is present but adds no abilities, with the same effect as
			// a type that has no case.
			case WQWarriorType.eWQWarriorDwarfIronbreaker:
			{
			}break;
			case WQWarriorType.eWQWarriorGreyWizard:
			{
				// The ids are passed unchanged, in the order listed; here 24, 49, then 36.
				metadata.addAbility(24);
				metadata.addAbility(49);
				metadata.addAbility(36);
			}break;
			case WQWarriorType.eWQWarriorDwarfTrollslayer:
			{
				metadata.addAbility(42);
			}break;
			case WQWarriorType.eWQWarriorWarriorPriest:
		{
			metadata.addAbility(50);
			metadata.addAbility(54);
		}break;
		case WQWarriorType.eWQWarriorArchMage:
		{
			metadata.addAbility(75);
			metadata.addAbility(78);
			metadata.addAbility(81);
		}break;
		case WQWarriorType.eWQWarriorBrightWizard:
		{
			metadata.addAbility(1002);
			metadata.addAbility(1003);
			metadata.addAbility(1004);
		}break;
		case WQWarriorType.eWQWarriorShadowWarrior:
		{
			metadata.addAbility(1019);
			metadata.addAbility(1020);
			metadata.addAbility(1021);
		}break;
		case WQWarriorType.eWQWarriorOgreIrongut:
		{
			metadata.addAbility(1001);
		}break;
		case WQWarriorType.eWQWarriorWitchHunter:
		{
			metadata.addAbility(2000);
		}break;
	}
}

	/// <summary>
	/// Convenience wrapper: it gives the items with equipImmediately false, so they are equipped
	/// through equipToUnitOnStartup (the Witch Hunter always is), and only then adds the abilities.
	/// </summary>
	internal static void GiveUnitStartingItemsAndAbilities(Unit unit) 
	{
		GiveUnitStartingItems(unit, false);
		GiveUnitStartingAbilities(unit);
	}

	/// <summary>
	/// Builds a tutorial warrior dictionary in the same layout and key names as
	/// CreateWarriorUnitDictionary, with these differences: level starts at 4, wounds are not
	/// rolled, only the Grey Wizard gets an extra talent, the inventory talent is added only when
	/// addInventory is true, and talent 147 is never appended.
	/// </summary>
	internal static void CreateTutorialWarriorUnitDictionary(NSMutableDictionary dictionary, string name, WQWarriorType warriorType, int csID, bool addInventory)
	{
		dictionary.setObjectforKey(ePlayerType.ePlayerLocal, "player");
		dictionary.setObjectforKey(csID, "csid");
		// Name handling matches the full builder: null picks a random HeroNames row by modulus, so
		// at least one row must exist for the type.
		if (name == null) {
			string nameStatement = NSString.stringWithFormat("SELECT name FROM HeroNames WHERE hero_type_id=%i", (int)warriorType);
			SQLResult nameResult = new SQLResult(Database.it().queryDatabase(nameStatement));
			int randomResult = RandomNumbers.NextNumber() % nameResult.getRowCount();


			dictionary.setObjectforKey(nameResult.stringForColumnIndex(randomResult,0), "name");
		} else {
			dictionary.setObjectforKey(name, "name");
		}

		string metaStatement = NSString.stringWithFormat("SELECT * FROM HeroTypes WHERE id=%i", (int)warriorType);
		SQLResult metaResult = new SQLResult(Database.it().queryDatabase(metaStatement));
		// The HeroTypes row again becomes the metadata dictionary. Below, level is set to 4
		// instead of 0, and every other progression field is zeroed just as in the full builder.
		NSMutableDictionary metadata = metaResult.getSQLRow(0);

		//set metadata
		metadata.setObjectforKey(4, "level");
		metadata.setObjectforKey(0, "xp");
		metadata.setObjectforKey(0, "xp_overflow");
		metadata.setObjectforKey(0, "xp_dungeon");
		metadata.setObjectforKey(0, "gold_dungeon");
		metadata.setObjectforKey(0, "ability_count");
		metadata.setObjectforKey(new NSMutableDictionary(), "abilities");
		metadata.setObjectforKey(new NSMutableArray(), "longterm_talents");
		metadata.setObjectforKey(false, "has_received_blessing");
		metadata.setObjectforKey(0, "goals_completed");
		dictionary.setObjectforKey(metadata, "metadata");


		// The stand entry is an empty dictionary, as in the full builder.
		NSMutableDictionary unitStand = new NSMutableDictionary();
		dictionary.setObjectforKey(unitStand, "stand");
		
		string charactersheetQueryStatement = NSString.stringWithFormat("SELECT * FROM CharacterSheets WHERE id=%i", csID);
		SQLResult charactersheetQueryResult = new SQLResult(Database.it().queryDatabase(charactersheetQueryStatement));
		
		// Wounds come straight from the sheet with no dice roll, so a given csID always yields the
		// same wounds; e.g. a sheet value of 9 gives 9 both here and in gethit.
		int wounds = charactersheetQueryResult.intForColumn(0, "wounds");
		
		NSMutableDictionary characterSheet = new NSMutableDictionary();
		
		//set values
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "move"), ((int)CharacterSheetIndex.CharacterSheetIndex_Move).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "weapon_skill"), ((int)CharacterSheetIndex.CharacterSheetIndex_WeaponSkill).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "ballistic_skill"), ((int)CharacterSheetIndex.CharacterSheetIndex_BallisticSkill).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "strength"), ((int)CharacterSheetIndex.CharacterSheetIndex_Strength).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "damage_dice"), ((int)CharacterSheetIndex.CharacterSheetIndex_DamageDice).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "toughness"), ((int)CharacterSheetIndex.CharacterSheetIndex_Toughness).ToString());
		// The unrolled sheet wounds fill the wounds slot, keyed like every other stat by its
		// CharacterSheetIndex value converted to a string.
		characterSheet.setObjectforKey(wounds, ((int)CharacterSheetIndex.CharacterSheetIndex_Wounds).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "initiative"), ((int)CharacterSheetIndex.CharacterSheetIndex_Initiative).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "attacks"), ((int)CharacterSheetIndex.CharacterSheetIndex_Attacks).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "luck"), ((int)CharacterSheetIndex.CharacterSheetIndex_Luck).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "willpower"), ((int)CharacterSheetIndex.CharacterSheetIndex_Willpower).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "wisdom"), ((int)CharacterSheetIndex.CharacterSheetIndex_Wisdom).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "escape_pinning"), ((int)CharacterSheetIndex.CharacterSheetIndex_EscapePinning).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "ranged_attacks"), ((int)CharacterSheetIndex.CharacterSheetIndex_RangedAttacks).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "hit_modifier"), ((int)CharacterSheetIndex.CharacterSheetIndex_HitModifier).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "ranged_hit_modifier"), ((int)CharacterSheetIndex.CharacterSheetIndex_RangedHitModifier).ToString());
		characterSheet.setObjectforKey(charactersheetQueryResult.intForColumn(0, "base_damage"), ((int)CharacterSheetIndex.CharacterSheetIndex_BaseDamage).ToString());
		dictionary.setObjectforKey(characterSheet, "charactersheet");
		
		NSMutableArray states = new NSMutableArray();
		
		// The unit starts in the state named by UnitStateIdle.getNameStatic(), as in the full
		// builder.
		states.addObject(UnitStateIdle.getNameStatic());
		
		dictionary.setObjectforKey(states, "states");
		
		NSMutableArray talents = new NSMutableArray();

		// Talent 179 is still the first talent for every tutorial warrior.
		SQLResult unarmedTalentResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 179)));
		NSMutableDictionary unarmedTalent = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", unarmedTalentResult.getSQLRow(0));
		
		talents.addObject(unarmedTalent);
		
		// Only the Grey Wizard gets an extra talent, row 28. The Elf Waywatcher case is empty, and
		// every other type, including the Bright Wizard, gets none.
		switch(warriorType) {
			case WQWarriorType.eWQWarriorElfWaywatcher:
			{
			}break;
			case WQWarriorType.eWQWarriorGreyWizard:
			{
				SQLResult prayersQueryResult = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", 28)));
				NSMutableDictionary prayers = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", prayersQueryResult.getSQLRow(0));
			
				talents.addObject(prayers);
			}break;
		}

		// Without addInventory the unit has no "inventory" talent entry. GiveUnitStartingItems
		// casts that talent for every warrior type, so pass true for any tutorial unit that will
		// receive starting items.
		if (addInventory)
		{
			NSMutableDictionary inventory = new NSMutableDictionary();

			inventory.setObjectforKey("inventory", "type");
			
			NSMutableDictionary greenInventory = new NSMutableDictionary();
			// Same three 4-slot colour inventories as the full builder, each saved into a
			// dictionary and then disposed.
			InventoryFixedSize greenFixedSize = new InventoryFixedSize("items_green", 4, ItemSlotType.eItemSlotGreenOnly, warriorType);
			greenFixedSize._saveDictionary(greenInventory);
			if ((object)greenFixedSize != null){greenFixedSize.Dispose();}
			inventory.setObjectforKey(greenInventory, "items_green");

			NSMutableDictionary blueInventory = new NSMutableDictionary();
			
			InventoryFixedSize blueFixedSize = new InventoryFixedSize("items_blue", 4, ItemSlotType.eItemSlotBlueOnly, warriorType);
			blueFixedSize._saveDictionary(blueInventory);
			if ((object)blueFixedSize != null){blueFixedSize.Dispose();}
			inventory.setObjectforKey(blueInventory, "items_blue");
			
			NSMutableDictionary orangeInventory = new NSMutableDictionary();
			
			InventoryFixedSize orangeFixedSize = new InventoryFixedSize("items_orange", 4, ItemSlotType.eItemSlotOrangeOnly, warriorType);
			orangeFixedSize._saveDictionary(orangeInventory);
			if ((object)orangeFixedSize != null){orangeFixedSize.Dispose();}
			inventory.setObjectforKey(orangeInventory, "items_orange");

			talents.addObject(inventory);
		}
		
		// gethit gets the unrolled sheet wounds, so it matches the character sheet value.
		NSMutableDictionary getHitDictionary = new NSMutableDictionary();
		
		getHitDictionary.setObjectforKey("gethit", "type");
		getHitDictionary.setObjectforKey(NSNumber.numberWithInt(wounds), "wounds");
		
		talents.addObject(getHitDictionary);
		
		NSMutableDictionary knockedDownDictionary = new NSMutableDictionary();
		
		// The knocked_down entry again holds only its type.
		knockedDownDictionary.setObjectforKey("knocked_down", "type");
		
		talents.addObject(knockedDownDictionary);
		
		// The talents array ends with knocked_down. Unlike the full builder, there is no talent
		// 147 after it.
		dictionary.setObjectforKey(talents, "talents");
	}

	/// <summary>
	/// Adds a summary of the unit to the dead_warriors list in the blackboard folder named by
	/// s_deadWarriorsHardcore; a null unit does nothing. The unit must have metadata, because
	/// getAbilities is called on it without a check.
	/// </summary>
	internal static void SaveDeadWarrior(Unit unit) 
	{
		if (unit == null) {
			return;
		}
		NSMutableDictionary deadWarriors = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_deadWarriorsHardcore);
		// The list is missing the first time a warrior is recorded, so null is handled below.
		NSMutableArray warriorList = (NSMutableArray)deadWarriors.objectForKey("dead_warriors");
		
		NSMutableDictionary unitDictionary = unit.getDictionary();
		NSMutableDictionary charsheet = (NSMutableDictionary)unitDictionary.objectForKey("charactersheet");

		// The record holds name, warrior type, level, the metadata's abilities and the
		// charactersheet entry from the unit's dictionary. dictionaryWithObjectsAndKeys takes
		// value-then-key pairs and stops at the trailing null.
		NSDictionary war = NSDictionary.dictionaryWithObjectsAndKeys(unit.getName(), "name",
			                                                               unit.getWarriorTypeID(), "type",
			                                                               unit.getLevel(), "level",
			                                                               unit.getMetadata().getAbilities(), "abilities",
			                                                               charsheet, "charactersheet", null);
		
		// An existing list is appended to; otherwise a new one-element list is created. Either way
		// the list is written back below.
		if (warriorList != null) {
			warriorList.addObject(war);
		} else {
			warriorList = NSMutableArray.arrayWithObject(war);
		}
		
		// Writing the key back is what stores a newly created list. For an existing list it just
		// sets the same array again.
		deadWarriors.setObjectforKey(warriorList, "dead_warriors");
	}

	/// <summary>
	/// Works like SaveDeadWarrior but adds to the retired_warriors list in the s_retiredWarriors
	/// folder, with the same record layout and the same null-unit and null-list handling.
	/// </summary>
	internal static void SaveRetiredWarrior(Unit unit) 
	{
		if (unit == null) {
			return;
		}
		NSMutableDictionary retWarriors = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_retiredWarriors);
		
		NSMutableArray warriorList = (NSMutableArray)retWarriors.objectForKey("retired_warriors");
		
		NSMutableDictionary unitDictionary = unit.getDictionary();
		NSMutableDictionary charsheet = (NSMutableDictionary)unitDictionary.objectForKey("charactersheet");
		
		// Same five-field record as the dead-warrior summary, so both lists can be read the same
		// way.
		NSDictionary war = NSDictionary.dictionaryWithObjectsAndKeys(unit.getName(), "name",
			                                                               unit.getWarriorTypeID(), "type",
			                                                               unit.getLevel(), "level",
			                                                               unit.getMetadata().getAbilities(), "abilities",
			                                                               charsheet, "charactersheet", null);
		
		if (warriorList != null) {
			warriorList.addObject(war);
		} else {
			warriorList = NSMutableArray.arrayWithObject(war);
		}

		// Stores the list under retired_warriors, which matters most when the list was just
		// created.
		retWarriors.setObjectforKey(warriorList, "retired_warriors");
	}
}
