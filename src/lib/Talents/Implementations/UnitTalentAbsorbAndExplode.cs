/*
 * Implements a dodge-style talent that absorbs an incoming hit, counts the absorbed wounds against
 * the uses left on its item, and explodes when the hit meets or exceeds those uses. The editor
 * field list, the SQL-to-game dictionary conversion and the factory are registered together
 * through the static registrar. The game dictionary produced by the conversion is what the private
 * constructor and its UnitTalentDodge base receive. In combat, rollToDodgeAttack has to run first:
 * it stores the absorbed wound count in m_lastAmountAbsorbed, which performMechanic then reads to
 * choose the fail or absorb feedback and how many uses to consume.
 */
using System;
using ExtensionMethods;

public class UnitTalentAbsorbAndExplode : UnitTalentDodge
{
  /// <summary>
  /// Played only on the explode branch of performMechanic, and only when its length is above zero.
  /// </summary>
  private string m_failSFX;
  /// <summary>
  /// Read from the game key explodeamount; rollToDodgeAttack negates it when the item is
  /// overwhelmed, so an amount of 3 becomes a dodged damage of -3.
  /// </summary>
  private uint m_explodeAmount;
  /// <summary>
  /// Wounds from the last successful dodge roll, handed from rollToDodgeAttack to performMechanic;
  /// it stays 0 until the first successful roll.
  /// </summary>
  private uint m_lastAmountAbsorbed;

  // constructor
  private UnitTalentAbsorbAndExplode(NSMutableDictionary dict)
    : base(dict)
  {
    // The keys failsfx and explodeamount are the ones convertSQLDictionaryToGameDictionary writes
    // from columns p2 and p1.
    m_failSFX = (string)dict.objectForKey("failsfx");
    m_explodeAmount = dict.objectForKey("explodeamount").unsignedIntValue();
    m_lastAmountAbsorbed = 0;
  }

  //Registration function
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

  // get the dictionary that will be passed up to the editor to generate the editor fields.  Empty "" for no input
  public static NSDictionary getEditorExportDictionary()
  {
    NSMutableDictionary dictToReturn = new NSMutableDictionary();
    dictToReturn.setObjectforKey(getNameStatic(), "name");

    // offset becomes each field's pindex and its key in the required or optional dictionary. It
    // keeps counting across both groups, so required fields take 0 to 2 and optional ones 3 to 11.
    // Field pindex k is read back from SQL column p(k+1), so the order here must match the order
    // in convertSQLDictionaryToGameDictionary.
    int offset = 0;

    // required
    NSMutableDictionary required = new NSMutableDictionary();

    // Explode amount
    NSMutableDictionary explodeAmount = new NSMutableDictionary();
    explodeAmount.setObjectforKey("Explode amount", "name");
    explodeAmount.setObjectforKey("Explode amount", "tooltip");
    explodeAmount.setObjectforKey(NSNumber.numberWithInt(0), "type");
    explodeAmount.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    explodeAmount.setObjectforKey("", "sql");
    // Each entry is keyed by its pindex as a string, so Explode amount sits under "0".
    required.setObjectforKey(explodeAmount, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // Fail SFX
    NSMutableDictionary failSFX = new NSMutableDictionary();
    failSFX.setObjectforKey("Fail SFX", "name");
    failSFX.setObjectforKey("Fail SFX", "tooltip");
    failSFX.setObjectforKey(NSNumber.numberWithInt(2), "type");
    failSFX.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    failSFX.setObjectforKey("", "sql");
    required.setObjectforKey(failSFX, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // dodgeRoll
    NSMutableDictionary dodgeRoll = new NSMutableDictionary();
    dodgeRoll.setObjectforKey("Dodge roll", "name");
    dodgeRoll.setObjectforKey("Roll this on 1D6 to dodge", "tooltip");
    dodgeRoll.setObjectforKey(NSNumber.numberWithInt(0), "type");
    dodgeRoll.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    dodgeRoll.setObjectforKey("", "sql");
    required.setObjectforKey(dodgeRoll, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    dictToReturn.setObjectforKey(required, "required");

    // optional
    NSMutableDictionary optional = new NSMutableDictionary();

    // zero
    NSMutableDictionary zero = new NSMutableDictionary();
    zero.setObjectforKey("_unused_", "name");
    zero.setObjectforKey("Roll below this for the item to fail", "tooltip");
    zero.setObjectforKey(NSNumber.numberWithInt(0), "type");
    zero.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    zero.setObjectforKey("", "sql");
    optional.setObjectforKey(zero, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // perTurnLimit
    NSMutableDictionary perTurnLimit = new NSMutableDictionary();
    perTurnLimit.setObjectforKey("Per turn limit", "name");
    perTurnLimit.setObjectforKey("How many times this can trigger per turn", "tooltip");
    perTurnLimit.setObjectforKey(NSNumber.numberWithInt(2), "type");
    perTurnLimit.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    perTurnLimit.setObjectforKey("", "sql");
    optional.setObjectforKey(perTurnLimit, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // damageDodged
    NSMutableDictionary damageDodged = new NSMutableDictionary();
    damageDodged.setObjectforKey("Damage dodged", "name");
    damageDodged.setObjectforKey("How much damage is dodged (blank for all)", "tooltip");
    damageDodged.setObjectforKey(NSNumber.numberWithInt(0), "type");
    damageDodged.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    damageDodged.setObjectforKey("", "sql");
    optional.setObjectforKey(damageDodged, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // hitByRanged
    NSMutableDictionary hitByRanged = new NSMutableDictionary();
    hitByRanged.setObjectforKey("Hit by ranged", "name");
    hitByRanged.setObjectforKey("", "tooltip");
    hitByRanged.setObjectforKey(NSNumber.numberWithInt(0), "type");
    hitByRanged.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    hitByRanged.setObjectforKey("", "sql");
    optional.setObjectforKey(hitByRanged, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // hitByMelee
    NSMutableDictionary hitByMelee = new NSMutableDictionary();
    hitByMelee.setObjectforKey("Hit by melee", "name");
    hitByMelee.setObjectforKey("", "tooltip");
    hitByMelee.setObjectforKey(NSNumber.numberWithInt(0), "type");
    hitByMelee.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    hitByMelee.setObjectforKey("", "sql");
    optional.setObjectforKey(hitByMelee, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // statusType
    NSMutableDictionary statusType = new NSMutableDictionary();
    statusType.setObjectforKey("Status type", "name");
    statusType.setObjectforKey("None, pos, neg, magic", "tooltip");
    statusType.setObjectforKey(NSNumber.numberWithInt(0), "type");
    statusType.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    statusType.setObjectforKey("", "sql");
    optional.setObjectforKey(statusType, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // sound_effect
    NSMutableDictionary sound_effect = new NSMutableDictionary();
    sound_effect.setObjectforKey("Sound Effect", "name");
    sound_effect.setObjectforKey("sound effect to play", "tooltip");
    sound_effect.setObjectforKey(NSNumber.numberWithInt(2), "type");
    sound_effect.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    sound_effect.setObjectforKey("", "sql");
    optional.setObjectforKey(sound_effect, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // hitBySlayer
    NSMutableDictionary hitBySlayer = new NSMutableDictionary();
    hitBySlayer.setObjectforKey("Hit by slayer", "name");
    hitBySlayer.setObjectforKey("", "tooltip");
    hitBySlayer.setObjectforKey(NSNumber.numberWithInt(0), "type");
    hitBySlayer.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    hitBySlayer.setObjectforKey("", "sql");
    optional.setObjectforKey(hitBySlayer, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    // effect_on_trigger
    NSMutableDictionary effect_on_trigger = new NSMutableDictionary();
    effect_on_trigger.setObjectforKey("Effect on triggered", "name");
    effect_on_trigger.setObjectforKey("effect to play when dodged", "tooltip");
    effect_on_trigger.setObjectforKey(NSNumber.numberWithInt(2), "type");
    effect_on_trigger.setObjectforKey(NSNumber.numberWithInt(offset), "pindex");
    effect_on_trigger.setObjectforKey("", "sql");
    optional.setObjectforKey(effect_on_trigger, NSNumber.numberWithInt(offset).stringValue());
    ++offset;

    dictToReturn.setObjectforKey(optional, "optional");

    return dictToReturn;
  }

  // Convert a SQL dictionary into the dictionary needed for the game data.
  public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
  {
    // The id, and the type looked up under the caller-supplied typeIdentifier key, are copied only
    // when present.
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

    // i starts at 1 because the SQL columns are numbered from p1 while editor pindex values start
    // at 0. Each block reads p{i} and then advances i, so Per turn limit, at pindex 4, is read
    // from p5.
    int i = 1;
    //   Explode amount
    NSObject explode_amount = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    // Required fields are copied as they are and left out of gameDict entirely when the column is
    // missing; no default is supplied for them.
    if (explode_amount != null)
    {
      gameDict.setObjectforKey(explode_amount, "explodeamount");
    }
    i++;
    //   Fail SFX
    NSObject fail_sfx = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (fail_sfx != null)
    {
      gameDict.setObjectforKey(fail_sfx, "failsfx");
    }
    i++;
    //   Dodge roll
    NSObject dodge_roll = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (dodge_roll != null)
    {
      gameDict.setObjectforKey(dodge_roll, "dodgeroll");
    }
    i++;

    // optional
    //   _unused_
    NSObject unused = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    // The && binds before the ||, so the test reads as "missing, or a string that is empty". Such
    // optional fields get a default, while any non-string value or non-empty string passes through
    // unchanged, so every optional game key is always set.
    if (unused == null || unused.GetObject().GetType() == typeof(string) && unused.GetObject().Equals(""))
    {
      unused = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(unused, "_unused_");
    i++;
    //   Per turn limit
    NSObject per_turn_limit = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (per_turn_limit == null || per_turn_limit.GetObject().GetType() == typeof(string) && per_turn_limit.GetObject().Equals(""))
    {
      // The per-turn-limit default is the string "0", not the numeric 0 used for the other
      // optional number fields.
      per_turn_limit = new NSObject("0");
    }
    gameDict.setObjectforKey(per_turn_limit, "perturnlimit");
    i++;
    //   Damage dodged
    NSObject damage_dodged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (damage_dodged == null || damage_dodged.GetObject().GetType() == typeof(string) && damage_dodged.GetObject().Equals(""))
    {
      damage_dodged = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(damage_dodged, "damagedodged");
    i++;
    //   Hit by ranged
    NSObject hit_by_ranged = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (hit_by_ranged == null || hit_by_ranged.GetObject().GetType() == typeof(string) && hit_by_ranged.GetObject().Equals(""))
    {
      hit_by_ranged = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(hit_by_ranged, "hitbyranged");
    i++;
    //   Hit by melee
    NSObject hit_by_melee = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (hit_by_melee == null || hit_by_melee.GetObject().GetType() == typeof(string) && hit_by_melee.GetObject().Equals(""))
    {
      hit_by_melee = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(hit_by_melee, "hitbymelee");
    i++;
    //   Status type
    NSObject status_type = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (status_type == null || status_type.GetObject().GetType() == typeof(string) && status_type.GetObject().Equals(""))
    {
      status_type = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(status_type, "statustype");
    i++;
    //   Sound Effect
    NSObject sound_effect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (sound_effect == null || sound_effect.GetObject().GetType() == typeof(string) && sound_effect.GetObject().Equals(""))
    {
      // Sound and effect names default to an empty string rather than to 0.
      sound_effect = new NSObject("");
    }
    gameDict.setObjectforKey(sound_effect, "sound_effect");
    i++;
    //   Hit by slayer
    NSObject hit_by_slayer = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (hit_by_slayer == null || hit_by_slayer.GetObject().GetType() == typeof(string) && hit_by_slayer.GetObject().Equals(""))
    {
      hit_by_slayer = NSNumber.numberWithFloat(0);
    }
    gameDict.setObjectforKey(hit_by_slayer, "hitbyslayer");
    i++;
    //   Effect on triggered
    NSObject effect_on_trigger = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", new object[] { i }));
    if (effect_on_trigger == null || effect_on_trigger.GetObject().GetType() == typeof(string) && effect_on_trigger.GetObject().Equals(""))
    {
      effect_on_trigger = new NSObject("");
    }
    gameDict.setObjectforKey(effect_on_trigger, "effect_on_trigger");
    i++;

    return gameDict;
  }

  // Creation function
  public static IUnitTalent create(NSMutableDictionary dict)
  {
    // The constructor is private, so instances are built from a game dictionary through this
    // registered factory.
    return new UnitTalentAbsorbAndExplode(dict);
  }

  // name of this type
  public static string getNameStatic()
  {
    return "absorb_and_explode";
  }

  // get this class's type name, through IUnitTalent interface
  public override string getNameIUnitTalent()
  {
    return getNameStatic();
  }

  // Implementation for the IUnitTalent
  public override bool respondsToIUnitTalent(string typeName)
  {
    // Answers true for its own name and otherwise returns whatever UnitTalentDodge answers, so
    // names the base accepts also match this talent.
    if (typeName.Equals(getNameStatic()))
    {
      return true;
    }

    return base.respondsToIUnitTalent(typeName);
  }

  // call this when the object is destroyed OR YOU WILL LEAK MEMORY
  public override void Dispose()
  {
    base.Dispose();
  }

  public override bool rollToDodgeAttack(CombatResult result)
  {
    // A failed roll reports no dodge and leaves m_lastAmountAbsorbed at its previous value.
    bool rollSucceeded = rollForMechanic();
    if (rollSucceeded == false)
    {
      return false;
    }

    // The wounds of the incoming hit are cast to uint and kept for performMechanic.
    m_lastAmountAbsorbed = (uint)result.getWounds();
    // If the hit would use up every remaining use, the dodged amount is set negative. Example:
    // with 4 uses left, 5 wounds and an explode amount of 3, this calls setDamageDodged(-3); with
    // 6 uses left, setDamageDodged is not called here.
    if (m_lastAmountAbsorbed >= getItemInstance().getNumUsesRemaining())
    {
      setDamageDodged(-(int)m_explodeAmount);
    }
    // Returns true on every successful roll, whether or not the item is overwhelmed.
    return true;
  }

  // Callback for the actual mechanic of the talent
  public override void performMechanic()
  {
    // The base behaviour runs before the early return, so it happens even when there is no item
    // instance.
    base.performMechanic();

    // Without an item instance there are no uses to compare against, so no effect, feedback or use
    // consumption follows.
    if (getItemInstance() == null)
    {
      return;
    }

    if (m_effectOnTrigger != null)
    {
      EffectManager.it().triggerTemporaryEffect(m_effectOnTrigger, getOwner());
    }

    // uses starts as the absorbed wounds and is capped at the remaining uses on the explode
    // branch. Example: with 5 uses left, absorbing 3 gives uses 3 and white text; absorbing 7
    // gives uses 5 and red text.
    int uses = (int)m_lastAmountAbsorbed;
    // This is the same comparison rollToDodgeAttack made when it chose whether to set a negative
    // dodged amount.
    if (m_lastAmountAbsorbed >= getItemInstance().getNumUsesRemaining())
    {
      if (m_failSFX.Length > 0)
      {
        AudioManager.it().playSFXAtPosition(m_failSFX, eAudioChannel.eAudioChannelCombat, getOwner().getPosition(), false);
      }
      CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 0, UIColor.redColor, 1, getDisplayName());   // 1 sec
      uses = getItemInstance().getNumUsesRemaining();
    }
    else
    {
      // m_soundEffectName is inherited and is only checked for null here, unlike the length check
      // applied to m_failSFX.
      if (m_soundEffectName != null)
      {
        AudioManager.it().playSFXAtPosition(m_soundEffectName, eAudioChannel.eAudioChannelCombat, getOwner().getPosition(), false);
      }
      getOwner().requestAnimation("gethit", false, 1);
      // The white text carries the display name together with the absorbed amount.
      CombatTextManager.it().triggerCombatTextUp(getOwner().getTransform().GetColumn(3), 1, UIColor.whiteColor, 1, NSString.stringWithFormat("% (%i)", new object[] { getDisplayName(), m_lastAmountAbsorbed }));   // 1 sec
    }

    // Reports the consumed uses to the base class; because of the cap above, this is never more
    // than the getNumUsesRemaining() value read in this call.
    onMechanicPerformedANumberOfTimes((uint)uses);
  }

}
