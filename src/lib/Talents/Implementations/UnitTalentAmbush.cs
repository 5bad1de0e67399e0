/*
 * Gives a unit a one-time chance to make a bonus melee attack when the dungeon leaves the
 * unit-spawning state. The chance comes from the activationchance game key, which the conversion
 * writes from SQL column p1. onDungeonStateChangedFrom spends it on the first such change by
 * setting it to 1000, so later checks fail for any roll below that.
 */
using ExtensionMethods;

public class UnitTalentAmbush : IUnitTalent
{
  /// <summary>
  /// The threshold a roll must reach; 1000 marks the talent as spent or disabled.
  /// </summary>
  private int m_activationChance;

  // constructor
  public UnitTalentAmbush(NSMutableDictionary dict)
    : base(dict)
  {
    m_activationChance = dict.objectForKey("activationchance").intValue();
  }

  //Registration function
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

  // get the dictionary that will be passed up to the editor to generate the editor fields.  Empty "" for no input
  public static NSDictionary getEditorExportDictionary()
  {
    NSMutableDictionary dictToReturn = new NSMutableDictionary();
    dictToReturn.setObjectforKey(getNameStatic(), "name");

    int offset = 0;

    // required
    NSMutableDictionary required = new NSMutableDictionary();

    // activationchance
    NSMutableDictionary activationchance = new NSMutableDictionary();
    activationchance.setObjectforKey("Chance to activate", "name");
    activationchance.setObjectforKey("From 1D6", "tooltip");
    activationchance.setObjectforKey(NSNumber.numberWithInt(0), "type");
    activationchance.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    activationchance.setObjectforKey("", "sql");
    required.setObjectforKey(activationchance, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    dictToReturn.setObjectforKey(required, "required");

    // optional
    NSMutableDictionary optional = new NSMutableDictionary();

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

    // Editor pindex 0 maps to SQL column p1, and a missing column leaves the key out of gameDict.
    int i = 1;
    //   activationchance
    NSObject activationchance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (activationchance != null)
    {
      gameDict.setObjectforKey(activationchance, "activationchance");
    }
    i++;

    return gameDict;
  }

  // Creation function
  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitTalentAmbush(dict);
  }

  // name of this type
  public static string getNameStatic()
  {
    return "ambush";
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

  public void disable()
  {
    // Uses the same value onDungeonStateChangedFrom sets after a try, so any roll below 1000 fails
    // the check and a disabled ambush acts like one already used.
    m_activationChance = 1000;
  }

  public override void onDungeonStateChangedFrom(string stateName)
  {
    base.onDungeonStateChangedFrom(stateName);
    // Only the transition out of the state named by DungeonEventSpawnUnits counts; other
    // transitions change nothing after the base call.
    if (stateName != DungeonEventSpawnUnits.getNameStatic())
    {
      return;
    }

    // The chance is spent before the roll, so the ambush is tried at most once even when the roll
    // fails. The dictionary is given the value that was in force before this call.
    int trueChance = m_activationChance;
    m_activationChance = 1000;
    getDictionary().setObjectforKey(NSNumber.numberWithInt(trueChance), "activationchance");

    int roll = Dungeon.it().rollD6();
    // Attacks when the roll meets or beats the chance. Example: with a chance of 4, a roll of 4 or
    // more continues, while 1 to 3 returns.
    if (roll < trueChance)
    {
      return;
    }

    // No attack happens when enemyCanAttackItsTarget reports false for the owner.
    if (GlobalMembersDungeonHelper.enemyCanAttackItsTarget(getOwner()) == false)
    {
      return;
    }

    // Reuses the owner's own melee skill: it is aimed at the owner's current target and flagged as
    // a bonus attack before being pushed as a state. An owner without that skill does nothing.
    UnitSkillAttackMeleeST st = (UnitSkillAttackMeleeST)getOwner().getTalent(UnitSkillAttackMeleeST.getNameStatic());
    if (st != null)
    {
      st.setTarget(getOwner().getTarget());
      st.setIsBonusAttack();
      getOwner().pushState(st);
    }
  }

}
