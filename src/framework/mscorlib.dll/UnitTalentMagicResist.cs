/*
 * Gives a unit a positive status effect that holds a resist amount and a resist chance, both built
 * from editor or SQL data. convertSQLDictionaryToGameDictionary turns an SQL row into the game
 * dictionary that the constructor reads. create wraps the constructor for the registrar, and
 * getEditorExportDictionary describes the same two parameters for the editor. Once added to a
 * unit, the talent is listed among that unit's status effects. rollForMechanic uses a D6 to decide
 * whether the resistance applies, and getResistAmount works out how much.
 */
using System;
using System.Xml.Serialization;

public class UnitTalentMagicResist : IUnitTalent
{
    public UnitTalentMagicResist(NSMutableDictionary dict) : base(dict)
    {
        // Kept as a dice maths string and only evaluated in getResistAmount, so each call can give
        // a different amount.
        m_resistAmount = (string)dict.objectForKey("resistamount");
        // The converter stores a float zero here when the SQL chance is missing or empty, so
        // intValue gives 0 and rollForMechanic then always succeeds.
        m_resistChance = dict.objectForKey("chance").intValue();
        setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
    }
    private string m_resistAmount;
    private int m_resistChance;

    #region class_construction
    /// <summary>
    /// Hands the talent name, factory, editor export and SQL converter to IUnitTalentRegistrar when
    /// the class's static fields initialize.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), UnitTalentMagicResist.create, getEditorExportDictionary, UnitTalentMagicResist.convertSQLDictionaryToGameDictionary);
    public static NSDictionary getEditorExportDictionary()
    {
        NSMutableDictionary dict = new NSMutableDictionary();
        dict.setObjectforKey(getNameStatic(), "name");
        // Counts up across both the required and the optional groups, so the optional chance gets
        // pindex 1 after the resist amount's 0, the same order in which the converter reads p1 and
        // then p2.
        int paramIndex = 0;

        // gather required dict
        NSMutableDictionary required = new NSMutableDictionary();
        {
            // specific requirements
            {
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Resist Amount", "name");
                temp.setObjectforKey("dice maths", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.RealDiceMaths), "type");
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
                NSMutableDictionary temp = new NSMutableDictionary();
                temp.setObjectforKey("Resist chance", "name");
                temp.setObjectforKey("Roll this or higher with 1D6", "tooltip");
                temp.setObjectforKey(NSNumber.numberWithInt((int)EditorFieldType.NaturalNumber), "type");
                temp.setObjectforKey(NSNumber.numberWithInt(paramIndex), "pindex");
                temp.setObjectforKey("", "sql");
                optional.setObjectforKey(temp, NSNumber.numberWithInt(paramIndex).stringValue());
                paramIndex++;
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
        // Parameter columns are named p1, p2 and so on; p1 holds the resist amount and is copied
        // only when present.
        NSObject temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        if(temp2 != null)
        {
            dict.setObjectforKey(temp2, "resistamount");
        }
        nextIndex++;

        temp2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", nextIndex));
        // A missing or empty-string chance becomes 0, which means no roll is needed.
        if(temp2 == null || (temp2.GetObject() is string && temp2.GetObject().Equals("")))
        {
            temp2 = NSNumber.numberWithFloat(0.0f);
        }
        dict.setObjectforKey(temp2, "chance");
        nextIndex++;

        return dict;
    }
    public static IUnitTalent create(NSMutableDictionary dict)
    {
        return new UnitTalentMagicResist(dict);
    }
    public static string getNameStatic()
    {
        return "magic_resist";
    }
    public override string getNameIUnitTalent()
    {
        return UnitTalentMagicResist.getNameStatic();
    }
    public override bool respondsToIUnitTalent(string typeName)
    {
        // Matches this talent's own name; any other name is passed on to the base check.
        if (typeName.Equals(UnitTalentMagicResist.getNameStatic()))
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
        // Registered after the base setup so that the unit lists this talent among its status
        // effects.
        owner.addStatusEffect(this);
    }
    public override void removeFromUnit()
    {
        // Unregisters through getOwner() before the base removal runs, the reverse of the order
        // used in addToUnit.
        getOwner().removeStatusEffect(this);
        base.removeFromUnit();
    }

    public override bool rollForMechanic()
    {
        // A chance of 0 skips the roll and always resists.
        if (m_resistChance == 0)
        {
            return true;
        }
        int roll = Dungeon.it().rollD6();
        // Succeeds on the chance value or higher. With a chance of 4, rolls of 4, 5 and 6 resist,
        // three faces out of six.
        return roll >= m_resistChance;
    }

    public int getResistAmount()
    {
        // Evaluates the stored dice maths against the owning unit in the rolled-result mode.
        int thisResistAmount = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_resistAmount, DiceRollMode.eDiceRollResult);
        return thisResistAmount;
    }
}
