/*
 * Implements a talent that rolls three dice as the player's turn ends. On a matching pair it heals
 * up to two of the most hurt units among the owner and its adjacent friends; on a pair of ones it
 * damages all of them. onDungeonStateChangedFrom makes the roll, stores the pair value in m_pair
 * and queues a CATalentRoll for this talent only when the result would do something.
 * performMechanic reads m_pair to choose between damage and healing, so the value must survive
 * between the two calls. Damage comes from the faildamage setting, and each heal equals the pair
 * value.
 */
using System;
using UnityEngine;
public class UnitTalentRingOfJade : IUnitTalent
{
    public UnitTalentRingOfJade(NSMutableDictionary dict) : base(dict)
    {
        // Fail damage is read as an integer, although the editor field is a string.
        m_failDamage = (dict.objectForKey("faildamage")).intValue();
        m_successSoundEffect = (string)(dict.objectForKey("successsoundeffect"));
        m_failSoundEffect = (string)(dict.objectForKey("failsoundeffect"));
    }



    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

    /// <summary>
    /// Lists one required field, fail damage at pindex 0, and two optional sound effect names at
    /// pindex 1 and 2.
    /// </summary>
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();

        dict.setObjectforKey(getNameStatic(), "name");
        int index = 0;
        //required
        {
            NSMutableDictionary required = new NSMutableDictionary();

            {
                NSMutableDictionary dictEffect = new NSMutableDictionary();
                dictEffect.setObjectforKey("Fail damage", "name");
                dictEffect.setObjectforKey("Dicemaths, not on unit", "tooltip");
                dictEffect.setObjectforKey(NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeString), "type");
                dictEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
                dictEffect.setObjectforKey("", "sql");
                required.setObjectforKey(dictEffect, NSNumber.numberWithInt(index).stringValue());
                index++;
            }

            dict.setObjectforKey(required, "required");
        }

        //optional
        {
            NSMutableDictionary optional = new NSMutableDictionary();

            {
                NSMutableDictionary dictEffect = new NSMutableDictionary();
                dictEffect.setObjectforKey("Success Sound Effect", "name");
                dictEffect.setObjectforKey("", "tooltip");
                dictEffect.setObjectforKey(NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeString), "type");
                dictEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
                dictEffect.setObjectforKey("", "sql");
                optional.setObjectforKey(dictEffect, NSNumber.numberWithInt(index).stringValue());
                index++;
            }

            {
                NSMutableDictionary dictEffect = new NSMutableDictionary();
                dictEffect.setObjectforKey("Fail Sound Effect", "name");
                dictEffect.setObjectforKey("", "tooltip");
                dictEffect.setObjectforKey(NSNumber.numberWithInt(eUnitTalentItemType.eUnitTalentItemTypeString), "type");
                dictEffect.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
                dictEffect.setObjectforKey("", "sql");
                optional.setObjectforKey(dictEffect, NSNumber.numberWithInt(index).stringValue());
                index++;
            }

            dict.setObjectforKey(optional, "optional");
        }
        return dict;
    }

    /// <summary>
    /// Reads p1 as faildamage and p2 and p3 as the success and fail sounds. A missing fail damage
    /// leaves its key out, while a missing or empty sound is stored as an empty string.
    /// </summary>
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        object idSql = sql.objectForKey("id");
        if (idSql != null)
        {
            dict.setObjectforKey(idSql, "id");
        }
        object typeSql = sql.objectForKey(typeIdentifier);
        if (typeSql != null)
        {
            dict.setObjectforKey(typeSql, "type");
        }
        int pindex = 1;
        //required
        {
            {
                NSObject failDamage = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));

                if (failDamage != null)
                {
                    dict.setObjectforKey(failDamage, "faildamage");
                }
                pindex++;
            }
        }

        //optional
        {
            {
                NSObject successSoundEffect = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
                if (successSoundEffect == null || (typeof(string).IsInstanceOfType(successSoundEffect.GetObject()) && successSoundEffect.GetObject().Equals(string.Empty)))
                {
                    successSoundEffect = new NSObject(string.Empty);
                }
                dict.setObjectforKey(successSoundEffect, "successsoundeffect");
                pindex++;
            }

            {
                NSObject failSoundEffect = (NSObject)(sql.objectForKey(NSString.stringWithFormat("p%i", pindex)));
                if (failSoundEffect == null || (typeof(string).IsInstanceOfType(failSoundEffect.GetObject()) && failSoundEffect.GetObject().Equals(string.Empty)))
                {
                    failSoundEffect = new NSObject(string.Empty);
                }
                dict.setObjectforKey(failSoundEffect, "failsoundeffect");
                pindex++;
            }
        }
        return dict;
    }


    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentRingOfJade(dict);
    }



    public static string getNameStatic()
    {
        return "ring_of_jade";
    }

    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }

    public override bool respondsToIUnitTalent(string typeName)
    {
        return (typeName.Equals(getNameStatic()) || IUnitTalentRespondsToIUnitTalent(typeName));
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void onDungeonStateChangedFrom(string stateName)
    {
        base.onDungeonStateChangedFrom(stateName);
        // Only leaving the player turn triggers the roll, and the base handler runs first.
        if (stateName != DungeonStatePlayerTurn.getNameStatic())
        {
            return;
        }

        // A dead or unplaced owner makes no roll, so m_pair keeps the value from the last roll.
        if (!getOwner().isAlive() || !getOwner().isPlaced())
        {
            return;
        }

        // allowSplit becomes true when the owner or any adjacent friend has wounds below its
        // maximum, meaning a heal would have someone to land on.
        bool allowSplit = false;
        UnitList units = new UnitList();
        units.Add(getOwner());
        getOwner().getListOfAdjacentFriends(units);
        foreach (Unit otherUnit in units)
        {
            if (otherUnit.getWounds() < otherUnit.getProperty(eCharacterProperty.eMaxWounds))
            {
                allowSplit = true;
                break;
            }
        }
        // Reset so that a roll with no pair leaves 0, which queues nothing.
        m_pair = 0;

        int[] rnums = new int[3];
        for(int n = 0; n < 3; n++)
        {
            rnums[n] = Dungeon.it().rollD6();
            // Each die is compared with all earlier dice, and any later match overwrites m_pair.
            // Rolls of 3, 1, 3 give 3, rolls of 1, 1, 5 give 1, and a triple of 2s gives 2.
            for (int m = 0; m < n; m++)
            {
                if (rnums[n] == rnums[m])
                {
                    m_pair = rnums[n];
                }
            }
        }
        // A pair of ones always acts, even when nobody is hurt, because it deals damage. A higher
        // pair acts only when allowSplit shows that someone can be healed.
        if ((m_pair > 1 && allowSplit) || m_pair == 1)
        {
            CATalentRoll talentRoll = new CATalentRoll(this);
            talentRoll.setEnableCameraControl(true);
            Choreographer.it().queueChoreographedAction(talentRoll);
        }
    }

    public override bool rollForMechanic()
    {
        return true;
    }

    public override void performMechanic()
    {
        UnitList units = new UnitList();
        units.Add(getOwner());
        getOwner().getListOfAdjacentFriends(units);
        // Combat text is placed at the translation column of the owner's transform, while the
        // sounds below use getPosition.
        CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());
        Vector4 position = getOwner().getPosition();

        // A pair of ones is the failing branch: every unit in the list, owner first, takes
        // m_failDamage.
        if (m_pair == 1)
        {
            bool first = true;
            bool damageDone = false;
            foreach (Unit otherUnit in units)
            {
                // The owner is given no hit position, and each adjacent friend is given the
                // owner's position.
                otherUnit.getGetHitTalent().takeDamage(m_failDamage, (first ? (Vector4?)null : position), true);
                damageDone = true;
                // A unit that is dead or off the board after the damage fires the
                // kill-instead-of-heal achievement event.
                if (!otherUnit.isAlive() || !otherUnit.isPlaced())
                {
                    AchievementManager.it().eventTriggered(eAchievementEvent.eSpecialKillInsteadOfHeal, 0);
                }
                first = false;
            }
            if (damageDone)
            {
                AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_negative_buff, eAudioChannel.eAudioChannelCombat, position, false);
            }
        }
        else
        {
            // Two picks are made. Each pick takes the unit with the lowest ratio of wounds to
            // maximum wounds, provided it is below 1, and counts the heal already given to the
            // first pick.
            int numToHeal = 2;
            int[] healAmount = new int[numToHeal];
            Unit[] healTargets = new Unit[numToHeal];
            for (int n = 0; n < numToHeal; n++)
            {
                Unit bestTarget = null;
                float hScale = 1.0f;
                foreach (Unit otherUnit in units)
                {
                    // Example with a pair of 4s, owner at 2/6 and friend at 5/6. The first pick is
                    // the owner at 0.33. On the second pick the owner counts as (2+4)/6 = 1.0,
                    // which is not below 1, so the friend at 0.83 wins and each receives 4.
                    float scale = (float)(otherUnit.getWounds() + ((object)otherUnit == (object)healTargets[0] ? healAmount[0] : 0)) / otherUnit.getProperty(eCharacterProperty.eMaxWounds);
                    if (scale < hScale)
                    {
                        hScale = scale;
                        bestTarget = otherUnit;
                    }
                }
                // When every unit is at full wounds, no pick is made; if this happens on the first
                // pick, both slots stay empty and no heal sound plays.
                if (bestTarget == null)
                {
                    break;   //no target to heal
                }
                // With a pair of 3s, owner at 1/10 and friend at 8/10, the owner scores 0.4 on the
                // second pick, beats the friend's 0.8, and receives 6 in one heal while the second
                // slot stays empty.
                if ((object)bestTarget == (object)healTargets[0])
                {
                    //heal them again by adding to previous amount
                    healAmount[0] += m_pair;
                }
                else
                {
                    //allocate a new healTarget
                    healTargets[n] = bestTarget;
                    healAmount[n] = m_pair;
                }
            }
            bool healDone = false;
            for (int n = 0; n < numToHeal; n++)
            {
                // Slots fill in order, so the first empty slot ends the list.
                if (healTargets[n] == null)
                {
                    break;
                }
                else
                {
                    healDone = true;
                    // Healing a dead unit on hardcore difficulty fires the saved-by-ring event
                    // before the heal is applied.
                    if (!healTargets[n].isAlive() && Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore)
                    {
                        AchievementManager.it().eventTriggered(eAchievementEvent.eSpecialSavedByRingOfJade, 0);
                    }
                    UnitTalentGetHit getHitTalent = healTargets[n].getGetHitTalent();
                    getHitTalent.applyHealing(healAmount[n], true);
                    CombatManager.it().reportHealing(getOwner(), healTargets[n], healAmount[n]);
                }
            }
            if (healDone)
            {
                AudioManager.it().playSFXAtPosition(GlobalMembersMetaGameEnums.s_positive_buff, eAudioChannel.eAudioChannelCombat, position, false);
            }
        }
    }

    int m_failDamage;
    int m_double;
    int m_pair;
    string m_successSoundEffect;
    string m_failSoundEffect;
}
