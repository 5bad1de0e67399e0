/*
 * Applies up to 17 stat modifiers, each given as a dice expression, to a unit. They can be scaled
 * by level, gated on berserk and attached as a bonus to a named attack. Editor fields map to SQL
 * columns p1 to p20, which convertSQLDictionaryToGameDictionary renames into the numeric stat keys
 * and named option keys that the constructor reads. The constructor stores the raw strings, and
 * addToUnit resolves them into integers for the owner, settles the status effect type and links
 * the attack and berserk talents. getPropertyModifier later scales the stored integers, and
 * removeFromUnit detaches the effect and clamps wounds when the max-wounds slot is nonzero.
 */
using System;
using ExtensionMethods;

public class UnitTalentStatModifier:IUnitTalent
{
  
    /// <summary>
    /// Name of the owner's attack talent that receives this talent as a bonus; null when unset or
    /// empty.
    /// </summary>
    protected string m_nextAttack;
    /// <summary>
    /// Integer results of the dice strings, indexed by the int cast of eCharacterProperty; all zero
    /// until addToUnit resolves them.
    /// </summary>
    private int[] m_modifiers = new int[17];

    /// <summary>
    /// Raw dice expressions from dictionary keys "0" to "16". An absent key becomes an empty
    /// string, so no slot is null.
    /// </summary>
    private string[] m_stringModifiers = new string[17];

    /// <summary>
    /// Set in addToUnit only when m_berserkOnly is true and the owner has a berserk talent. While
    /// it is set, getPropertyModifier returns 0 unless that talent is berserk.
    /// </summary>
    protected UnitTalentBerserk m_berserkTalent;

    /// <summary>
    /// Zero means no level scaling; otherwise getPropertyModifier multiplies by m_levelMultiplier *
    /// (level + 1).
    /// </summary>
    private int m_levelMultiplier;

    private bool m_berserkOnly;

    /// <summary>
    /// Effect name used by triggerEffects; null when the configured value is absent or empty.
    /// </summary>
    private string m_effectOnTrigger;

  public UnitTalentStatModifier(NSMutableDictionary dict):base(dict)
  {
    this.m_nextAttack = (string)dict.objectForKey("nextattack");
    this.m_berserkTalent = null;

    m_levelMultiplier = dict.objectForKey("levelmultiplier").intValue();

    m_berserkOnly = dict.objectForKey("berserkonly").boolValue();

    m_effectOnTrigger = null;

    // This is only an initial status type from the dictionary; addToUnit may replace it.
    this.setStatusEffectType((eStatusEffectType)dict.objectForKey("statustype").intValue());
    for (int i = 0; i < 17; i++)
    {
      // Keys are the decimal strings of the index. The converter never writes "9" or "16", so
      // those two slots stay empty when the data comes through it.
      this.m_stringModifiers[i] = (string)dict.objectForKey(NSNumber.numberWithInt(i).stringValue());
      if (m_stringModifiers[i] == null)
        m_stringModifiers[i] = string.Empty;
      this.m_modifiers[i] = 0;
    }
    // An empty name becomes null so that addToUnit skips the attack lookup.
    if (this.m_nextAttack != null && this.m_nextAttack.Length == 0)
    {
        m_nextAttack = null;
    }

    string effectOnTrigger = (string)dict.objectForKey("effect_on_trigger");
    if (!string.IsNullOrEmpty(effectOnTrigger))
    { 
      m_effectOnTrigger = effectOnTrigger;
    }
  }
  /// <summary>
  /// Created by the static initializer, it pairs the name "stat_modifier" with create, the editor
  /// export and the SQL import.
  /// </summary>
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));

  public static NSDictionary getEditorExportDictionary()
  {
    NSMutableDictionary returnValue = new NSMutableDictionary();

    System.Diagnostics.Debug.Assert(StringHelper.contains(getNameStatic(), " ") == false);
    returnValue.setObjectforKey(getNameStatic(), "name");

    int pIndex = 0;

    // Every field is optional, so required stays empty but is still stored under "required".
    NSMutableDictionary required = new NSMutableDictionary();

    returnValue.setObjectforKey(required, "required");
    NSMutableDictionary optional = new NSMutableDictionary();

    // Fields are listed in pindex order from 0 to 19, and pindex n is read back from SQL column
    // p(n+1). Inserting or reordering a field here therefore shifts every later column in
    // convertSQLDictionaryToGameDictionary.
    NSMutableDictionary nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Movement", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Weapon Skill", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Ballistic Skill", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Strength", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Damage Dice", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Toughness", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Max Wounds", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Initiative", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Attacks", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    // pindex 9 goes to the "effect_on_trigger" key rather than to stat key "9".
    nsdTemp.setObjectforKey("Effect on Trigger", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Willpower", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Wisdom", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Unpin", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Ranged Attacks", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Hit Modifier", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    // pindex 15 feeds "levelmultiplier", so the next field, Ranged hit Modifier, becomes stat key
    // "15".
    nsdTemp.setObjectforKey("Level Multiplier", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesInt), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Ranged hit Modifier", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    // Stored under "nextattack". It must name an attack talent the owner has, because addToUnit
    // looks the talent up by this string.
    nsdTemp.setObjectforKey("Next attack?", "name");
    nsdTemp.setObjectforKey("attack_melee_st or attack_ranged", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    // pindex 18 and 19 feed "invisiblestatus" and "berserkonly", which are read as booleans.
    nsdTemp.setObjectforKey("Invisible status effect", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesInt), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    nsdTemp = new NSMutableDictionary();

    nsdTemp.setObjectforKey("Requires berserk", "name");
    nsdTemp.setObjectforKey("", "tooltip");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesInt), "type");
    nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
    nsdTemp.setObjectforKey(string.Empty, "sql");

    optional.setObjectforKey(nsdTemp, NSNumber.numberWithInt(pIndex).stringValue());
    pIndex++;
    returnValue.setObjectforKey(optional, "optional");

    return returnValue;
  }

  /// <summary>
  /// Walks columns p1 to p20 in the order of the export fields and copies each one into its game
  /// key. A missing column, or one holding an empty string, gets a default. Stat keys,
  /// effect_on_trigger and nextattack get an empty string, while levelmultiplier, invisiblestatus
  /// and berserkonly get 0.0. Unlike the room-type talent, every key is always written.
  /// </summary>
  public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
  {
    NSMutableDictionary dict = new NSMutableDictionary();

    object id = sql.objectForKey("id");

    if (id != null)
    {
        dict.setObjectforKey(id, "id");
    }

    Object type = sql.objectForKey(typeIdentifier);

    if (type != null)
    {
        dict.setObjectforKey(type, "type"); // the talents name as it appears in the SQL
    }
    // Starts at 1 because pindex 0 corresponds to p1.
    int index = 1;

    {
      NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

      // Only a string value is compared with empty; a numeric value is kept as it is.
      if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
      {
         aP = new NSObject(string.Empty);
      }

      dict.setObjectforKey(aP, "0");
      index++;
    }

    {
      NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

      if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
      {
          aP = new NSObject(string.Empty);
      }

      dict.setObjectforKey(aP, "1");
      index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "2");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "3");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "4");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "5");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "6");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "7");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "8");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        // Column p10 goes to a named key, which is why stat key "9" is never written.
        dict.setObjectforKey(aP, "effect_on_trigger");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "10");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "11");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "12");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "13");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "14");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          // Defaults to numeric zero, which leaves level scaling off in getPropertyModifier.
          aP = (NSObject)NSNumber.numberWithFloat(0.0f);
        }

        dict.setObjectforKey(aP, "levelmultiplier");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        // Column p17, the Ranged hit Modifier field, becomes stat key "15".
        dict.setObjectforKey(aP, "15");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = new NSObject(string.Empty);
        }

        dict.setObjectforKey(aP, "nextattack");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = (NSObject)NSNumber.numberWithFloat(0.0f);
        }

        // The constructor does not read invisiblestatus; addToUnit reads it from the talent's
        // dictionary.
        dict.setObjectforKey(aP, "invisiblestatus");
        index++;
    }

    {
        NSObject aP = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

        if (aP == null || (typeof(string).IsInstanceOfType(aP.GetObject()) && aP.GetObject().Equals(string.Empty)))
        {
          aP = (NSObject)NSNumber.numberWithFloat(0.0f);
        }

        dict.setObjectforKey(aP, "berserkonly");
        index++;
    }

    return dict;
  }

  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitTalentStatModifier(dict);
  }

  public static string getNameStatic()
  {
    return "stat_modifier";
  }

  public override string getNameIUnitTalent()
  {
    return getNameStatic();
  }

  public override bool respondsToIUnitTalent(string typeName)
  {
    if (!typeName.Equals(getNameStatic()))
    {
        return IUnitTalentRespondsToIUnitTalent(typeName);
    }
    return true;
  }

  public override void Dispose()
  {
      base.Dispose();
  }

    public override void addToUnit(Unit owner)
  {
    // hasNonBaseValue chooses between Positive and Neutral below. It becomes true when any slot
    // other than 2 and 12 resolves above 0, or when slot 2 or 12 resolves below 0. Example: only
    // slot 12 at -1 gives true, only slot 2 at +1 gives false, and all zeros give false.
    bool hasNonBaseValue = false;
    for (int i = 0; i < 17; i++)
    {
      // Each dice string is resolved once here for this owner. getPropertyModifier reuses the
      // stored integer rather than resolving the string again.
      this.m_modifiers[i] = DiceMaths.it().getResultFromStringForUnit(owner, this.m_stringModifiers[i], DiceRollMode.eDiceRollResult);
      if (i != 12 && i != 2 && this.m_modifiers[i] > 0)
      {
        hasNonBaseValue = true;
      }
    }
    // Slots 2 and 12 are the editor's Ballistic Skill and Unpin fields, and they count toward a
    // Positive status only when negative.
    if (this.m_modifiers[12] < 0 || this.m_modifiers[2] < 0)
    {
      hasNonBaseValue = true;
        }
    var dict = this.getDictionary();

    bool invisible = dict.objectForKey("invisiblestatus").boolValue();

    // Precedence: invisiblestatus forces None. Otherwise an explicit statustype wins. Otherwise a
    // talent that is still None and has a display name is classed from hasNonBaseValue. A talent
    // with no display name stays None.
    if (invisible == true)
    {
        this.setStatusEffectType(eStatusEffectType.eStatusEffectNone);
    }
    else
    {
        var statusType = (DictionaryValueItem)dict.objectForKey("statustype");

        if (statusType != (DictionaryValueItem)null)
        {
            this.setStatusEffectType((eStatusEffectType)statusType.intValue());
        }
        else
        {
            if (this.getStatusEffectType() == eStatusEffectType.eStatusEffectNone && this.getDisplayName().Length > 0)
            {
                this.setStatusEffectType(hasNonBaseValue ? eStatusEffectType.eStatusEffectPositive : eStatusEffectType.eStatusEffectNeutral);
            }
        }
    }

    // The status type is settled before the talent is attached and its effect added to the owner.
    // The effect is added whatever that type is, including None.
    base.addToUnit(owner);
    owner.addStatusEffect(this);
    if (this.m_nextAttack != null)
    {
      // The attack talent is found by name; if the owner lacks it, no bonus link is made.
      IUnitSkillAttack attack = (IUnitSkillAttack)owner.getTalent(this.m_nextAttack);
      if (attack != null)
        attack.addBonusTalent(this);
    }

    if (m_berserkOnly == true)
    {
      // If the owner has no berserk talent, this stays null and getPropertyModifier applies the
      // modifiers without the berserk check.
      m_berserkTalent = (UnitTalentBerserk)owner.getTalent(UnitTalentBerserk.getNameStatic());
    }
  }

  public override void removeFromUnit()
  {
    // Kept in a local because the wound check runs after base.removeFromUnit.
    Unit owner = this.getOwner();
    if (this.getOwner() != null)
    {
      this.getOwner().removeStatusEffect(this);
    }
    m_berserkTalent = null;
    base.removeFromUnit();
    // Slot 6 is the editor's Max Wounds field. After the talent is detached, current wounds above
    // the owner's max are cut down to it: a max of 5 with 6 wounds sets wounds to 5.
    if (this.m_modifiers[6] != 0)
    {
      int maxWounds = owner.getProperty(eCharacterProperty.eMaxWounds);
      if (owner.getWounds() > maxWounds)
      {
        var gh = owner.getGetHitTalent();
        gh.setWounds(maxWounds);
      }
    }
    // Reset to None, in step with removing the effect from the owner above.
    setStatusEffectType(eStatusEffectType.eStatusEffectNone);
  }

  public bool getBerserkOnly()
  { 
    return m_berserkOnly; 
  }

  /// <summary>
  /// Keeps the integer, the string and the talent's dictionary in step. addToUnit resolves from
  /// m_stringModifiers, so a later re-attach resolves the string written here instead of the
  /// original dice expression.
  /// </summary>
  public void setPropertyModifier(eCharacterProperty property, int val)
  {
      this.m_modifiers[(int)property] = val;
      this.m_stringModifiers[(int)property] = val.stringValue();
      this.getDictionary().setObjectforKey(this.m_stringModifiers[(int)property], property.stringValue());
 }

    public override int getPropertyModifier(eCharacterProperty property)
  {
    // This gate applies only when addToUnit linked a berserk talent.
    if (m_berserkTalent != null && !m_berserkTalent.isBerserk())
    {
      return 0;
    }

	// Example: a slot value of 2 with m_levelMultiplier 1 at level 3 gives 2 * (1 * 4) = 8. With
	// m_levelMultiplier 0 the factor stays 1 and the result is 2.
	int levelMultiplier = 1;

	if (m_levelMultiplier != 0)
	{
		UnitMetadata metadata = this.getOwner().getMetadata();

		// Units without metadata fall back to the current dungeon level.
		int level = metadata != null ? metadata.getLevel() : GlobalMembersDungeonHelper.getDungeonLevel();

		levelMultiplier = m_levelMultiplier * (level + 1);
	}

	return this.m_modifiers[(int)property] * levelMultiplier;
  }

  public string getStringPropertyModifier(eCharacterProperty property)
  {
    // Returns the unresolved dice text, which is empty for an unset slot.
    return this.m_stringModifiers[(int)property];
  }

  public void triggerEffects()
  { 
    // Does nothing when no effect name was configured.
    if (m_effectOnTrigger != null)
    {
      EffectManager.it().triggerTemporaryEffect(m_effectOnTrigger, this.getOwner());
    }
  
  }
   

}
