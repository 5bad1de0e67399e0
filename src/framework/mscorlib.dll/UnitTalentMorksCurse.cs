/*
 * Applies a negative status effect that deals 1 damage to its unit every few turns. m_turnCounter
 * holds the turn on which the curse next fires. The constructor sets it to the current turn plus
 * the frequency when a dungeon is active. Each time the dungeon leaves the power phase state, the
 * counter is compared with the turn count; when the curse is due, the counter moves forward and
 * the damage is dealt through the owner's get-hit talent. The frequency comes from SQL column p1
 * under the key frequecy.
 */
using System;
using System.Xml.Serialization;

public class UnitTalentMorksCurse : IUnitTalent
{
    public UnitTalentMorksCurse(NSMutableDictionary dict) : base(dict)
    {
        m_frequecy = dict.objectForKey("frequecy").intValue();
        // Outside an active dungeon the counter is 0, so the first power phase exit after the
        // talent is added deals damage at once, as long as the turn count is 0 or more.
        m_turnCounter = Dungeon.isActive() ? (Dungeon.it().getTurnCount() + m_frequecy) : 0;
        setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
    }
    private int m_frequecy;
    private int m_turnCounter;

    #region class_construction
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), UnitTalentMorksCurse.create, getEditorExportDictionary, UnitTalentMorksCurse.convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        int paramIndex = 0;

        // gather required dict
        NSMutableDictionary required = new NSMutableDictionary();
        {
            // specific requirements
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Turn Count", "name");
                temp.setObjectforKey("Every x turns the curse takes effect", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                required.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
            }
        }
        dict.setObjectforKey(required, "required");

        // gather optional dict
        NSMutableDictionary optional = new NSMutableDictionary();
        {
            // specific requirements
            {
                // none
            }
        }
        dict.setObjectforKey(optional, "optional");

        return dict;
    }
    public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
    {
        int nextIndex = 0;
        NSMutableDictionary dict = new NSMutableDictionary();
        object temp = sql.objectForKey("id");
        if(temp != null)
        {
            dict.setObjectforKey(temp, "id");
        }
        temp = sql.objectForKey(typeIdentifier);
        if(temp != null)
        {
            dict.setObjectforKey(temp, "type");
        }

        // convert using pindex int ke
        // first index is 1
        nextIndex = 1;
        NSObject temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            // The key keeps the frequecy spelling that the constructor reads; the two must match.
            dict.setObjectforKey(temp2, "frequecy");
        }
        nextIndex++;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentMorksCurse(dict);
    }
    public static string getNameStatic()
    {
        return "morks_curse";
    }
    public override string getNameIUnitTalent()
    {
        return UnitTalentMorksCurse.getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        if (typeName.Equals(UnitTalentMorksCurse.getNameStatic()))
        {
            return true;
        }
        return base.IUnitTalentRespondsToIUnitTalent(typeName);
    }
    #endregion

    public override void Dispose()
    {
        base.Dispose();
    }

    // status effect interface
    public override void addToUnit(Unit owner)
    {
        base.addToUnit(owner);
        owner.addStatusEffect(this);
    }
    public override void removeFromUnit()
    {
        base.removeFromUnit();
        // Checked after base.removeFromUnit, so the status effect is removed only when an owner is
        // still returned.
        if (getOwner() != null)
        {
            getOwner().removeStatusEffect(this);
        }
    }
    
    // dungeon callback
    public override void onDungeonStateChangedFrom(string stateName)
    {
        base.onDungeonStateChangedFrom(stateName);
        if (stateName == DungeonStatePowerPhase.getNameStatic())
        {
            int turnCount = Dungeon.it().getTurnCount();
            // Example: added on turn 5 with frequency 3, the counter is 8. On turns 6 and 7 diff
            // is 2 and then 1, so nothing happens. On turn 8 diff is 0, so 1 damage is dealt and
            // the counter becomes 11. A frequency of 0 fires on every power phase exit.
            int diff = m_turnCounter - turnCount;
            if (diff < 1)
            {
                m_turnCounter = Dungeon.it().getTurnCount() + m_frequecy;

                // deal damage to player
                UnitTalentGetHit getHitTalent = getOwner().getGetHitTalent();
                getHitTalent.takeDamage(1, null, false);
            }            
        }
    }
}
