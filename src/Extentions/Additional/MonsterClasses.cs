/*
 * Builds enemy party descriptions from database rows. MonsterTable loads the MonsterTable rows
 * once when it is constructed. requestMonstersWithMonsterTableID then finds a row by id, falling
 * back to id 1, reports its denizen and wraps the row in a MonsterParty. MonsterParty reads up to
 * five csid/count/name slots and rolls each group's head count once. getPartyDictionaryArray turns
 * those groups into nested dictionaries of units with stats, talents and facing, querying the
 * character sheet and talent tables as it goes. Static helpers collect monster table ids from SQL
 * conditions, and MonsterTableSubset holds such a list and picks from it at random.
 */
using System;
using ExtensionMethods;


public class MonsterParty

{
    /// <summary>
    /// One NSValue per filled slot, in slot order, each wrapping a MonsterGroupInstance; Dispose
    /// unwraps and disposes them.
    /// </summary>
    private NSMutableArray m_groups;
    /// <summary>
    /// Names indexed by group position; only the first unit of a group can take one.
    /// </summary>
    private NSMutableArray m_overrideNames;

    public MonsterParty(NSMutableDictionary dictionary, NSMutableArray overrideNames)
    {
        this.m_overrideNames = null;
        this.m_groups = new NSMutableArray();
        if (overrideNames != null)
        {
            m_overrideNames = overrideNames;
        }

        // Slots are read in order 1 to 5 and reading stops at the first incomplete slot, so later
        // slots are ignored even if filled: slots 1 and 2 filled, slot 3 with an empty count and
        // slot 4 filled gives two groups.
        for (int slot = 1; slot <= 5; ++slot)
        {
            string csidKey = NSString.stringWithFormat("csid_%i", slot);
            string countKey = NSString.stringWithFormat("count_%i", slot);
            string nameKey = NSString.stringWithFormat("name_%i", slot);
            DictionaryValueItem csid = dictionary.objectForKey(csidKey);
            string countFormula = (string)dictionary.objectForKey(countKey);

            string name = (string)dictionary.objectForKey(nameKey);

            if (csid == null || countFormula == null || countFormula.Equals(string.Empty))
            {
                break;
            }

            MonsterGroupInstance inst = new MonsterGroupInstance();
            inst.m_csid = csid.intValue();
            // The count is rolled once here, so every later call to getPartyDictionaryArray on
            // this party reuses the same head counts.
            inst.m_count = DiceMaths.it().getResultFromString(countFormula, DiceRollMode.eDiceRollResult);
            if (name != null)
            {
                inst.m_name = name;
            }

            this.m_groups.addObject(NSValue.valueWithPointer(inst));
        }
    }

    /// <summary>
    /// Releases the override name array it was handed as well as its own group array, so the caller
    /// should not release that array again.
    /// </summary>
    public virtual void Dispose()
    {
        foreach (NSValue element in m_groups)
        {
            MonsterGroupInstance val = (MonsterGroupInstance)element.pointerValue();
            if (val != null)
            {
                val.Dispose();
            }
        }

        if (m_overrideNames != null)
        {
            m_overrideNames.release();
        }

        m_groups.release();
    }

    /// <summary>
    /// Returns null when there are no groups, otherwise one dictionary per kept group. Below full
    /// strength, three or more groups lose whole groups instead of units. With fewer groups, each
    /// group's unit count is scaled to ceil(count * groupStrength) instead: two groups of 5 at
    /// strength 0.5 give 3 units each.
    /// </summary>
    public NSMutableArray getPartyDictionaryArray(float groupStrength = 1.0f)
    {
        if (this.m_groups.count() < 1)
            return null;

        // Indices 0..n-1 are removed from this list rather than from m_groups, so surviving groups
        // keep their original order.
        NSMutableArray groupIndicesArray = NSMutableArray.arrayWithCapacity(m_groups.count());
        for (int i = 0; i < m_groups.count(); ++i)
        {
            groupIndicesArray.addObject(i);
        }
        if (groupStrength < 1.0f && m_groups.count() >= 3)
        {
            // Keeps ceil(n * strength) groups: 5 groups at strength 0.5 keep ceil(2.5) = 3, so 2
            // are removed.
            int numberToRemove = m_groups.count() - UnityEngine.Mathf.CeilToInt(m_groups.count() * groupStrength);
            // Strength is reset so the kept groups are not scaled a second time in the unit loop
            // below.
            groupStrength = 1.0f;
            for (int i = 0; i < numberToRemove; ++i)
            {

                int numElements = groupIndicesArray.count();
                // Picks among the indices still left, so the same group cannot be removed twice.
                int numberToRemoveAt = RandomNumbers.NextNumber() % numElements;
                groupIndicesArray.removeObjectAtIndex(numberToRemoveAt);
            }
        }

        NSMutableArray finalPartyArray = new NSMutableArray();

        for (int i = 0; i < groupIndicesArray.count(); ++i)
        {

            NSMutableDictionary groupDictionary = new NSMutableDictionary();

            // Maps the surviving position back to the group's place in m_groups.
            NSValue val = (NSValue)m_groups.objectAtIndex(groupIndicesArray.objectAtIndex(i).intValue());
            MonsterGroupInstance inst = (MonsterGroupInstance)val.pointerValue();
            string sql = NSString.stringWithFormat("SELECT * FROM CharacterSheets WHERE id=%i", inst.m_csid);
            // Every stat below comes from row 0 of this character sheet query.
            SQLResult res = new SQLResult(Database.it().queryDatabase(sql));
            string unitType = Localisation.GetLocalisedString(res.stringForColumn(0, "display_name"));

            groupDictionary.setObjectforKey(NSNumber.numberWithInt(inst.m_csid), "csid");
            groupDictionary.setObjectforKey(NSNumber.numberWithInt(2), "player");

            // Only the first surviving group is flagged; if group 0 was removed, the next kept
            // group gets the flag.
            if (i == 0)
            {
                groupDictionary.setObjectforKey(NSNumber.numberWithBool(true), "dropsloot");
            }

            NSMutableArray unitsArray = new NSMutableArray();

            // With strength 1 this equals the rolled count, and a count of 0 yields a group with
            // no units.
            for (int j = 0; j < UnityEngine.Mathf.CeilToInt(inst.m_count * groupStrength); ++j)
            {

                NSMutableDictionary unitDictionary = new NSMutableDictionary();
                unitDictionary.setObjectforKey(unitType, "name");

                // The name is chosen by position among the surviving groups, not by original slot,
                // so removing groups shifts which name each group gets.
                if (j == 0 && (m_overrideNames != null) && i < m_overrideNames.count())
                {
                    unitDictionary.setObjectforKey(m_overrideNames.objectAtIndex(i), "name");
                    unitDictionary.setObjectforKey(true, "custom_name");
                }

                int wounds = 0;

                NSMutableDictionary stats = new NSMutableDictionary();

                int move = res.intForColumn(0, "move");
                int ws = res.intForColumn(0, "weapon_skill");
                int bs = res.intForColumn(0, "ballistic_skill");
                int str = res.intForColumn(0, "strength");
                int db = res.intForColumn(0, "damage_dice");
                int t = res.intForColumn(0, "toughness");

                int i_ = res.intForColumn(0, "initiative");

                int luck = res.intForColumn(0, "luck");
                int wp = res.intForColumn(0, "willpower");
                int wis = res.intForColumn(0, "wisdom");

                int ep = res.intForColumn(0, "escape_pinning");

                int baseDamage = res.intForColumn(0, "base_damage");



                string woundsString = res.stringForColumn(0, "wounds");
                // Inside a dungeon, wounds, attacks and ranged attacks are rolled from the
                // column's formula for each unit, so units of one group can differ; outside, the
                // column is read as a plain number.
                wounds = Dungeon.isActive() ? DiceMaths.it().getResultFromStringForDungeon(woundsString, DiceRollMode.eDiceRollResult) : res.intForColumn(0, "wounds");

                string attacksString = res.stringForColumn(0, "attacks");
                int attacks = Dungeon.isActive() ? DiceMaths.it().getResultFromStringForDungeon(attacksString, DiceRollMode.eDiceRollResult) : res.intForColumn(0, "attacks");


                string rangedString = res.stringForColumn(0, "ranged_attacks");
                int rangedAttacks = Dungeon.isActive() ? DiceMaths.it().getResultFromStringForDungeon(rangedString, DiceRollMode.eDiceRollResult) : res.intForColumn(0, "ranged_attacks");
                    

                // Stats are keyed by the strings "0" to "16" in a fixed order that readers of
                // "charactersheet" rely on; keys 14 and 15 are always 0.
                stats.setObjectforKey(NSNumber.numberWithInt(move), NSNumber.numberWithInt(0).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(ws), NSNumber.numberWithInt(1).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(bs), NSNumber.numberWithInt(2).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(str), NSNumber.numberWithInt(3).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(db), NSNumber.numberWithInt(4).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(t), NSNumber.numberWithInt(5).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(wounds), NSNumber.numberWithInt(6).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(i_), NSNumber.numberWithInt(7).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(attacks), NSNumber.numberWithInt(8).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(luck), NSNumber.numberWithInt(9).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(wp), NSNumber.numberWithInt(10).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(wis), NSNumber.numberWithInt(11).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(ep), NSNumber.numberWithInt(12).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(rangedAttacks), NSNumber.numberWithInt(13).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(0), NSNumber.numberWithInt(14).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(0), NSNumber.numberWithInt(15).stringValue());
                stats.setObjectforKey(NSNumber.numberWithInt(baseDamage), NSNumber.numberWithInt(16).stringValue());
                unitDictionary.setObjectforKey(stats, "charactersheet");

                NSMutableDictionary stand = new NSMutableDictionary();
                unitDictionary.setObjectforKey(stand, "stand");
                unitDictionary.setObjectforKey(true, "mini");

                NSMutableArray states = new NSMutableArray();
                // Every unit starts with the idle state as its only state.
                states.addObject(UnitStateIdle.getNameStatic());
                unitDictionary.setObjectforKey(states, "states");

                // Three talents are added to every unit: move_st, gethit carrying the same wounds
                // as stat 6, and firstattack with value 1.
                NSMutableArray talents = new NSMutableArray();
                NSMutableDictionary dict = new NSMutableDictionary();
                dict.setObjectforKey("move_st", "type");
                talents.addObject(dict);
                NSMutableDictionary dict2 = new NSMutableDictionary();
                dict2.setObjectforKey("gethit", "type");
                dict2.setObjectforKey(NSNumber.numberWithInt(wounds), "wounds");
                talents.addObject(dict2);
                NSMutableDictionary dict3 = new NSMutableDictionary();
                dict3.setObjectforKey("firstattack", "type");
                dict3.setObjectforKey(NSNumber.numberWithFloat(1.0f), "value");
                talents.addObject(dict3);

                // For each weighting from 0 upward, one talent linked at that weighting is picked
                // at random. The loop stops at the first weighting with no links: if 0 and 1 have
                // links, 2 has none and 3 has some, only weightings 0 and 1 are used.
                for (int talentWeighting = 0; talentWeighting < 20; ++talentWeighting)
                {
                    SQLResult sqlRes = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT talent_id FROM linkCharacterTalent WHERE character_id=%i AND use_weighting=%i", inst.m_csid, talentWeighting)));
                    int talentRows = sqlRes.getRowCount();
                    if (talentRows == 0) {
                        break;
                    }
                    int chosenRow = (int)(Dungeon.it ().rand () % talentRows);
                    NSMutableDictionary sqlRow = sqlRes.getSQLRow(chosenRow);
                    int talentId = sqlRow.objectForKey("talent_id").intValue();
                    SQLResult res2 = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", talentId)));
                    NSMutableDictionary talentDict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name",res2.getSQLRow(0));
                    talents.addObject(talentDict);

                    // Every dependent talent of the chosen one is appended after it, each fetched
                    // by the id in column 0 of its row.
                    SQLResult res3 = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT dependent_talent_id FROM linkTalentDependencies WHERE talent_id=%i", talentId)));
                    int childRows = res3.getRowCount();
                    for (int childLoop=0;childLoop<childRows;++childLoop)
                    {
                        SQLResult res4 = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", res3.intForColumnIndex(childLoop, 0))));
                        NSMutableDictionary childTalentDict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", res4.getSQLRow(0));
                        talents.addObject(childTalentDict);
                    }

                }
                unitDictionary.setObjectforKey(talents, "talents");
                // A random whole degree from 0 to 359 converted to radians: 90 gives 90 / 180 *
                // PI, about 1.571.
                unitDictionary.setObjectforKey(NSNumber.numberWithFloat((float)(DiceMaths.it().rand() % 360) / 180.0f * (float)Math.PI),"facing");


                unitsArray.addObject(unitDictionary);
            }

            groupDictionary.setObjectforKey(unitsArray, "units");

            finalPartyArray.addObject(groupDictionary);
        }

        return finalPartyArray;

    }

}

public class MonsterTable
{
    /// <summary>
    /// All MonsterTable rows, loaded once by either constructor and looked up by id afterwards.
    /// </summary>
    private SQLResult m_monsterTable;
    /// <summary>
    /// Points at m_internalDice unless setDice supplied another dice.
    /// </summary>
    private Dice m_dice;

    /// <summary>
    /// The only dice whose seed is saved by _saveDictionary and restored by the dictionary
    /// constructor.
    /// </summary>
    private Dice m_internalDice = new Dice();

	public MonsterTable()
    {
        // Seeds from the current time in file-time form, cast to int.
        m_internalDice.setSeed((int)DateTime.Now.ToFileTime());
        m_dice = m_internalDice;
        string sql = "SELECT * FROM MonsterTable";
        m_monsterTable = new SQLResult(Database.it().queryDatabase(sql));
    }

    /// <summary>
    /// Restores the saved seed; with a null dictionary the internal dice keeps its default seed and
    /// m_dice stays null until setDice is called.
    /// </summary>
    public MonsterTable(NSMutableDictionary dictionary)
    {
        if (dictionary!=null)
        {
            m_internalDice.setSeed((int)dictionary.objectForKey("m_internalDice.seed").unsignedIntValue());
            m_dice = m_internalDice;
        }
        string sql = "SELECT * FROM MonsterTable";
        m_monsterTable = new SQLResult(Database.it().queryDatabase(sql));
    }

    public virtual void Dispose()
    {
        if (m_monsterTable!=null)
        {
            m_monsterTable.Dispose();
        }
    }

	public virtual void _saveDictionary(NSMutableDictionary dictionary)
	{
        // Writes the seed under the same key the dictionary constructor reads back.
        dictionary.setObjectforKey((float)NSNumber.numberWithUnsignedInt(m_internalDice.getSeed()), "m_internalDice.seed");

	}


    /// <summary>
    /// Passing null switches back to the internal dice.
    /// </summary>
    public void setDice(Dice dice)
    {
        if (dice == null)
        {
            m_dice = m_internalDice;
        }
        else
        {
            m_dice = dice;
        }
    }

    /// <summary>
    /// The condition is appended after the table name, so it must be a complete clause such as a
    /// WHERE part; ids come back in query row order.
    /// </summary>
    public static NSMutableArray generateStandardMonsterTable(string sqlCondition)
    {
        string sqlGetTable = NSString.stringWithFormat("SELECT id FROM MonsterTable %",sqlCondition);
        
        SQLResult monstersForLevel = new SQLResult(Database.it().queryDatabase(sqlGetTable));
        NSMutableArray monsterTableRow = new NSMutableArray();
        
        for (int i = 0; i < monstersForLevel.getRowCount(); ++i)
        {
            monsterTableRow.addObject((NSNumber)NSNumber.numberWithInt(monstersForLevel.intForColumn(i, "id")));
        }
        
        return monsterTableRow;
    }

    /// <summary>
    /// Runs the query exactly as given; its rows must have an id column.
    /// </summary>
    public static NSMutableArray generateWithSQLQuery(string sqlCondition)
    {
        SQLResult monstersForLevel = new SQLResult(Database.it().queryDatabase(sqlCondition));
        NSMutableArray monsterTableRow = new NSMutableArray();

        for (int i = 0; i < monstersForLevel.getRowCount(); ++i)
        {
            monsterTableRow.addObject((NSNumber)NSNumber.numberWithInt(monstersForLevel.intForColumn(i, "id")));
        }

        return monsterTableRow;
    }

    /// <summary>
    /// Each region picks its own table, and any other region falls back to the Stirland table. The
    /// level is stored 1-based, so levelStarting0 2 queries level=3. The denizen test is wrapped in
    /// parentheses so the optional OR stays inside the level and objective filter.
    /// </summary>
    public static NSMutableArray generateWhiteQuestTable(WQMapRegion region, int levelStarting0, WQDenizen primaryDenizens, WQDenizen secondaryDenizen, bool isObjective)
    {

        string tableName = null;
        switch (region)
        {
            case WQMapRegion.eWQMapRegionFirst:
                tableName = "MonsterTableStirland";
                break;
            case WQMapRegion.eWQMapRegionAverland:
                tableName = "MonsterTableAverland";
                break;
            case WQMapRegion.eWQMapRegionReikland:
                tableName = "MonsterTableReikland";
                break;
            default:
                tableName="MonsterTableStirland";
                break;
        }
        string sqlQuery = NSString.stringWithFormat("SELECT * FROM % WHERE level=%i AND is_objective=% AND (denizens_id=%i", tableName, levelStarting0+1, isObjective ? "1" : "0",primaryDenizens);
        if (secondaryDenizen != WQDenizen.eWQDenizenNone)
        {
            sqlQuery += NSString.stringWithFormat(" OR denizens_id=%i",secondaryDenizen);
        }
        // Closes the parenthesis opened in the base query whether or not a secondary denizen was
        // added.
        sqlQuery += ")";
        return MonsterTable.generateWithSQLQuery(sqlQuery);
    }

    /// <summary>
    /// Returns null when neither denizen flag is set; with both set, rows of either denizen type
    /// match.
    /// </summary>
    public static NSMutableArray generateUndeadDenizensTable(int levelStarting0, bool skeletonsAndNecromancers, bool vampiresAndZombies)
    {
        if (!skeletonsAndNecromancers && !vampiresAndZombies)
        {
            return null;
        }


        string sqlQuery = NSString.stringWithFormat("SELECT * FROM MonsterTableUndead WHERE level=%i", levelStarting0+1);
        if (skeletonsAndNecromancers && vampiresAndZombies)
        {
            sqlQuery += NSString.stringWithFormat(" AND (denizens_id=%i OR denizens_id=%i)", WQDenizen.eWQDenizenSkeletonsNecromancer, WQDenizen.eWQDenizenZombiesVampires);
        }
        else if (skeletonsAndNecromancers)
        {
            sqlQuery += NSString.stringWithFormat(" AND denizens_id=%i", WQDenizen.eWQDenizenSkeletonsNecromancer);
        }
        else if (vampiresAndZombies)
        {
            sqlQuery += NSString.stringWithFormat(" AND denizens_id=%i", WQDenizen.eWQDenizenZombiesVampires);
        }

        return MonsterTable.generateWithSQLQuery(sqlQuery);
    }

    public static WQRace getRaceForMonster(int monsterTableID, int slot)
    {
        // The slot number selects which csid_ column of the monster row is joined, so slot 2 finds
        // the race of that row's second group.
        string sqlQuery = NSString.stringWithFormat("SELECT race_id FROM CharacterSheets INNER JOIN MonsterTable ON MonsterTable.csid_%i=CharacterSheets.id AND MonsterTable.id=%i", slot, monsterTableID);
        SQLResult result = new SQLResult(Database.it().queryDatabase(sqlQuery));
        if (result.getRowCount() < 1)
        {
            // A missing monster row or character sheet yields no row and so eWQRaceNone.
            return WQRace.eWQRaceNone;
        }
        return (WQRace)result.intForColumnIndex(0, 0);
    }

    public static string getUnitTypeForMonster(int monsterTableID, int slot)
    {
        string sqlQuery = NSString.stringWithFormat("SELECT display_name FROM CharacterSheets INNER JOIN MonsterTable ON MonsterTable.csid_%i=CharacterSheets.id AND MonsterTable.id=%i", slot, monsterTableID);
        SQLResult result = new SQLResult(Database.it().queryDatabase(sqlQuery));
        if (result.getRowCount() < 1)
        {
            // Returns an empty string when the row or sheet is not found.
            return string.Empty;
        }
        string unitType = StringFunctions.initWithString(Localisation.GetLocalisedString(result.stringForColumnIndex(0, 0)));

        return unitType;
    }

    public static string generateMonsterName(WQRace monsterRace)
    {
        string sqlQuery = NSString.stringWithFormat("SELECT name FROM EnemyNames WHERE race_id=%i",monsterRace);
        SQLResult result = new SQLResult(Database.it().queryDatabase(sqlQuery));
        if (result.getRowCount() < 1)
        {
            // A fixed fallback name is used when no names exist for the race.
            return "Grugnok";
        }
        // Picks a random row among the names for this race.
        string name = StringFunctions.initWithString(result.stringForColumnIndex(RandomNumbers.NextNumber() % result.getRowCount(), 0));
        return name;
    }

    /// <summary>
    /// An unknown id falls back to row id 1. A new MonsterParty is built on every call, so head
    /// counts are rolled again each time. outputDenizen is set from the chosen row before the party
    /// is built.
    /// </summary>
    public NSMutableArray requestMonstersWithMonsterTableID(int monsterTableID, ref WQDenizen outputDenizen, NSMutableArray overrideNames = null, float groupStrength = 1.0f)
    {
        int index = m_monsterTable.getRowIndexFromID(monsterTableID);
        if (index<0) {
            monsterTableID = 1;
            index = m_monsterTable.getRowIndexFromID(monsterTableID);
        }

        NSMutableDictionary monsterTableRow = m_monsterTable.getSQLRow(index);
        outputDenizen = (WQDenizen)monsterTableRow.objectForKey("denizens_id").intValue();

        MonsterParty party = new MonsterParty(monsterTableRow,overrideNames);

        return party.getPartyDictionaryArray(groupStrength);
        
    }

    /// <summary>
    /// Uses the same fallback to id 1 as requestMonstersWithMonsterTableID and returns the row's
    /// localised name.
    /// </summary>
    public string getNameForMonsterGroup(int monsterTableID)
    {
        int index = m_monsterTable.getRowIndexFromID(monsterTableID);
        if (index<0) {
            monsterTableID = 1;
            index = m_monsterTable.getRowIndexFromID(monsterTableID);
        }

        NSMutableDictionary monsterTableRow = m_monsterTable.getSQLRow(index);

        string res = Localisation.GetLocalisedString((string)monsterTableRow.objectForKey("name"));

        return res;
    }

}

public class MonsterTableSubset
{
    /// <summary>
    /// Ids from MonsterTable; Dispose releases this list even though it was passed in.
    /// </summary>
    private NSMutableArray m_monsterTableIDList;

    public MonsterTableSubset(NSMutableArray monsterTableIDList)
    {
        m_monsterTableIDList = monsterTableIDList;
    }

    public virtual void Dispose()
    {
        m_monsterTableIDList.release();
    }

    /// <summary>
    /// Returns 0 when the list is empty. Otherwise the roll minus one becomes a zero-based index:
    /// with 4 ids, a roll of 4 picks index 3.
    /// </summary>
    public int getRandomMonsterTableID()
    {
        int subsetSize = getSubsetSize();
        if (subsetSize < 1)
        {
            return 0;
        }
        int index = (Dungeon.it().rollDice(1, subsetSize) - 1);
        return m_monsterTableIDList.objectAtIndex(index).intValue();
    }

    public int getSubsetSize()
    {
        return m_monsterTableIDList.count();
    }

    public NSMutableArray getMonsterTableIDList()
    {
        return m_monsterTableIDList;
    }

}
