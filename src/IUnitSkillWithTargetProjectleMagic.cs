/// <summary>
/// Defines a spell skill that fires one or more magic shots at a single target, and can also hit
/// the units next to that target with splash damage and apply talents to the units it hits. Its
/// settings come from a game dictionary that convertSQLDictionaryToGameDictionary builds from
/// numbered SQL columns p1 to p16, and getEditorExportDictionary describes the same fields in the
/// same order for the editor. A cast runs in this order: performMechanic or the player picks a
/// target, onPush resets the per-cast state and collects splash targets, and then each animation
/// event resolves one shot in onAnimationEvent. While a projectile name is set, hits are packed
/// into ProjectileData and resolved when the projectile is triggered; without one, they are applied
/// at once. When the last shot clears the target, the next animation event spends the mana, pops
/// the skill state and reports the mechanic as performed.
/// </summary>
public class UnitSkillProjectileMagic : IUnitSkillWithTarget
{
	/// <summary>
	/// Dice expression rolled against the caster for each main-target hit; splash hits use
	/// m_splashDamage in the same way.
	/// </summary>
	private string m_damage;
	private string m_splashDamage;
	private string m_animation;
	private string m_projectile;
	/// <summary>
	/// Talent put on the main target after a successful shot, for m_appliedTalentNoTurns turns; 0
	/// means no talent is applied.
	/// </summary>
	private int m_appliedTalentID;
	/// <summary>
	/// Talent row that the instant (non-projectile) path loads from the Talents table and may add
	/// to each damaged splash target; 0 means none.
	/// </summary>
	private int m_splashTalentID;
	private int m_shotCount;
	/// <summary>
	/// Lowest 1D6 roll that lets a shot hit; 0 skips the roll, so every shot hits.
	/// </summary>
	private int m_hitRollRequired;
	/// <summary>
	/// Counts down once per animation event; onPush copies m_shotCount into it.
	/// </summary>
	private int m_shotsRemaining;
	private int m_splashTalentHitRollRequired;
	private int m_splashHitRollRequired;
	private bool m_canTargetFriends;
	private bool m_canTargetEnemies;
	private int m_appliedTalentNoTurns;
	/// <summary>
	/// A value above 0 limits both the main target and the splash targets to that race; 0 means no
	/// race limit.
	/// </summary>
	private WQRace m_targetRace;
	/// <summary>
	/// Filled by onPush from the units adjacent to the target, walked on every shot, and cleared
	/// when the cast ends so that units from one cast are not carried into the next.
	/// </summary>
	private UnitList m_splashTargets = new UnitList();
	/// <summary>
	/// Set by the first shot of a cast that hits, so the "miss" text is shown only when every shot
	/// of the cast missed.
	/// </summary>
	private bool m_anyHits;
	/// <summary>
	/// Reads the keys that convertSQLDictionaryToGameDictionary writes. Apart from
	/// "appliedtalentnoturns", every read assumes its key is present; the converter always writes
	/// those keys.
	/// </summary>
	public UnitSkillProjectileMagic(NSMutableDictionary dict) : base(dict)
	{
	m_damage = (string)dict.objectForKey("damage");
	m_splashDamage = (string)dict.objectForKey("splashdamage");
	m_animation = (string)dict.objectForKey("animation");
	m_projectile = (string)dict.objectForKey("projectile");
	m_appliedTalentID = dict.objectForKey("appliedid").intValue();
	m_splashTalentID = dict.objectForKey("splashid").intValue();
	m_shotCount = dict.objectForKey("shotcount").intValue();
	m_hitRollRequired = dict.objectForKey("hitchance").intValue();
	m_splashTalentHitRollRequired = dict.objectForKey("splashtalenthit").intValue();
	m_splashHitRollRequired = dict.objectForKey("splashhit").intValue();
	m_canTargetFriends = dict.objectForKey("targetfriends").boolValue();
	m_canTargetEnemies = dict.objectForKey("targetenemies").boolValue();
	m_targetRace = (WQRace)dict.objectForKey("targetrace").intValue();
	m_shotsRemaining = 0;
		setTargettingType(eTargettingType.eTargettingLos);
		// An empty projectile name becomes null, so onAnimationEvent takes the instant-damage path
		// instead of launching a projectile with no name.
		if (m_projectile != null && m_projectile.Length == 0)
		{
			m_projectile = null;
		}
		// The applied talent lasts one turn unless the dictionary gives its own turn count.
		m_appliedTalentNoTurns = 1;
		DictionaryValueItem item = dict.objectForKey("appliedtalentnoturns");
		if (item != null)
		{
			m_appliedTalentNoTurns = item.intValue();
		}
	}
	
	/// <summary>
	/// Running this static initialiser links the name "projectile_magic" to this class's create,
	/// editor-export and SQL-conversion callbacks.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar(getNameStatic(), create, getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	/// <summary>
	/// The field order here must match the p-column order in convertSQLDictionaryToGameDictionary:
	/// the item with pindex N is read from column p(N+1). For example, "Hit chance" has pindex 4
	/// and is read from p5.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
	NSMutableDictionary dict = new NSMutableDictionary();
	dict.setObjectforKey(getNameStatic(), "name");
	// One counter runs through both the required and the optional groups, so the optional items
	// start at pindex 2 rather than 0.
	int index = 0;
	NSMutableDictionary requireditems = new NSMutableDictionary();
	NSMutableDictionary item = new NSMutableDictionary();
	item.setObjectforKey("Damage", "name");
	item.setObjectforKey("Dice maths on caster", "tooltip");
	item.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item.setObjectforKey(string.Empty, "sql");
	requireditems.setObjectforKey(item, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item2 = new NSMutableDictionary();
	item2.setObjectforKey("Animation", "name");
	item2.setObjectforKey(string.Empty, "tooltip");
	item2.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item2.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item2.setObjectforKey(string.Empty, "sql");
	requireditems.setObjectforKey(item2, NSNumber.numberWithInt(index).stringValue());
	index++;
	dict.setObjectforKey(requireditems, "required");
	NSMutableDictionary optionalitems = new NSMutableDictionary();
	NSMutableDictionary item10 = new NSMutableDictionary();
	item10.setObjectforKey("Projectile", "name");
	item10.setObjectforKey(string.Empty, "tooltip");
	item10.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item10.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item10.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item10, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item11 = new NSMutableDictionary();
	item11.setObjectforKey("Shot count", "name");
	item11.setObjectforKey(string.Empty, "tooltip");
	item11.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item11.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item11.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item11, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item12 = new NSMutableDictionary();
	item12.setObjectforKey("Hit chance", "name");
	item12.setObjectforKey("Roll this or higher on 1D6", "tooltip");
	item12.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item12.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item12.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item12, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item13 = new NSMutableDictionary();
	item13.setObjectforKey("Target effect", "name");
	item13.setObjectforKey("eg 'target'", "tooltip");
	item13.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item13.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item13.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item13, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item14 = new NSMutableDictionary();
	item14.setObjectforKey("Selected target effect", "name");
	item14.setObjectforKey("eg 'targetbright'", "tooltip");
	item14.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item14.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item14.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item14, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item15 = new NSMutableDictionary();
	item15.setObjectforKey("Splash Damage", "name");
	item15.setObjectforKey("Dice maths on caster", "tooltip");
	item15.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eValue)), "type");
	item15.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item15.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item15, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item16 = new NSMutableDictionary();
	item16.setObjectforKey("Applied talent ID", "name");
	item16.setObjectforKey(string.Empty, "tooltip");
	item16.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item16.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item16.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item16, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item17 = new NSMutableDictionary();
	item17.setObjectforKey("Splash talent ID", "name");
	item17.setObjectforKey(string.Empty, "tooltip");
	item17.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item17.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item17.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item17, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item18 = new NSMutableDictionary();
	item18.setObjectforKey("Splash talent hitroll", "name");
	item18.setObjectforKey("roll this or higher on 1D6 to apply", "tooltip");
	item18.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item18.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item18.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item18, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item19 = new NSMutableDictionary();
	item19.setObjectforKey("Splash hitroll", "name");
	item19.setObjectforKey("roll this or higher on 1D6 to apply", "tooltip");
	item19.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item19.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item19.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item19, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item20 = new NSMutableDictionary();
	item20.setObjectforKey("Can target friends", "name");
	item20.setObjectforKey("Defaults to 0", "tooltip");
	item20.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item20.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item20.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item20, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item21 = new NSMutableDictionary();
	item21.setObjectforKey("Can target enemies", "name");
	item21.setObjectforKey("Defaults to 1", "tooltip");
	item21.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item21.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item21.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item21, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item22 = new NSMutableDictionary();
	item22.setObjectforKey("Applied Talent for no turns", "name");
	item22.setObjectforKey("Defaults to 1", "tooltip");
	item22.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item22.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item22.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item22, NSNumber.numberWithInt(index).stringValue());
	index++;
	NSMutableDictionary item23 = new NSMutableDictionary();
	item23.setObjectforKey("Target RaceID", "name");
	item23.setObjectforKey("target single race, Race ID", "tooltip");
	item23.setObjectforKey(NSNumber.numberWithInt((int)(DatabaseLinkItem.eDatabaseLinkItemType.eNumeric)), "type");
	item23.setObjectforKey(NSNumber.numberWithInt(index), "pindex");
	item23.setObjectforKey(string.Empty, "sql");
	optionalitems.setObjectforKey(item23, NSNumber.numberWithInt(index).stringValue());
	index++;
	dict.setObjectforKey(optionalitems, "optional");
	return dict;
	}
	/// <summary>
	/// Maps the positional SQL columns to named game keys. Columns that hold numbers default when
	/// they are missing or hold an empty string. Damage, animation, projectile and the two
	/// target-effect columns are copied only when they are present.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		object obj = sql.objectForKey("id");
		if (obj != null)
		{
			dict.setObjectforKey(obj, "id");
		}
		obj = sql.objectForKey(typeIdentifier);
		if (obj != null)
		{
			dict.setObjectforKey(obj, "type");
		}
		
		// The columns are numbered from 1, so p1 holds the damage string.
		int index = 1;
		NSObject obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "damage");
		}
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "animation");
		}
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "projectile");
		}
		index++;
		
		// A missing or empty shot count becomes 1, so one shot is fired.
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(1);
		}
		dict.setObjectforKey(obj1, "shotcount");
		index++;
		
		// A missing or empty hit chance becomes 0, and the constructor and onAnimationEvent treat
		// 0 as "no roll needed".
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(0);
		}
		dict.setObjectforKey(obj1, "hitchance");
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "targeteffect");
		}
		index++;

		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 != null)
		{
			dict.setObjectforKey(obj1, "selectedtargeteffect");
		}
		index++;
		
		// Splash damage defaults to an empty string rather than being left out, because onPush
		// reads its Length to decide whether to collect splash targets.
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = new NSObject(string.Empty);
		}
		dict.setObjectforKey(obj1, "splashdamage");
		index++;
		
		// For this ID and the next three numeric columns, 0 means "no talent" or "no roll
		// threshold"; a splash roll threshold of 0 means every splash roll succeeds.
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(0);
		}
		dict.setObjectforKey(obj1, "appliedid");
		index++;

		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(0);
		}
		dict.setObjectforKey(obj1, "splashid");
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(0);
		}
		dict.setObjectforKey(obj1, "splashtalenthit");
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(0);
		}
		dict.setObjectforKey(obj1, "splashhit");
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(0);
		}
		dict.setObjectforKey(obj1, "targetfriends");
		index++;
		
		// Targeting enemies is switched on unless the column says otherwise, while targeting
		// friends (p13) is switched off by default.
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(1);
		}
		dict.setObjectforKey(obj1, "targetenemies");
		index++;
		
		obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
		if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
		{
			obj1 = NSNumber.numberWithFloat(1);
		}
		dict.setObjectforKey(obj1, "appliedtalentnoturns");
			index++;
			
			// A target race of 0 leaves targets unrestricted, because every race check tests
			// m_targetRace > 0.
			obj1 = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", index));
			if (obj1 == null || ((obj1.GetObject() is string) && obj1.GetObject().Equals(string.Empty)))
			{
				obj1 = NSNumber.numberWithFloat(0);
			}
			dict.setObjectforKey(obj1, "targetrace");
		index++;

		return dict;
	}
	public static IUnitTalent create(NSMutableDictionary dict)
	{
		UnitSkillProjectileMagic retval = new UnitSkillProjectileMagic(dict);
		return retval;
	}
	public static string getNameStatic()
	{
		return "projectile_magic";
	}

	public override string targetActionString()
	{
		return "LOC_ACTION_CAST";
	}

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	public override bool respondsToIUnitTalent(string typeName)
	{
		if (typeName.Equals(getNameStatic()))
		{
			return true;
		}

		return IUnitTalentRespondsToIUnitTalent(typeName);
	}

	public override void Dispose()
	{
		base.Dispose();
	}
	
	/// <summary>
	/// Reports a sure hit; the real 1D6 hit check is made per shot in onAnimationEvent.
	/// </summary>
	public override float getPercentageChanceToHitTarget()
	{
		return 100;
	}

	/// <summary>
	/// Each call resolves one shot while a target is set. Once the last shot has cleared the
	/// target, the next call closes the cast. For example, with a shot count of 2, the first two
	/// events fire shots and the third spends the mana and pops the state.
	/// </summary>
	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		if (getTarget() != null)
		{
			bool attackSucceed = true;
			if (m_hitRollRequired != 0)
			{
				// With a threshold of 4, a roll of 3 misses and a roll of 4 or more hits.
				int result = Dungeon.it().rollD6();
				if (result < m_hitRollRequired)
				{
					attackSucceed = false;
				}
			}
			CombatResult res = null;
			UnitTalentGetHit getHitTalent = getTarget().getGetHitTalent();
			if (attackSucceed)
			{
				int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), getDamageString(), DiceRollMode.eDiceRollResult);
				
				// The result is only registered here; it is applied either through ProjectileData
				// when the projectile arrives or through applyAttack on the instant path.
				res = CombatManager.it().registerMagicAttack(this, getHitTalent, damage);
				m_anyHits = true;
				
			}
			else if (m_shotsRemaining == 1 && !m_anyHits)
			{
				// The "miss" text is produced only on the final shot, and only if no earlier shot
				// of this cast hit, so a volley that partly hits shows no miss text. On other
				// misses res stays null.
				res = CombatManager.it().registerMagicMiss(this, getHitTalent, Localisation.GetLocalisedString("LOC_MISS"), UIColor.whiteColor);
			}
			
			
			
			if (m_projectile != null)
			{
				// The ProjectileData carries the main result (which may be null) together with any
				// splash results and talent applications, and hands them to the projectile.
				ProjectileData retval = new ProjectileData(getTarget().getPosition(), res);
				if (attackSucceed)
				{
					if (m_appliedTalentID != 0)
					{
						retval.addTalentApplication(getTarget(), m_appliedTalentID, m_appliedTalentNoTurns);
					}
					// Splash is resolved only when the main shot hit. Units with no get-hit
					// talent, dead units and, when a race limit is set, units of another race are
					// skipped.
					foreach (Unit it in m_splashTargets)
					{
						if (it.getGetHitTalent() == null || !it.isAlive())
						{
							continue;
						}
						//Note, because this is targetting race specific, this also applies to splash damage.
						if (m_targetRace > 0)
						{
							if (it.getRace() != m_targetRace)
							{
								continue;
							}
						}
						
						// Each splash target rolls on its own; a roll below
						// m_splashHitRollRequired registers a miss result for that unit instead of
						// damage.
						var splashHit = Dungeon.it().rollD6();
						if (splashHit < m_splashHitRollRequired)
						{
							res = CombatManager.it().registerMagicMiss(this, it.getGetHitTalent(), Localisation.GetLocalisedString("LOC_MISS"), UIColor.whiteColor);
							retval.addCombatResult(res);
						}
						else
						{
							int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_splashDamage, DiceRollMode.eDiceRollResult);
							res = CombatManager.it().registerMagicAttack(this, it.getGetHitTalent(), damage);
							retval.addCombatResult(res);
						}



					}
				}
				// The shot starts at the caster's projectile node, with z set to 0 before the
				// projectile is triggered.
				UnityEngine.Vector4 sourcePosition = getOwner().getProjectileNodePosition();
				sourcePosition.z = 0;
				ProjectileManager.it().triggerProjectile(m_projectile, sourcePosition, retval);
			}
			else
			{
				// Instant path: the main result is applied at once rather than through a
				// projectile.
				CombatManager.it().applyAttack(ref res);
				if (attackSucceed)
				{
					if (m_appliedTalentID != 0)
					{
						// The applied talent is added as a temporary talent timed on enemy turns,
						// lasting m_appliedTalentNoTurns turns.
						GlobalMembersDungeonHelper.createAndAddTalentToUnitTemporary(getTarget(), m_appliedTalentID, "enemyturn", m_appliedTalentNoTurns);
					}
					SQLResult sqlt = null;
					if (m_splashTalentID != 0)
					{
						// The splash talent row is queried once per shot and then reused for every
						// splash target; it is disposed after the loop.
						sqlt = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT * FROM Talents WHERE id=%i", m_splashTalentID)));
					}
					foreach (Unit it in m_splashTargets)
					{
						if (it.getGetHitTalent() == null || !it.isAlive())
						{
							continue;
						}
						if (m_targetRace > 0)
						{
							if (it.getRace() != m_targetRace)
							{
								continue;
							}
						}
						var splashHit = Dungeon.it().rollD6();
						if (splashHit < m_splashHitRollRequired)
						{
							// On this path a splash miss shows only floating "miss" text over the
							// unit; no combat result is registered for it.
							CombatTextManager.it().triggerCombatTextUp(it.getPosition(), 1, UIColor.whiteColor, 1f, Localisation.GetLocalisedString("LOC_MISS"));
						}
						else
						{
							int damage = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_splashDamage, DiceRollMode.eDiceRollResult);
							res = CombatManager.it().registerMagicAttack(this, it.getGetHitTalent(), damage);
							CombatManager.it().applyAttack(ref res);
							if (sqlt != null)
							{
								var talentRoll = Dungeon.it().rollD6();
								// The splash talent is applied only to splash targets that took
								// damage, and only when a separate 1D6 roll reaches
								// m_splashTalentHitRollRequired; each such talent lasts one enemy
								// turn.
								if (talentRoll >= m_splashTalentHitRollRequired)
								{
									NSMutableDictionary dict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary("base_talent_name", sqlt.getSQLRow(0));
									IUnitTalent talent = UnitTalentFactory.it().createObject(dict);
									talent.addToUnitTemporary(it, "enemyturn", 1);
								}
							}
						}



					}
					if (sqlt != null)
					{
						sqlt.Dispose();
					}
				}
			}
			// When the count reaches 0 the target is cleared, which sends the next animation event
			// to the closing branch below.
			m_shotsRemaining--;
			if (m_shotsRemaining == 0)
			{
				setTarget(null);
			}
		}
		else
		{
			// Closing branch: the splash list is emptied, the talent's mana cost is spent if the
			// owner has a power store, and the state pushed in performMechanic or by the player is
			// popped.
			m_splashTargets.clear();
			UnitTalentPowerStore powerStore = getOwner().getPowerStore();
			if (powerStore != null)
			{
				powerStore.spendPower(GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID()));
			}
			getOwner().popState(this);
			onMechanicPerformed();
		}
	}
	
	/// <summary>
	/// Needs the base conditions and enough power for the mana cost. After that, a skill that can
	/// target friends can always be triggered; otherwise it needs enemy targeting and at least one
	/// viable target.
	/// </summary>
	public override bool canBeTriggered()
	{
		if (!base.canBeTriggered() || !GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())))
		{
			return false;
		}
		
		if (m_canTargetFriends)
		{
			return true;
		}
		
		if (!m_canTargetEnemies)
		{
			return false;
		}
		
		// get list of nearby enemies
		UnitList enemies = getViableTargetList();
		
		// empty?
		return !enemies.empty();
	}
	
	/// <summary>
	/// Chooses a random visible enemy that is standing and placed, faces it and pushes this skill.
	/// If there are no visible enemies, nothing is pushed.
	/// </summary>
	public override void performMechanic()
	{
		UnitList visibleEnemies = new UnitList();

		getOwner().getListOfVisibleEnemies(visibleEnemies, true);
		int count = visibleEnemies.size();
		if (count == 0)
		{
			return;
		}

		// targetidx is a random starting position. Each unit passed, valid or not, lowers it by
		// one, and the first valid unit reached at or below 0 is chosen.
		int targetidx = (int)(Dungeon.it().rand() % count);

		Unit target = null;
		// For example, with [A valid, B not standing, C valid] and targetidx 2: A is remembered
		// and targetidx drops to 1, B drops it to 0, and C is chosen.
		foreach (var it in visibleEnemies)
		{
			if (!it.isStanding() || !it.isPlaced())
			{
				targetidx--;
				continue;
			}

			target = it;
			if (targetidx <= 0)
			{
				setTarget(target);
				break;
			}
			targetidx--;
		}

		// If the countdown never reached 0 on a valid unit, the last valid unit seen is used as
		// the target.
		if (getTarget() == null && target != null)
		{
			setTarget(target);
		}

		if (getTarget() != null)
		{
			getOwner().setTargetFacing(GlobalMembersDungeonHelper.getFacing(getOwner(), getTarget()));
			getOwner().pushState(this);
		}
	}
	
	public override void startDisplayingOptions()
	{
		UnitSkillProjectileMagic skill = (UnitSkillProjectileMagic)this;
		// Caches the cast animation before the options are shown, so it is ready when onPush
		// requests it.
		getOwner().cacheAnimation(skill.m_animation);
		base.startDisplayingOptions();
	}
	
	/// <summary>
	/// Requires a target to be set already, because getTarget() is used without a null check for
	/// camera framing and splash collection.
	/// </summary>
	public override void onPush()
	{
		UnitSkillProjectileMagic skill = (UnitSkillProjectileMagic)this;
		// The shot counter is reset before base.onPush runs, so every cast starts with the full
		// shot count.
		m_shotsRemaining = skill.m_shotCount;

		base.onPush();
		
		getOwner().requestAnimation(skill.m_animation, false);
		if (getOwner().getPlayerType() == ePlayerType.ePlayerAI)
		{
			// Only AI casts move the camera so that it frames both the caster and the target.
			ELROREL.Camera.getActiveCamera().frameDropgameLocations(getOwner().getPosition(), getTarget().getPosition());
		}
		m_anyHits = false;
		// Adjacent units are collected only when there is splash damage or a splash talent;
		// otherwise the splash loops in onAnimationEvent have nothing to walk.
		if (m_splashDamage.Length > 0 || m_splashTalentID != 0)
		{
			getTarget().getListOfAdjacentUnits(m_splashTargets);
		}


		string location_str = getDisplayName();
		// Casters that are not the user show the skill's display name as floating text, provided
		// the name is not empty.
		if (getOwner().getPlayerType() != ePlayerType.ePlayerUser && location_str.Length > 0)
		{
			CombatTextManager.it().triggerCombatTextUp(getOwner().getPosition(), 1, UIColor.whiteColor, 1f, location_str);
		}
	}
	public string getDamageString()
	{
		return m_damage;
	}
	public string getSplashDamageString()
	{
		return m_splashDamage;
	}
	
	protected string getProjectileName()
	{
		return m_projectile;
	}
	
	/// <summary>
	/// A race limit overrides the friend and enemy flags: only living units of that race are valid.
	/// Without one, a unit must be an enemy with enemy targeting on, or a friend with friend
	/// targeting on.
	/// </summary>
	protected override bool isValidTarget(Unit target)
	{
		if (m_targetRace > 0)
		{
			return target.getRace() == m_targetRace && target.isAlive();
		}
		return (m_canTargetEnemies && GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType())) || (m_canTargetFriends && GlobalMembersBoardColourAsset.areFriends(target.getPlayerType(), getOwner().getPlayerType()));
	}
}
