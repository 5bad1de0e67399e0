/*
 * Helpers for unit abilities and talents: a weighted random pick of a new trainer ability from the
 * database, adding or removing the talent linked to an ability, and building a readable multi-line
 * description of a talent. Ability and talent rows come from SQL queries through Database.it(),
 * and UnitTalentFactory turns a converted row into a talent. AutogenerateTalentDescription checks
 * the talent's type name against each known talent class in turn and appends localised lines for
 * each match. It calls processStatModTalents for stat modifier lines, once on the talent itself
 * and once more on the talent a timed proxy wraps.
 */
using System;

public static class GlobalMembersAbilityHelper
{
    /// <summary>
    /// Returns the id of an ability the unit's character can learn at its level plus two and
    /// doesn't already own, or 0 when no row qualifies. The pick is weighted: with weights 3, 1 and
    /// 6 (total 10) and a roll of 5, the tally runs 3, 4, 10, and the third row is chosen because
    /// 10 &gt; 5.
    /// </summary>
    internal static int GetWarriorNewAbility(Unit unit)
    {
        UnitMetadata meta = unit.getMetadata();
        string queryStr = "";

        // Both level bounds use level + 2, so an ability qualifies when its level_min to level_max
        // range contains that value; for example, a level 3 unit checks 5.
        queryStr = NSString.stringWithFormat("SELECT * FROM linkAbilitiesTrainer L INNER JOIN Abilities A ON L.ability_id = A.id WHERE L.character_id=%i AND A.level_min<=%i AND A.level_max>=%i ", meta.getCSID(), meta.getLevel() + 2, meta.getLevel() + 2);
        NSMutableDictionary d = meta.getAbilities();
        // Each ability the unit already has adds an exclusion clause, so known abilities are never
        // offered again.
        foreach (DictionaryValueItem I in d.Values)
        {
            queryStr += NSString.stringWithFormat("AND L.ability_id<>%i ", I.intValue());
        }

        SQLResult result = new SQLResult(Database.it().queryDatabase(queryStr));
        if (result.getRowCount() == 0)
            return 0;

        // The weights come from the same result rows that the selection loop walks, so totals and
        // tallies use identical values.
        int weightTotal = 0;
        for (int index = 0; index < result.getRowCount(); ++index)
        {
            weightTotal += result.intForColumn(index, "weight");
        }
        // When every weight is 0 the total becomes 1, which avoids a modulo by zero. num is then 0
        // and no tally exceeds it, so selectIndex stays 0 and the first row is returned.
        if (weightTotal == 0)
            weightTotal = 1;

        int num = RandomNumbers.NextNumber() % weightTotal;
        int selectIndex = 0;
        int tally = 0;
        for (int index = 0; index < result.getRowCount(); ++index)
        {
            // A row is picked when the running tally first passes num, so each row's chance
            // follows its share of the total weight.
            tally += result.intForColumn(index, "weight");
            if (tally > num)
            {
                selectIndex = index;
                break;
            }
        }

        return result.intForColumn(selectIndex, "ability_id");
    }

    /// <summary>
    /// Finds the talent linked to the ability through a subquery, builds it with the factory,
    /// attaches it to the unit and records it in the unit's save dictionary so it is kept with the
    /// unit's data. Nothing changes unless exactly one talent row matches.
    /// </summary>
    internal static void AddAbilityTalentToUnit(Unit unit, int abilityID)
    {
        UnitMetadata meta = unit.getMetadata();
        string queryStr = NSString.stringWithFormat("SELECT * FROM Talents WHERE id=(SELECT talent_id FROM Abilities WHERE id=%i)", abilityID);
        SQLResult talentIDResultBase = new SQLResult(Database.it().queryDatabase(queryStr));

        if (talentIDResultBase.getRowCount() != 1)  //< error condition, but recover without crash
            return;


        NSMutableDictionary talentDictionary = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", talentIDResultBase.getSQLRow(0));
        IUnitTalent talent = UnitTalentFactory.it().createObject(talentDictionary);
        talent.addToUnit(unit);
        unit.addTalentToSaveDictionary(talent);
    }

    /// <summary>
    /// Mirrors AddAbilityTalentToUnit: the same subquery gives the talent id, and the unit's own
    /// instance with that id is detached and dropped from its save dictionary. It reads row 0 and
    /// uses the returned talent directly, so the ability has to map to a talent the unit currently
    /// holds.
    /// </summary>
    internal static void RemoveAbilityTalentFromUnit(Unit unit, int abilityID)
    {
        UnitMetadata meta = unit.getMetadata();
        string queryStr = NSString.stringWithFormat("SELECT * FROM Talents WHERE id=(SELECT talent_id FROM Abilities WHERE id=%i)", abilityID);
        SQLResult talentIDResultBase = new SQLResult(Database.it().queryDatabase(queryStr));
        IUnitTalent talent = unit.getTalentWithID(talentIDResultBase.intForColumn(0, "id"));
        talent.removeFromUnit();
        unit.removeTalentFromSaveDictionary(talent);
    }

    /// <summary>
    /// Appends stat lines to statModifier and returns the result. Only UnitTalentStatModifier and
    /// UnitTalentAttackerStatModifier add anything; any other talent type comes back unchanged.
    /// </summary>
    internal static string processStatModTalents(IUnitTalent talent, string statModifier)
    {
        if (talent.getNameIUnitTalent() == UnitTalentStatModifier.getNameStatic())
        {
            string statString = string.Empty;
            UnitTalentStatModifier statModTalent = (UnitTalentStatModifier)talent;
            bool berserkerOnly = statModTalent.getBerserkOnly();
            // find changes in property
            for (int i = 0; i < (int)eCharacterProperty.eCharacter_NUMPROPERTIES; i++)
            {
                int value = 0;
                // With an owner, the resolved modifier is read directly; without one, the dice
                // string is evaluated by DiceMaths in eDiceRollResult mode.
                if (statModTalent.getOwner() != null)
                {
                    // can use static value from memory
                    value = statModTalent.getPropertyModifier((eCharacterProperty)i);
                }
                else
                {
                    string dieString = statModTalent.getStringPropertyModifier((eCharacterProperty)i);
                    value = DiceMaths.it().getResultFromString(dieString, DiceRollMode.eDiceRollResult);
                }
                if ((eCharacterProperty)i == eCharacterProperty.eCharacter_toHitMelee)
                {
                    // The ends of the range fold into the two-step messages: -3 gives the minus-2
                    // line and 5 gives the plus-2 line.
                    if (value <= -2)
                        statString += Localisation.GetLocalisedString("TALENT_MINUS_2_TO_HIT_MELEE") + "\n";
                    else if (value <= -1)
                        statString += Localisation.GetLocalisedString("TALENT_MINUS_1_TO_HIT_MELEE") + "\n";
                    else if (value >= 2)
                        statString += Localisation.GetLocalisedString("TALENT_PLUS_2_TO_HIT_MELEE") + "\n";
                    else if (value >= 1)
                        statString += Localisation.GetLocalisedString("TALENT_PLUS_1_TO_HIT_MELEE") + "\n";
                }
                if ((eCharacterProperty)i == eCharacterProperty.eCharacter_toHitRanged)
                {
                    if (value <= -2)
                        statString += Localisation.GetLocalisedString("TALENT_MINUS_2_TO_HIT_RANGED") + "\n";
                    else if (value <= -1)
                        statString += Localisation.GetLocalisedString("TALENT_MINUS_1_TO_HIT_RANGED") + "\n";
                    else if (value >= 2)
                        statString += Localisation.GetLocalisedString("TALENT_PLUS_2_TO_HIT_RANGED") + "\n";
                    else if (value >= 1)
                        statString += Localisation.GetLocalisedString("TALENT_PLUS_1_TO_HIT_RANGED") + "\n";
                }
                if (GlobalMembersBoardColourAsset.s_characterPropertyNames[i].Length > 0)
                {
                    // Speed and AC print with the sign flipped, so a modifier of 2 shows as "-2
                    // <name>" and -1 as "+1 <name>". The continue skips the ordinary signed line
                    // below.
                    if ((eCharacterProperty)i == eCharacterProperty.eCharacter_speed || (eCharacterProperty)i == eCharacterProperty.eCharacter_acTotal)
                    {
                        if (value > 0)
                            statString += "-" + value + " " + Localisation.GetLocalisedString(GlobalMembersBoardColourAsset.s_characterPropertyNames[i]) + "\n";
                        else if (value < 0)
                            statString += "+" + (-value) + " " + Localisation.GetLocalisedString(GlobalMembersBoardColourAsset.s_characterPropertyNames[i]) + "\n";
                        continue;
                    }

                    // Other properties print their own sign: 3 gives "+3 <name>", while -2 gives
                    // "-2 <name>" because the number already carries the minus.
                    if (value > 0)
                        statString += "+" + value + " " + Localisation.GetLocalisedString(GlobalMembersBoardColourAsset.s_characterPropertyNames[i]) + "\n";
                    else if (value < 0)
                        statString += value + " " + Localisation.GetLocalisedString(GlobalMembersBoardColourAsset.s_characterPropertyNames[i]) + "\n";
                }
            }

            // Lines are gathered in statString first so the berserk heading is added only when at
            // least one line exists.
            if (statString.Length > 0)
            {
                if (berserkerOnly)
                    statModifier += Localisation.GetLocalisedString("WHEN_BERSERK") + ":\n " + statString;
                else
                    statModifier += statString;
            }
        }

        // Attacker modifiers produce only the two to-be-hit lines, added straight to statModifier
        // with no heading; values for other properties are read but add nothing.
        if (talent.getNameIUnitTalent() == UnitTalentAttackerStatModifier.getNameStatic())
        {
            UnitTalentAttackerStatModifier statModTalent = (UnitTalentAttackerStatModifier)talent;
            // find changes in property
            for (int i = 0; i < (int)eCharacterProperty.eCharacter_NUMPROPERTIES; i++)
            {
                int value = statModTalent.getAttackerPropertyModifier((eCharacterProperty)i);
                if ((eCharacterProperty)i == eCharacterProperty.eCharacter_toHitMelee)
                {
                    if (value <= -2)
                        statModifier += Localisation.GetLocalisedString("TALENT_MINUS_2_TO_BE_HIT_MELEE") + "\n";
                    else if (value <= -1)
                        statModifier += Localisation.GetLocalisedString("TALENT_MINUS_1_TO_BE_HIT_MELEE") + "\n";
                    else if (value >= 2)
                        statModifier += Localisation.GetLocalisedString("TALENT_PLUS_2_TO_BE_HIT_MELEE") + "\n";
                    else if (value >= 1)
                        statModifier += Localisation.GetLocalisedString("TALENT_PLUS_1_TO_BE_HIT_MELEE") + "\n";
                    continue;
                }
                if ((eCharacterProperty)i == eCharacterProperty.eCharacter_toHitRanged)
                {
                    if (value <= -2)
                        statModifier += Localisation.GetLocalisedString("TALENT_MINUS_2_TO_BE_HIT_RANGED") + "\n";
                    else if (value <= -1)
                        statModifier += Localisation.GetLocalisedString("TALENT_MINUS_1_TO_BE_HIT_RANGED") + "\n";
                    else if (value >= 2)
                        statModifier += Localisation.GetLocalisedString("TALENT_PLUS_2_TO_BE_HIT_RANGED") + "\n";
                    else if (value >= 1)
                        statModifier += Localisation.GetLocalisedString("TALENT_PLUS_1_TO_BE_HIT_RANGED") + "\n";
                    continue;
                }
            }
        }
        return statModifier;
    }

    /// <summary>
    /// Tests the talent's type name against each known type. The checks are separate ifs, so lines
    /// come out in this fixed order, and a type that none of them handles gives an empty string.
    /// </summary>
    internal static string AutogenerateTalentDescription(IUnitTalent talent)
    {
        string talentString = string.Empty;

        if (talent.getNameIUnitTalent() == UnitSkillAddPower.getNameStatic())
        {
            UnitSkillAddPower powerTalent = (UnitSkillAddPower)talent;
            string amtDiceString = powerTalent.getPowerAdded();

            int amtLow = 0, amtHigh = 0;
            DiceMaths.it().getResultBoundsFromString(amtDiceString, ref amtLow, ref amtHigh);

            // Equal bounds print one number and a range prints low - high; for example, bounds 2
            // and 12 give "<power store> 2 - 12". Bounds of 0 and 0 print the replenishing text
            // instead of a number.
            if (amtLow == amtHigh)
            {
                if (amtLow == 0)
                    talentString += Localisation.GetLocalisedString("LOC_REPLENISHING") + " " + Localisation.GetLocalisedString("LOC_POWER_STORE") + "\n";
                else
                    talentString += Localisation.GetLocalisedString("LOC_POWER_STORE") + " " + amtLow + "\n";
            }
            else
            {
                talentString += Localisation.GetLocalisedString("LOC_POWER_STORE") + " " + amtLow + " - " + amtHigh + "\n";
            }
        }

        // Each flag that is set adds its own line, and all of them reuse the same getValue()
        // truncated to int.
        if (talent.getNameIUnitTalent() == UnitTalentWithValue.getNameStatic())
        {
            UnitTalentWithValue talentValue = (UnitTalentWithValue)talent;
            if (talentValue.isHeartseeker())
                talentString += Localisation.GetLocalisedString("HEARTSEEKER_DESC") + "\n";
            if (talentValue.isAlterPowerRoll())
                talentString += "+" + ((int)talentValue.getValue()) + " " + Localisation.GetLocalisedString("LOC_POWER") + "\n";
            if (talentValue.isAlterPowerCost())
            {
                // A positive value reads as an increase and anything else, including 0, as a
                // decrease; Math.Abs prints only the size, so -2 gives "decreases by 2".
                if (talentValue.getValue() > 0.0f)
                    talentString += Localisation.GetLocalisedString("INCREASES_SPELL_COST_BY") + " " + Math.Abs((int)talentValue.getValue()) + "\n";
                else
                    talentString += Localisation.GetLocalisedString("DECREASES_SPELL_COST_BY") + " " + Math.Abs((int)talentValue.getValue()) + "\n";
            }
            if (talentValue.isAlterBurnDamage())
                talentString += "+" + ((int)talentValue.getValue()) + " " + Localisation.GetLocalisedString("BURN_DAMAGE") + "\n";
            if (talentValue.isAlterBurnDuration())
                talentString += "+" + ((int)talentValue.getValue()) + " " + Localisation.GetLocalisedString("BURN_DURATION") + "\n";
        }

        // Runs for every talent and returns the text unchanged for non-stat talents, so stat lines
        // follow any power or value lines added above.
        talentString = processStatModTalents(talent, talentString);

        // The localised description is preferred; failing that, a display name is prefixed with
        // the chance-to text, and a dodge talent with neither adds nothing.
        if (talent.getNameIUnitTalent() == UnitTalentDodge.getNameStatic())
        {
            string str = talent.getLocalisedDescription();
            if (str != null && !string.IsNullOrEmpty(str))
                talentString += str + "\n";
            else if (talent.getDisplayName() != null && talent.getDisplayName().Length > 0)
                talentString += Localisation.GetLocalisedString("CHANCE_TO") + " " + talent.getDisplayName() + "\n";
        }

        if (talent.getNameIUnitTalent() == UnitTalentHealOnEvent.getNameStatic())
        {
            UnitTalentHealOnEvent healing = (UnitTalentHealOnEvent)talent;
            string amtDiceString = healing.getHealingString();
            int amtLow = 0, amtHigh = 0;
            DiceMaths.it().getResultBoundsFromString(amtDiceString, ref amtLow, ref amtHigh);
            // Same formatting as the power store above: one number for fixed healing, low - high
            // for a dice range, followed by the regenerate text.
            if (amtLow == amtHigh)
            {
                talentString += amtLow + " " + Localisation.GetLocalisedString("LOC_REGENERATE") + "\n";
            }
            else
            {
                talentString += amtLow + " - " + amtHigh + " " + Localisation.GetLocalisedString("LOC_REGENERATE") + "\n";
            }
        }

        if (talent.getNameIUnitTalent() == UnitSkillHealUnit.getNameStatic())
        {
            UnitSkillHealUnit healing = (UnitSkillHealUnit)talent;
            int amtLow = 0, amtHigh = 0;
            healing.getHealBounds(ref amtLow, ref amtHigh);
            // A lower bound above 700 prints the heals-all-wounds text instead of a number.
            // Otherwise equal bounds print one value, so 4 and 4 give "heals for 4 wounds".
            if (amtLow > 700)
            {
                talentString += Localisation.GetLocalisedString("HEALS_ALL_WOUNDS") + "\n";
            }
            else if (amtLow == amtHigh)
            {
                talentString += Localisation.GetLocalisedString("HEALS_FOR") + " " + amtLow + " " + Localisation.GetLocalisedString("STAT_WOUNDS") + "\n";
            }
            else
            {
                talentString += Localisation.GetLocalisedString("HEALS_FOR") + " " + amtLow + " - " + amtHigh + " " + Localisation.GetLocalisedString("STAT_WOUNDS") + "\n";
            }

            // The self-only note is added after the amount, whichever amount branch ran.
            if (healing.isSelfCast())
                talentString += Localisation.GetLocalisedString("ON_SELF_ONLY") + "\n";
        }

        // Projectile damage and the magic-user damage skill below are formatted the same way: low
        // - high when the dice give a range, one number when they don't.
        if (talent.getNameIUnitTalent() == UnitSkillProjectileMagic.getNameStatic())
        {
            UnitSkillProjectileMagic healing = (UnitSkillProjectileMagic)talent;
            string amtDiceString = healing.getDamageString();
            int amtLow = 0, amtHigh = 0;
            DiceMaths.it().getResultBoundsFromString(amtDiceString, ref amtLow, ref amtHigh);
            if (amtLow != amtHigh)
            {
                talentString += amtLow + " - " + amtHigh + " " + Localisation.GetLocalisedString("TALENT_DAMAGE") + "\n";
            }
            else
            {
                talentString += amtLow + " " + Localisation.GetLocalisedString("TALENT_DAMAGE") + "\n";
            }
        }

        if (talent.getNameIUnitTalent() == UnitSkillDamageMagicUsers.getNameStatic())
        {
            UnitSkillDamageMagicUsers healing = (UnitSkillDamageMagicUsers)talent;
            string amtDiceString = healing.getDamageDice();
            int amtLow = 0, amtHigh = 0;
            DiceMaths.it().getResultBoundsFromString(amtDiceString, ref amtLow, ref amtHigh);
            if (amtLow != amtHigh)
            {
                talentString += amtLow + " - " + amtHigh + " " + Localisation.GetLocalisedString("TALENT_DAMAGE") + "\n";
            }
            else
            {
                talentString += amtLow + " " + Localisation.GetLocalisedString("TALENT_DAMAGE") + "\n";
            }
        }

        // A timed proxy is described by the talent it wraps. That talent's dictionary is fetched
        // from TalentManager and deep-copied before the factory builds a temporary instance, so
        // the new object does not share the stored dictionary. The instance is disposed once its
        // stat lines have been added.
        if (talent.getNameIUnitTalent() == UnitTalentTimedProxy.getNameStatic())
        {
            UnitTalentTimedProxy healing = (UnitTalentTimedProxy)talent;
            int proxiedTalentId = healing.getProxiedTalentID();
            // grab talent from talentmanager
            NSDictionary temporaryDict = TalentManager.it().getDictionaryForTalentWithID(proxiedTalentId);      //< the true instance of the talent!
            NSMutableDictionary proxyTalentDict = temporaryDict.copyMutableDeep();
            IUnitTalent proxyTalent = UnitTalentFactory.it().createObject(proxyTalentDict);

            talentString = processStatModTalents(proxyTalent, talentString);

            // Talent ID 165 gets two extra fixed lines, a 1 - 6 heal and a whole-turn note, which
            // are not taken from its data.
            if (talent.getID() == 165)
            {
                talentString += Localisation.GetLocalisedString("HEALS_FOR") + " 1 - 6\n";
                talentString += Localisation.GetLocalisedString("TAKES_WHOLE_TURN") + "\n";
            }

            if (proxyTalent != null)
                proxyTalent.Dispose();
        }
        return talentString;
    }
};
