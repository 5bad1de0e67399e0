/*
 * Grants a fixed hit-chance and weapon-skill bonus to a unit while it stands in one of a
 * configured set of room types, where a spot within 0.6 of a door counts as a corridor. Editor
 * data flows from the three fields of getEditorExportDictionary to SQL columns p1 to p3, which
 * convertSQLDictionaryToGameDictionary renames into the keys the constructor reads. addToUnit
 * registers the talent as a listener on the owner's stand. onStandEnteredNewTile then adds or
 * removes the visible status effect as the unit moves, while getPropertyModifier reclassifies the
 * current spot on every call.
 */
using System;
using ExtensionMethods;

public class UnitTalentStatModInRoomType:IUnitTalent, IStandSTListener
{
  private StandST m_stand;
  private int m_hitChanceMod;
  private int m_weaponSkillMod;
  /// <summary>
  /// One flag per room-type index from 0 to 5; an index is true only when the CSV listed it.
  /// </summary>
  private bool[] m_affectedInRoomType = new bool[6];

  public UnitTalentStatModInRoomType(NSMutableDictionary dict):base(dict)
  {
    this.m_stand = null;
    this.m_hitChanceMod = dict.objectForKey("chance_to_hit").intValue();
    this.m_weaponSkillMod = dict.objectForKey("weapon_skill").intValue();
    // The CSV must hold comma-separated unsigned integers below 6. Convert.ToUInt32 throws on an
    // empty or non-numeric entry, so a trailing comma fails, and a larger id falls outside
    // m_affectedInRoomType. For example, "2,4" sets slots 2 and 4 and leaves the rest false.
    string room_type_csv = (string)dict.objectForKey("room_type_csv");
    var room_types = room_type_csv.Split(",".ToCharArray());
    foreach (string room_type in room_types)
    {
      uint id = System.Convert.ToUInt32(room_type);
      this.m_affectedInRoomType[id] = true;
    }
    // Starting at None lets the first onStandEnteredNewTile in an affected room pass its status
    // check and add the effect.
    this.setStatusEffectType(eStatusEffectType.eStatusEffectNone);
  }

  /// <summary>
  /// Created by the static initializer, it ties this talent's name to the factory, editor export
  /// and SQL import functions below.
  /// </summary>
  private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), new IUnitTalentCreationFunction(create), new EditorExportFunction(getEditorExportDictionary), new EditorImportFunction(convertSQLDictionaryToGameDictionary));

  public static NSDictionary getEditorExportDictionary()
  {
    NSMutableDictionary returnValue = new NSMutableDictionary();

    System.Diagnostics.Debug.Assert(StringHelper.contains(getNameStatic(), " ") == false);
    returnValue.setObjectforKey(getNameStatic(), "name");

    // Each field's pindex n is read back from SQL column p(n+1): Room type (0) comes from p1,
    // Chance to hit (1) from p2 and Weapon skill (2) from p3.
    int pIndex = 0;

    NSMutableDictionary required = new NSMutableDictionary();

    {
      NSMutableDictionary nsdTemp = new NSMutableDictionary();

      nsdTemp.setObjectforKey("Room type", "name");
      nsdTemp.setObjectforKey("(1 = corner, 2 = corridor, 3 = junction, 4 = room, 5 = objroom, csv", "tooltip");
      nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesString), "type");
      nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
      nsdTemp.setObjectforKey("", "sql");

      required.setObjectforKey(nsdTemp, NSNumber.numberWithInt((int)pIndex).stringValue());
      pIndex++;
    }

    {
      NSMutableDictionary nsdTemp = new NSMutableDictionary();

      nsdTemp.setObjectforKey("Chance to hit", "name");
      nsdTemp.setObjectforKey("", "tooltip");
      nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesInt), "type");
      nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
      nsdTemp.setObjectforKey("", "sql");

      required.setObjectforKey(nsdTemp, NSNumber.numberWithInt((int)pIndex).stringValue());
      pIndex++;
    }

    {
      NSMutableDictionary nsdTemp = new NSMutableDictionary();

      nsdTemp.setObjectforKey("Weapon skill", "name");
      nsdTemp.setObjectforKey("", "tooltip");
      nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)eExportDictionaryTypes.eExportDictionaryTypesInt), "type");
      nsdTemp.setObjectforKey(NSNumber.numberWithInt((int)pIndex), "pindex");
      nsdTemp.setObjectforKey("", "sql");

      required.setObjectforKey(nsdTemp, NSNumber.numberWithInt((int)pIndex).stringValue());
      pIndex++;
    }

    returnValue.setObjectforKey(required, "required");

    // There are no optional fields, but the empty dictionary is still stored under "optional".
    NSMutableDictionary optional = new NSMutableDictionary();

    returnValue.setObjectforKey(optional, "optional");

    return returnValue;
  }

	/// <summary>
	/// Only keys whose source value exists are written. A missing column leaves its key out of the
	/// result rather than storing a default.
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

	// Column numbering starts at 1 to match pindex 0 in the export dictionary.
	int index = 1;

	NSObject aRoomTypeCSV = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

	if (aRoomTypeCSV != null)
	{
		dict.setObjectforKey(aRoomTypeCSV, "room_type_csv");
	}

	index++;

	NSObject aChanceToHit = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

	if (aChanceToHit != null)
	{
		dict.setObjectforKey(aChanceToHit, "chance_to_hit");
	}

	index++;

	NSObject aWeaponSkill = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));

	if (aWeaponSkill != null)
	{
		dict.setObjectforKey(aWeaponSkill, "weapon_skill");
	}

	index++;

	return dict;
  }

  public static IUnitTalent create(NSMutableDictionary dict)
  {
    return new UnitTalentStatModInRoomType(dict);
  }

  public static string getNameStatic()
  {
    return "stat_mod_in_room_type";
  }

  public override string getNameIUnitTalent()
  {
    return getNameStatic();
  }

  /// <summary>
  /// True for this talent's own name; any other name is left to the base class check.
  /// </summary>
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
    base.addToUnit(owner);
    // getPropertyModifier and onStandEnteredNewTile both read m_stand without a null check, so
    // they rely on it being set here.
    this.m_stand = (StandST)owner.getStand();
    if (this.m_stand != null)
    {
        this.m_stand.registerListener(this);
        // Evaluating the current tile at once sets the status effect for where the unit already
        // stands, before any move event arrives.
        onStandEnteredNewTile();
    }
  }

  public override int getPropertyModifier(eCharacterProperty property)
  {
    DungeonRoom room = this.m_stand.getRoom();

    if (room == null)
    {
        return 0;
    }

    WQTileType roomType = room.getRoomType();

    // Standing within 0.6 of a door overrides the room's own type, so a doorway is treated as a
    // corridor.
    if (room.getDoorFromWorldPosition(this.m_stand.getPosition(), 0.6f) != null)
    {
        roomType = WQTileType.eWQTileTypeCorridor;
    }

    // Example: with CSV "1,2", a unit whose spot classifies to index 3 gets 0 for every property.
    if (!this.m_affectedInRoomType[(int)roomType])
    {
        return 0;
    }

    switch (property)
    {
      case eCharacterProperty.eHitModifier:
        return this.m_hitChanceMod;
      case eCharacterProperty.eWeaponSkill:
        return this.m_weaponSkillMod;
      default:
        return 0;
    }
  }

  public void onStandEnteredNewTile()
  {
      DungeonRoom room = this.m_stand.getRoom();

      // With no room, the status effect is left as it was.
      if (room == null)
      {
          return;
      }

      WQTileType roomType = room.getRoomType();

      DungeonDoor door = room.getDoorFromWorldPosition(this.m_stand.getPosition(), 0.6f);

      if (door != null)
      {
          roomType = WQTileType.eWQTileTypeCorridor;
      }

      // The status type doubles as a flag. The effect is added only on the change from None to
      // Positive and removed only on the change back, so repeated tile events in the same kind of
      // room never add or remove it twice.
      if (this.m_affectedInRoomType[(int)roomType])
      {
          if (this.getStatusEffectType() != eStatusEffectType.eStatusEffectPositive)
          {
              this.setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
              this.getOwner().addStatusEffect(this);
          }
      } else {

          if (this.getStatusEffectType() != eStatusEffectType.eStatusEffectNone)
          {
              this.setStatusEffectType(eStatusEffectType.eStatusEffectNone);
              this.getOwner().removeStatusEffect(this);
          }
      }
  }
}
