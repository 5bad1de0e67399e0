using System;
using UnityEngine;
using ExtensionMethods;

/// <summary>
/// While attached, the owner shows the stunned effect, has no steps or attacks left, and has its
/// spell pool inhibited.
/// </summary>
public class UnitTalentApplyStunOnAI : IUnitTalent
{
  EffectInstance m_downedEffect;

  // constructor
  public UnitTalentApplyStunOnAI(NSMutableDictionary dict)
    : base(dict)
  {
    m_downedEffect = null;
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

    int i = 1;

    return gameDict;
  }

  // Creation function
  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitTalentApplyStunOnAI(dict);
  }

  // name of this type
  public static string getNameStatic()
  {
    return "apply_stun_on_ai";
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

    Vector4 pos = getOwner().getPosition();
    m_downedEffect = EffectManager.it().triggerEffect("stunned_warrior", MathsUtils.Matrix4x4MakeTranslation(pos.x, pos.y, pos.z));
    // The counters are zeroed only once, at attach time. removeFromUnit does not restore them.
    getOwner().setStepsRemaining(0);
    getOwner().setAttacksRemaining(0);
    getOwner().setRangedAttacksRemaining(0);
    UnitTalentSpellPool spellPool = (UnitTalentSpellPool)getOwner().getTalent(UnitTalentSpellPool.getNameStatic());
    if (spellPool != null)
    {
      spellPool.inhibitSpells(true);
    }
  }

  public override void removeFromUnit()
  {
    // Removal and death each undo the spell inhibition and stop the effect, so either path
    // releases them. Both do this before calling the base method.
    UnitTalentSpellPool spellPool = (UnitTalentSpellPool)getOwner().getTalent(UnitTalentSpellPool.getNameStatic());
    if (spellPool != null)
    {
      spellPool.inhibitSpells(false);
    }
    EffectManager.it().stopEffect(ref m_downedEffect);
    base.removeFromUnit();
  }

  public override void onOwnerDeath()
  {
    UnitTalentSpellPool spellPool = (UnitTalentSpellPool)getOwner().getTalent(UnitTalentSpellPool.getNameStatic());
    if (spellPool != null)
    {
      spellPool.inhibitSpells(false);
    }
    EffectManager.it().stopEffect(ref m_downedEffect);
    base.onOwnerDeath();
  }
}
