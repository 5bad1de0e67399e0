/*
 * Holds a table of 17 per-property modifiers that the owning unit reports when it attacks, scaled
 * by the unit's level if a level multiplier is set. While attached, it registers itself as a
 * status effect on that unit. The SQL conversion writes only the hit modifier, the level
 * multiplier, the ranged hit modifier and the invisible-status flag; the two hit modifiers go
 * under the numeric keys "14" and "15", which the constructor reads into the table along with
 * every key from "0" to "16". The constructor also picks the status type shown for the effect.
 */
using System;
using ExtensionMethods;

public class UnitTalentAttackerStatModifier : IUnitTalent
{
  /// <summary>
  /// A value of 0 means no level scaling; see getAttackerPropertyModifier.
  /// </summary>
  private int m_levelMultiplier;
  /// <summary>
  /// Indexed by eCharacterProperty cast to int, so any property passed in must map to 0 to 16 or
  /// the array access throws.
  /// </summary>
  private int[] m_modifiers = new int[17];

  // constructor
  public UnitTalentAttackerStatModifier(NSMutableDictionary dict)
    : base(dict)
  {
    m_levelMultiplier = dict.objectForKey("levelmultiplier").intValue();
    for (int i = 0; i < 17; ++i)
    {
      // The game keys are the indices as strings, "0" to "16".
      m_modifiers[i] = dict.objectForKey(NSNumber.numberWithInt(i).stringValue()).intValue();
    }

    // A true invisiblestatus forces eStatusEffectNone and skips the sign scan below.
    bool invisibleStatusType = dict.objectForKey("invisiblestatus").boolValue();
    if (invisibleStatusType == true)
    {
      setStatusEffectType(eStatusEffectType.eStatusEffectNone);
    }
    else
    {
      bool containsNegative = false;

      // The statustype from the dictionary is only a starting value; it is replaced below whenever
      // the talent has a non-empty display name.
      setStatusEffectType((eStatusEffectType)dict.objectForKey("statustype").intValue());
      // The table is read again here so the sign of each entry can be checked.
      for (int i = 0; i < 17; ++i)
      {
        m_modifiers[i] = dict.objectForKey(NSNumber.numberWithInt(i).stringValue()).intValue();
        if (m_modifiers[i] < 0)
        {
          containsNegative = true;
        }
      }

      if (getDisplayName().Length > 0)
      {
        // Any negative entry makes the effect negative, otherwise it is positive. Example:
        // modifiers of 2, 0 and -1 give eStatusEffectNegative, while entries that are all zero or
        // above give eStatusEffectPositive.
        setStatusEffectType(containsNegative ? eStatusEffectType.eStatusEffectNegative : eStatusEffectType.eStatusEffectPositive);
      }
    }
  }

  //Registration function
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

  // get the dictionary that will be passed up to the editor to generate the editor fields.  Empty "" for no input
  public static NSDictionary getEditorExportDictionary()
  {
    NSMutableDictionary dictToReturn = new NSMutableDictionary();
    dictToReturn.setObjectforKey(getNameStatic(), "name");

    // The required group stays empty, so offset numbers only the optional fields, 0 to 3. Field
    // pindex k is read back from SQL column p(k+1).
    int offset = 0;

    // required
    NSMutableDictionary required = new NSMutableDictionary();
    dictToReturn.setObjectforKey(required, "required");

    // optional
    NSMutableDictionary optional = new NSMutableDictionary();

    // hitMod
    NSMutableDictionary hitMod = new NSMutableDictionary();
    hitMod.setObjectforKey("Hit Modifier", "name");
    hitMod.setObjectforKey("", "tooltip");
    hitMod.setObjectforKey(NSNumber.numberWithInt(0), "type");
    hitMod.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    hitMod.setObjectforKey("", "sql");
    optional.setObjectforKey(hitMod, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // level multiplier
    NSMutableDictionary levelMult = new NSMutableDictionary();
    levelMult.setObjectforKey("Level Multiplier", "name");
    levelMult.setObjectforKey("", "tooltip");
    levelMult.setObjectforKey(NSNumber.numberWithInt(0), "type");
    levelMult.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    levelMult.setObjectforKey("", "sql");
    optional.setObjectforKey(levelMult, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // ranged hit mod
    NSMutableDictionary hitModRanged = new NSMutableDictionary();
    hitModRanged.setObjectforKey("Ranged hit Modifier", "name");
    hitModRanged.setObjectforKey("", "tooltip");
    hitModRanged.setObjectforKey(NSNumber.numberWithInt(0), "type");
    hitModRanged.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    hitModRanged.setObjectforKey("", "sql");
    optional.setObjectforKey(hitModRanged, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // invisibleStatus
    NSMutableDictionary invisibleStatus = new NSMutableDictionary();
    invisibleStatus.setObjectforKey("Invisible status effect", "name");
    invisibleStatus.setObjectforKey("", "tooltip");
    invisibleStatus.setObjectforKey(NSNumber.numberWithInt(0), "type");
    invisibleStatus.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    invisibleStatus.setObjectforKey("", "sql");
    optional.setObjectforKey(invisibleStatus, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    dictToReturn.setObjectforKey(optional, "optional");
    
    return dictToReturn;
  }

  // Convert a SQL dictionary into the dictionary needed for the game data.
  public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
  {
    NSMutableDictionary gameDict = new NSMutableDictionary();
    object myId = sql.objectForKey("id");
    if (myId != null)
    {
      gameDict.setObjectforKey(myId, "id");
    }
    object myType = sql.objectForKey(typeIdentifier);
    if (myType != null)
    {
      gameDict.setObjectforKey(myType, "type");
    }

    // A missing or empty-string column defaults to a numeric 0 for all four fields, so every game
    // key below is always set.
    int i = 1;
    // optional
    //   hitMod
    NSObject hitMod = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (hitMod == null || hitMod.GetObject().GetType() == typeof(string) && hitMod.GetObject().Equals(""))
    {
      hitMod = NSNumber.numberWithFloat(0);
    }
    // Stored under "14", which the constructor loads into m_modifiers[14].
    gameDict.setObjectforKey(hitMod, "14");
    i++;
    //   levelMult
    NSObject levelMult = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (levelMult == null || levelMult.GetObject().GetType() == typeof(string) && levelMult.GetObject().Equals(""))
    {
      levelMult = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(levelMult, "levelmultiplier");
    i++;
    //   hitMod_ranged
    NSObject hitMod_ranged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (hitMod_ranged == null || hitMod_ranged.GetObject().GetType() == typeof(string) && hitMod_ranged.GetObject().Equals(""))
    {
      hitMod_ranged = NSNumber.numberWithFloat(0);
    }
    // Stored under "15", so the constructor loads it into m_modifiers[15].
    gameDict.setObjectforKey(hitMod_ranged, "15");
    i++;
    //   invisibleStatus
    NSObject invisibleStatus = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (invisibleStatus == null || invisibleStatus.GetObject().GetType() == typeof(string) && invisibleStatus.GetObject().Equals(""))
    {
      invisibleStatus = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(invisibleStatus, "invisiblestatus");
    i++;

    return gameDict;
  }

  // Creation function
  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitTalentAttackerStatModifier(dict);
  }

  // name of this type
  public static string getNameStatic()
  {
    return "attacker_stat_modifier";
  }

  // get this class's type name, through IUnitTalent interface
   public override string getNameIUnitTalent()
  {
    return getNameStatic();
  }

  // Implementation for the IUnitTalent
  public override bool respondsToIUnitTalent(string typeName)
  {
    if (typeName.Equals(getNameStatic()))
    {
      return true;
    }

    return IUnitTalentRespondsToIUnitTalent(typeName);
  }

  // call this when the object is destroyed OR YOU WILL LEAK MEMORY
  public override void Dispose()
  {
    base.Dispose();
  }

  public override void addToUnit(Unit owner)
  {
    base.addToUnit(owner);
    // Registers with the owner as a status effect after the base attach; removeFromUnit undoes
    // this.
    owner.addStatusEffect(this);
  }

  public override void removeFromUnit()
  {
    // Skips unregistering when there is no owner, and detaches through the base in either case.
    if (getOwner() != null)
    {
      getOwner().removeStatusEffect(this);
    }

    base.removeFromUnit();
  }

  public override int getAttackerPropertyModifier(eCharacterProperty property)
  {
    // Without a multiplier, or without metadata, the factor stays 1 and the raw modifier is
    // returned.
    int levelMult = 1;
    if (m_levelMultiplier != 0)
    {
      UnitMetadata meta = getOwner().getMetadata();
      if (meta != null)
      {
        // Adding one to the level means level 0 gives a factor equal to the multiplier. Example: a
        // multiplier of 3 at level 1 gives 3 * 2 = 6, so a modifier of 2 returns 12.
        levelMult = m_levelMultiplier * (meta.getLevel() + 1);
      }
    }
    return m_modifiers[(int)property] * levelMult;
  }

  protected void setPropertyModifier(eCharacterProperty property, int val)
  {
    // Lets subclasses overwrite one entry; the same 0 to 16 index range applies, and the value is
    // still scaled when read.
    m_modifiers[(int)property] = val;
  }
}
