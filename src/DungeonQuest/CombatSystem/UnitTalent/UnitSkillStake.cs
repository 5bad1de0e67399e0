/// <summary>
/// Defines an attack talent that, when its hit lands on a unit of one configured race, adds wounds
/// from a roll across three weighted damage bands, and each band can attach a follow-up talent. The
/// editor export lists seventeen required parameters. Their order matches the p1 to p17 columns
/// that convertSQLDictionaryToGameDictionary maps to game keys, and the constructor then reads
/// those keys to fill m_targetRace and m_damageBands. The static registrar hands the talent name
/// and the create, export and conversion functions to IUnitTalentRegistrar. During combat,
/// initialiseCombatResult runs the base attack first and only then applies the band roll.
/// </summary>
public class UnitSkillStake : UnitSkillAttackSimple
{
	public UnitSkillStake(NSMutableDictionary dict) : base(dict)
	{
	// The race key holds the integer written from column p5. It is cast straight to WQRace and
	// compared against the hit target's race in initialiseCombatResult.
	m_targetRace = (WQRace)dict.objectForKey("race").intValue();

	bool isPrimaryAttack = dict.objectForKey("primaryattack").boolValue();
	setIsPrimaryAttack(isPrimaryAttack);

	// A secondary attack is kept out of automatic display and is forced to hit through
	// setGuaranteedHit, so it does not depend on a hit roll of its own.
	if (!isPrimaryAttack)
	{
	//Not the instigating attack
	setDisplayAutomatically(false);
	setGuaranteedHit();
	}

	// total is the running sum of chances so far, and a band whose chance is 0 takes whatever is
	// left up to 100. Example: chance0 = 30, chance1 = 0 and chance2 = 0 give 30, 70 and 0,
	// because total is already 100 after band 1.
	int total = 0;
	// Reads damage0 to damage2, chance0 to chance2 and talent0 to talent2, the keys that
	// convertSQLDictionaryToGameDictionary produces from p6 to p14.
	for (int i = 0; i < (int)(UnitSkillStake.eDamageBand.eDamageBandCount); ++i)
	{
	UnitSkillStake.DamageBand band;
	band.m_damage = (string)dict.objectForKey(NSString.stringWithFormat("damage%i", i));
	band.m_chance = dict.objectForKey(NSString.stringWithFormat("chance%i", i)).intValue();
	band.m_talentID = dict.objectForKey(NSString.stringWithFormat("talent%i", i)).intValue();
	// Only a zero chance is filled in, and a nonzero chance is kept even if it pushes total past
	// 100. A band left at 0 can never be picked, since any roll of 1 or more is greater than 0 and
	// skips it.
	if (band.m_chance == 0 && total < 100)
	{
	band.m_chance = 100 - total;
	}
	total += band.m_chance;
	m_damageBands[i] = band;
	}
	}

	/// <summary>
	/// Static initialiser that passes the attack_stake name and the three static functions below to
	/// IUnitTalentRegistrar. This ties the editor schema, the SQL conversion and the factory to
	/// that name.
	/// </summary>
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);

	/// <summary>
	/// Builds the editor schema: a name entry, a required dictionary keyed by the string form of
	/// each pindex from 0 to 16, and an empty optional dictionary. Entry pindex n corresponds to
	/// SQL column p(n+1) in convertSQLDictionaryToGameDictionary, so adding, removing or reordering
	/// an entry here must be mirrored there.
	/// </summary>
	public static new NSDictionary getEditorExportDictionary()
	{
	NSMutableDictionary dictionary = new NSMutableDictionary();
	dictionary.setObjectforKey(getNameStatic(), "name");

	int index = 0;
	NSMutableDictionary required = new NSMutableDictionary();

	NSMutableDictionary dic1 = new NSMutableDictionary();
	dic1.setObjectforKey("Animation", "name");
	dic1.setObjectforKey("eg 'shoot_bow'", "tooltip");
	// Every entry carries name, tooltip, type, pindex and an empty sql value. Here the Animation
	// property kind is used for the string-valued fields, including the damage dice strings, and
	// Int is used for numbers.
	dic1.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic1.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic1.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic1, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic2 = new NSMutableDictionary();
	dic2.setObjectforKey("Damage", "name");
	dic2.setObjectforKey("dice maths", "tooltip");
	dic2.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic2.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic2, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic3 = new NSMutableDictionary();
	dic3.setObjectforKey("Target effect", "name");
	dic3.setObjectforKey("eg 'target'", "tooltip");
	dic3.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic3.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic3.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic3, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic4 = new NSMutableDictionary();
	dic4.setObjectforKey("Selected target effect", "name");
	dic4.setObjectforKey("eg 'targetbright'", "tooltip");
	dic4.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic4.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic4.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic4, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic5 = new NSMutableDictionary();
	dic5.setObjectforKey("Target race", "name");
	dic5.setObjectforKey("5 = Orc, 6 = Goblin, 7 = Critter, 8 = Skaven, 10 = Undead", "tooltip");
	dic5.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic5.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic5.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic5, NSNumber.numberWithInt(index).stringValue());
	++index;

	// Entries 5 to 13 repeat chance, damage and talent ID for bands 0, 1 and 2, in the same order
	// the constructor reads chance%i, damage%i and talent%i.
	NSMutableDictionary dic6 = new NSMutableDictionary();
	dic6.setObjectforKey("0: Chance", "name");
	dic6.setObjectforKey("1 - 100", "tooltip");
	dic6.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic6.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic6.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic6, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic7 = new NSMutableDictionary();
	dic7.setObjectforKey("0: Damage", "name");
	dic7.setObjectforKey(string.Empty, "tooltip");
	dic7.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic7.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic7.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic7, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic8 = new NSMutableDictionary();
	dic8.setObjectforKey("0: Talent ID", "name");
	dic8.setObjectforKey(string.Empty, "tooltip");
	dic8.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic8.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic8.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic8, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic9 = new NSMutableDictionary();
	dic9.setObjectforKey("1: Chance", "name");
	dic9.setObjectforKey("1 - 100", "tooltip");
	dic9.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic9.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic9.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic9, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic10 = new NSMutableDictionary();
	dic10.setObjectforKey("1: Damage", "name");
	dic10.setObjectforKey(string.Empty, "tooltip");
	dic10.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic10.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic10.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic10, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic11 = new NSMutableDictionary();
	dic11.setObjectforKey("1: Talent ID", "name");
	dic11.setObjectforKey(string.Empty, "tooltip");
	dic11.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic11.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic11.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic11, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic12 = new NSMutableDictionary();
	dic12.setObjectforKey("2: Chance", "name");
	dic12.setObjectforKey("1 - 100", "tooltip");
	dic12.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic12.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic12.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic12, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic13 = new NSMutableDictionary();
	dic13.setObjectforKey("2: Damage", "name");
	dic13.setObjectforKey(string.Empty, "tooltip");
	dic13.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyAnimation)), "type");
	dic13.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic13.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic13, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic14 = new NSMutableDictionary();
	dic14.setObjectforKey("2: Talent ID", "name");
	dic14.setObjectforKey(string.Empty, "tooltip");
	dic14.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic14.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic14.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic14, NSNumber.numberWithInt(index).stringValue());
	++index;

	// Entries 14 to 16 map to p15 to p17 (ignoretoughness, primaryattack, strength). Of these, the
	// constructor here reads only primaryattack.
	NSMutableDictionary dic15 = new NSMutableDictionary();
	dic15.setObjectforKey("Ignore toughness amount", "name");
	dic15.setObjectforKey("Amount of Toughnes to Ignore", "tooltip");
	dic15.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic15.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic15.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic15, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic16 = new NSMutableDictionary();
	dic16.setObjectforKey("Is primary Attack", "name");
	dic16.setObjectforKey(string.Empty, "tooltip");
	dic16.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic16.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic16.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic16, NSNumber.numberWithInt(index).stringValue());
	++index;

	NSMutableDictionary dic17 = new NSMutableDictionary();
	dic17.setObjectforKey("Strength multiplier", "name");
	dic17.setObjectforKey(string.Empty, "tooltip");
	dic17.setObjectforKey(NSNumber.numberWithInt((int)(WQTalentCreationProperty.eWQTalentCreationPropertyInt)), "type");
	dic17.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	dic17.setObjectforKey(string.Empty, "sql");
	required.setObjectforKey(dic17, NSNumber.numberWithInt(index).stringValue());
	++index;

	dictionary.setObjectforKey(required, "required");

	NSMutableDictionary optional = new NSMutableDictionary();
	dictionary.setObjectforKey(optional, "optional");

	return dictionary;
	}

	/// <summary>
	/// Turns a row keyed by column names p1, p2 and so on into the dictionary the constructor
	/// expects. id and the value under typeIdentifier are copied through. p1 to p17 are copied only
	/// when present, so a missing column leaves its key absent, while p18 to p23 are always
	/// written, with defaults substituted.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
	NSMutableDictionary gameDictionary = new NSMutableDictionary();

	object id = sql.objectForKey("id");
	if (id != null)
	{
	gameDictionary.setObjectforKey(id, "id");
	}

	object type = sql.objectForKey(typeIdentifier);
	if (type != null)
	{
	gameDictionary.setObjectforKey(type, "type");
	}

	// index starts at 1 because SQL columns are numbered from p1 while editor pindex values start
	// at 0. Each ++index moves to the next column, so the order of these blocks fixes which column
	// feeds which key.
	int index = 1;
	NSObject animieren = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (animieren != null)
	{
	gameDictionary.setObjectforKey(animieren, "animation");
	}
	++index;

	NSObject damage = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (damage != null)
	{
	gameDictionary.setObjectforKey(damage, "damage");
	}
	++index;

	NSObject targeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (targeteffect != null)
	{
	gameDictionary.setObjectforKey(targeteffect, "targeteffect");
	}
	++index;

	NSObject selectedtargeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (selectedtargeteffect != null)
	{
	gameDictionary.setObjectforKey(selectedtargeteffect, "selectedtargeteffect");
	}
	++index;

	NSObject race = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (race != null)
	{
	gameDictionary.setObjectforKey(race, "race");
	}
	++index;

	NSObject chance0 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (chance0 != null)
	{
	gameDictionary.setObjectforKey(chance0, "chance0");
	}
	++index;

	NSObject damage0 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (damage0 != null)
	{
	gameDictionary.setObjectforKey(damage0, "damage0");
	}
	++index;

	NSObject talent0 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (talent0 != null)
	{
	gameDictionary.setObjectforKey(talent0, "talent0");
	}
	++index;

	NSObject chance1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (chance1 != null)
	{
	gameDictionary.setObjectforKey(chance1, "chance1");
	}
	++index;

	NSObject damage1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (damage1 != null)
	{
	gameDictionary.setObjectforKey(damage1, "damage1");
	}
	++index;

	NSObject talent1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (talent1 != null)
	{
	gameDictionary.setObjectforKey(talent1, "talent1");
	}
	++index;

	NSObject chance2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (chance2 != null)
	{
	gameDictionary.setObjectforKey(chance2, "chance2");
	}
	++index;

	NSObject damage2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (damage2 != null)
	{
	gameDictionary.setObjectforKey(damage2, "damage2");
	}
	++index;

	NSObject talent2 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (talent2 != null)
	{
	gameDictionary.setObjectforKey(talent2, "talent2");
	}
	++index;

	NSObject ignoretoughness = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (ignoretoughness != null)
	{
	gameDictionary.setObjectforKey(ignoretoughness, "ignoretoughness");
	}
	++index;

	NSObject primaryattack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (primaryattack != null)
	{
	gameDictionary.setObjectforKey(primaryattack, "primaryattack");
	}
	++index;

	NSObject strength = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (strength != null)
	{
	gameDictionary.setObjectforKey(strength, "strength");
	}
	++index;

	// From here on, a missing value and an empty string both count as unset. The numeric slots get
	// 0 (hightoughtrigger, appliedtalentid, appliedtalentduration) or 1 (damagedicemultiplier,
	// goldmultiplier), and the text slots (hightoughbonus, hiteffect) get an empty string. Columns
	// p18 to p23 have no entry in getEditorExportDictionary.
	NSObject hightoughtrigger = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (hightoughtrigger == null || (typeof(string).IsInstanceOfType(hightoughtrigger.GetObject()) && hightoughtrigger.GetObject().Equals(string.Empty)))
	{
	hightoughtrigger = (NSObject)NSNumber.numberWithFloat(0.0f);
	}
	gameDictionary.setObjectforKey(hightoughtrigger, "hightoughtrigger");
	++index;

	NSObject hightoughbonus = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (hightoughbonus == null || (typeof(string).IsInstanceOfType(hightoughbonus.GetObject()) && hightoughbonus.GetObject().Equals(string.Empty)))
	{
	hightoughbonus = new NSObject(string.Empty);
	}
	gameDictionary.setObjectforKey(hightoughbonus, "hightoughbonus");
	++index;

	NSObject appliedtalentid = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (appliedtalentid == null || (typeof(string).IsInstanceOfType(appliedtalentid.GetObject()) && appliedtalentid.GetObject().Equals(string.Empty)))
	{
	appliedtalentid = (NSObject)NSNumber.numberWithFloat(0.0f);
	}
	gameDictionary.setObjectforKey(appliedtalentid, "appliedtalentid");
	++index;

	NSObject hiteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (hiteffect == null || (typeof(string).IsInstanceOfType(hiteffect.GetObject()) && hiteffect.GetObject().Equals(string.Empty)))
	{
	hiteffect = new NSObject(string.Empty);
	}
	gameDictionary.setObjectforKey(hiteffect, "hiteffect");
	++index;

	NSObject appliedtalentduration = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (appliedtalentduration == null || (typeof(string).IsInstanceOfType(appliedtalentduration.GetObject()) && appliedtalentduration.GetObject().Equals(string.Empty)))
	{
	appliedtalentduration = (NSObject)NSNumber.numberWithFloat(0.0f);
	}
	gameDictionary.setObjectforKey(appliedtalentduration, "appliedtalentduration");
	++index;

	NSObject damagedicemultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (damagedicemultiplier == null || (typeof(string).IsInstanceOfType(damagedicemultiplier.GetObject()) && damagedicemultiplier.GetObject().Equals(string.Empty)))
	{
	damagedicemultiplier = (NSObject)NSNumber.numberWithFloat(1.0f);
	}
	gameDictionary.setObjectforKey(damagedicemultiplier, "damagedicemultiplier");
	++index;

	NSObject goldmultiplier = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
	if (goldmultiplier == null || (typeof(string).IsInstanceOfType(goldmultiplier.GetObject()) && goldmultiplier.GetObject().Equals(string.Empty)))
	{
	goldmultiplier = (NSObject)NSNumber.numberWithFloat(1.0f);
	}
	gameDictionary.setObjectforKey(goldmultiplier, "goldmultiplier");
	++index;

	return gameDictionary;
	}

	/// <summary>
	/// Factory passed to the registrar. It builds the talent from a game dictionary carrying the
	/// keys that convertSQLDictionaryToGameDictionary writes.
	/// </summary>
	public static IUnitTalent create(NSMutableDictionary dict)
	{
	return new UnitSkillStake(dict);
	}

	public static string getNameStatic()
	{
	return "attack_stake";
	}

	public override string getNameIUnitTalent()
	{
	return getNameStatic();
	}

	/// <summary>
	/// Matches attack_stake itself and passes any other name to
	/// IUnitSkillAttackRespondsToIUnitTalent, so type queries for the attack-skill base also
	/// succeed.
	/// </summary>
	public override bool respondsToIUnitTalent(string typeName)
	{
	if (typeName.Equals(getNameStatic()))
	{
	return true;
	}
	return IUnitSkillAttackRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
	base.Dispose();
	}

	/// <summary>
	/// Race that triggers the band roll; it is set once in the constructor.
	/// </summary>
	private WQRace m_targetRace;

	/// <summary>
	/// eDamageBandCount is 3 and sizes both the band array and every loop over it. Adding a band
	/// value needs matching chance, damage and talent keys in the editor export and the SQL
	/// conversion.
	/// </summary>
	private enum eDamageBand
	{
	eDamageBandLow = 0,
	eDamageBandMedium,
	eDamageBandHigh,
	eDamageBandCount
	};

	/// <summary>
	/// One band: a dice expression evaluated for wounds, its share of the 1 to 100 roll, and a
	/// talent ID, where 0 means no talent is applied.
	/// </summary>
	private struct DamageBand
	{
	public string m_damage;
	public int m_chance;
	public int m_talentID;
	};

	private DamageBand[] m_damageBands = new DamageBand[(int)(UnitSkillStake.eDamageBand.eDamageBandCount)];

	public override void startDisplayingOptions()
	{
	if (isPrimaryAttack())
	{
	base.startDisplayingOptions();
	}
	else
	{
	base.startDisplayingOptions();
	}
	}

	/// <summary>
	/// The base attack decides the hit first. The band roll happens only when the hit lands and the
	/// target unit's owner has m_targetRace; otherwise res is left exactly as the base set it.
	/// </summary>
	public override void initialiseCombatResult(CombatResult res, UnitTalentGetHit target)
	{
	base.initialiseCombatResult(res, target);
	if (!(res.getHit()))
	{
	return;
	}

	if (res.getTarget().getOwner().getRace() != m_targetRace)
	{
	return;
	}

	// Any talent the base result carried is dropped, so only the chosen band's talent, if it has
	// one, can be applied.
	res.m_temporaryTalentToApply = null;
	int wounds = 0;
	// Walks the bands, subtracting each chance from a 1 to 100 roll until the remainder fits
	// within a band. Example: with chances 30, 50 and 20, a roll of 65 is greater than 30, leaving
	// 35, and 35 <= 50 picks band 1, the medium band.
	int randomNumber = Dungeon.it().rollDice(1, 100);
	UnitSkillStake.DamageBand band = m_damageBands[0];
	for (int i = 0; i < (int)(UnitSkillStake.eDamageBand.eDamageBandCount); ++i)
	{
	band = m_damageBands[i];
	if (randomNumber > band.m_chance)
	{
	randomNumber -= band.m_chance;
	}
	else
	{
	// The dice string is evaluated against getTarget(), the skill's own target, not
	// res.getTarget(). If that is null, the band still counts as picked but adds no wounds.
	if (getTarget() != null)
	{
	wounds = DiceMaths.it().getResultFromStringForUnit(getTarget(), band.m_damage, DiceRollMode.eDiceRollResult);
	}
	break;
	}
	}

	// Band wounds are added on top of whatever the base attack already put in m_wounds. Reaching
	// the target's wound count marks it killed, and only a surviving target receives the band's
	// talent.
	res.m_wounds += wounds;
	if (res.m_wounds >= target.getWounds())
	{
	res.m_targetKilled = true;
	}
	else if (band.m_talentID != 0)
	{
	res.m_temporaryTalentToApply = (IUnitTalent)GlobalMembersDungeonHelper.createTalentWithID(band.m_talentID);
	}
	}

	public override void applyCombatResult(CombatResult combat)
	{
	if (isPrimaryAttack())
	{
	base.applyCombatResult(combat);
	}
	else
	{
	base.applyCombatResult(combat);
	}
	}

	/// <summary>
	/// Requires at least one enemy adjacent to the owner before the base checks are consulted; the
	/// list is built fresh on every call.
	/// </summary>
	public override bool canBeTriggered()
	{
	UnitList rabble = new UnitList();
	getOwner().getListOfAdjacentEnemies(rabble);
	if (rabble.empty())
	{
	return false;
	}

	return base.canBeTriggered();
	}
}
