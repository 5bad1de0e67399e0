/*
 * Defines a talent that, when used on a chosen unit, builds another talent from a stored talent ID
 * and attaches it to that unit for a set number of turns. Settings arrive as a dictionary:
 * convertSQLDictionaryToGameDictionary turns numbered pN columns into named keys with defaults,
 * create passes the result to the constructor, and getEditorExportDictionary describes the same
 * parameters for an editor; the static registrar ties these three to the name "timed_proxy". At
 * run time canBeTriggered and isValidTarget decide whether and on whom it may be used, onPush
 * starts it, and performMechanic does the transfer, either at once or on an animation event. The
 * m_doneTransfer flag links those last steps, and eleven boolean options are stored as bits of
 * m_flags[0].
 */
using System;
using ExtensionMethods;

public class UnitTalentTimedProxy : IUnitSkillWithTarget
{
	//----------------------------------------------------------------------------

	protected string m_animation;

	/// <summary>
	/// Played at the target's position by performMechanic, but only when not null and not empty.
	/// </summary>
	protected string m_soundEffectName;

	/// <summary>
	/// Largest distance, in the units of Vector4Distance, at which isValidTarget accepts a target;
	/// the SQL conversion defaults it to 10000.
	/// </summary>
	protected float m_maxDistance;

	/// <summary>
	/// ID looked up in TalentManager by performMechanic to build the talent that is handed to the
	/// target.
	/// </summary>
	protected int m_proxiedTalentID;

	/// <summary>
	/// Turn count passed to addToUnitTemporary through getNumberOfTurns; the constructor raises 0
	/// to 1.
	/// </summary>
	protected int m_numberOfTurns;

	/// <summary>
	/// False until performMechanic has run for the current use; onAnimationEvent reads it to choose
	/// between doing the transfer and popping the state.
	/// </summary>
	protected bool m_doneTransfer;

	/// <summary>
	/// Talent most recently built by performMechanic, or null if the factory returned null.
	/// </summary>
	protected IUnitTalent m_proxiedTalent;

	/// <summary>
	/// Backing store for the boolean option properties at the end of the class; each uses one bit
	/// of element 0, bits 0 to 10.
	/// </summary>
	public int[] m_flags = new int[2]{ 0, 0 };

	public UnitTalentTimedProxy(NSMutableDictionary dictionary)
		: base(dictionary)
	{
		// Keys read here match the names written by convertSQLDictionaryToGameDictionary, so a
		// dictionary from that method supplies every value read below.
		m_animation = (string)dictionary.objectForKey("animation");
		m_soundEffectName = (string)dictionary.objectForKey("soundeffectname");
		m_maxDistance = dictionary.objectForKey("maxdistance").floatValue();
		m_proxiedTalentID = dictionary.objectForKey("proxyid").intValue();
		m_numberOfTurns = dictionary.objectForKey("no_of_turns").intValue();
		m_doneTransfer = false;
		m_proxiedTalent = null;
		// Flags start at zero, so after the setters below each bit reflects only the dictionary.
		m_flags[0] = m_flags[1] = 0;

		// A stored turn count of 0 would give the proxied talent no duration, so it is raised to
		// one turn.
		if (m_numberOfTurns == 0)
		{
			m_numberOfTurns = 1;
		}

		// Each assignment goes through a property setter that sets or clears one bit of
		// m_flags[0]; for example, only "moving" and "onenemies" true gives m_flags[0] = 1 | 16 =
		// 17.
		m_allowedAfterMoving = dictionary.objectForKey("moving").boolValue();
		m_allowedAfterAttacking = dictionary.objectForKey("attacking").boolValue();
		m_allowedAfterShooting = dictionary.objectForKey("shooting").boolValue();
		m_castableOnFriends = dictionary.objectForKey("onfriends").boolValue();
		m_castableOnEnemies = dictionary.objectForKey("onenemies").boolValue();
		m_targetNeedsAttacks = dictionary.objectForKey("targetneedsattacks").boolValue();
		m_casterNeedsSafety = dictionary.objectForKey("casterneedssafety").boolValue();
		m_injuredCasterOnly = dictionary.objectForKey("injuredcaster").boolValue();
		m_targetUnpins = dictionary.objectForKey("targetunpin").boolValue();
		m_targetCastersOnly = dictionary.objectForKey("targetcasters").boolValue();
		m_countsAsAttack = dictionary.objectForKey("counts_as_attack").boolValue();

		// Line of sight is needed only when "requirelos" is set; otherwise targeting is limited to
		// the same group.
		if (dictionary.objectForKey("requirelos").boolValue())
		{
			setTargettingType(eTargettingType.eTargettingLos);
		}
		else
		{
			setTargettingType(eTargettingType.eTargettingSameGroup);
		}
	}

	//----------------------------------------------------------------------------

	private static IUnitTalentRegistrar s_registrar = 
		new IUnitTalentRegistrar(
			getNameStatic(), 
			create, 
			getEditorExportDictionary, 
			convertSQLDictionaryToGameDictionary);

	//----------------------------------------------------------------------------

	public static NSDictionary getEditorExportDictionary()
	{
		// Builds a description of this talent's parameters, split into a "required" list and an
		// "optional" list, each entry keyed by its pindex as a string and holding name, tooltip,
		// type, pindex and an empty sql field.
		NSMutableDictionary dictionary = new NSMutableDictionary();

		dictionary.setObjectforKey(getNameStatic(), "name");

		// pindex runs on across both lists, 0 to 3 in "required" and 4 to 19 in "optional"; pindex
		// n lines up with column p(n+1) read by convertSQLDictionaryToGameDictionary, so both
		// sequences must keep the same order.
		int pindex = 0;

		NSMutableDictionary exposedlist = new NSMutableDictionary();

		NSMutableDictionary proxyid = new NSMutableDictionary();

		proxyid.setObjectforKey("Talent ID", "name");
		proxyid.setObjectforKey("Talent to give", "tooltip");
		proxyid.setObjectforKey(NSNumber.numberWithInt(0), "type");
		proxyid.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		proxyid.setObjectforKey(string.Empty, "sql");

		exposedlist.setObjectforKey(proxyid, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		// Slot 1 is labelled "Unused"; its SQL column p2 is copied under "_nouse_", which the
		// constructor never reads.
		NSMutableDictionary uses = new NSMutableDictionary();

		uses.setObjectforKey("Unused", "name");
		uses.setObjectforKey("Number of uses per dungeon", "tooltip");
		uses.setObjectforKey(NSNumber.numberWithInt(0), "type");
		uses.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		uses.setObjectforKey(string.Empty, "sql");

		exposedlist.setObjectforKey(uses, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary targeteffect = new NSMutableDictionary();

		targeteffect.setObjectforKey("Target effect", "name");
		targeteffect.setObjectforKey(string.Empty, "tooltip");
		targeteffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		targeteffect.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		targeteffect.setObjectforKey(string.Empty, "sql");

		exposedlist.setObjectforKey(targeteffect, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary selectedtargeteffect = new NSMutableDictionary();

		selectedtargeteffect.setObjectforKey("Selected target effect", "name");
		selectedtargeteffect.setObjectforKey(string.Empty, "tooltip");
		selectedtargeteffect.setObjectforKey(NSNumber.numberWithInt(2), "type");
		selectedtargeteffect.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		selectedtargeteffect.setObjectforKey(string.Empty, "sql");

		exposedlist.setObjectforKey(selectedtargeteffect, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		// The four entries above end up in "required"; the ones built below end up in "optional".
		dictionary.setObjectforKey(exposedlist, "required");

		NSMutableDictionary optionalexposedlist = new NSMutableDictionary();

		NSMutableDictionary animation = new NSMutableDictionary();

		animation.setObjectforKey("Animation", "name");
		animation.setObjectforKey(string.Empty, "tooltip");
		animation.setObjectforKey(NSNumber.numberWithInt(2), "type");
		animation.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		animation.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(animation, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary maxdistance = new NSMutableDictionary();

		maxdistance.setObjectforKey("Max Distance", "name");
		maxdistance.setObjectforKey(string.Empty, "tooltip");
		maxdistance.setObjectforKey(NSNumber.numberWithInt(0), "type");
		maxdistance.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		maxdistance.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(maxdistance, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary requirelos = new NSMutableDictionary();

		requirelos.setObjectforKey("Requires LoS", "name");
		requirelos.setObjectforKey("0 or 1", "tooltip");
		requirelos.setObjectforKey(NSNumber.numberWithInt(0), "type");
		requirelos.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		requirelos.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(requirelos, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary moving = new NSMutableDictionary();

		moving.setObjectforKey("Allowed/moving", "name");
		moving.setObjectforKey("Is the skill allowed after you move", "tooltip");
		moving.setObjectforKey(NSNumber.numberWithInt(0), "type");
		moving.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		moving.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(moving, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary attacking = new NSMutableDictionary();

		attacking.setObjectforKey("Allowed/attacking", "name");
		attacking.setObjectforKey("Is the skill allowed after you attack", "tooltip");
		attacking.setObjectforKey(NSNumber.numberWithInt(0), "type");
		attacking.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		attacking.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(attacking, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary shooting = new NSMutableDictionary();

		shooting.setObjectforKey("Allowed/shooting", "name");
		shooting.setObjectforKey("Is the skill allowed after you shoot", "tooltip");
		shooting.setObjectforKey(NSNumber.numberWithInt(0), "type");
		shooting.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		shooting.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(shooting, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary onfriends = new NSMutableDictionary();

		onfriends.setObjectforKey("Castable/friends", "name");
		onfriends.setObjectforKey("0 or 1", "tooltip");
		onfriends.setObjectforKey(NSNumber.numberWithInt(0), "type");
		onfriends.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		onfriends.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(onfriends, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary onenemies = new NSMutableDictionary();

		onenemies.setObjectforKey("Castable/enemies", "name");
		onenemies.setObjectforKey("0 or 1", "tooltip");
		onenemies.setObjectforKey(NSNumber.numberWithInt(0), "type");
		onenemies.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		onenemies.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(onenemies, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary targetneedsattacks = new NSMutableDictionary();

		targetneedsattacks.setObjectforKey("Requires 2+ attacks", "name");
		targetneedsattacks.setObjectforKey("0 or 1 - does the target need to have multiple attacks remaining", "tooltip");
		targetneedsattacks.setObjectforKey(NSNumber.numberWithInt(0), "type");
		targetneedsattacks.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		targetneedsattacks.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(targetneedsattacks, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary casterneedssafety = new NSMutableDictionary();

		casterneedssafety.setObjectforKey("Requires safety", "name");
		casterneedssafety.setObjectforKey("ie no enemies in the caster's room", "tooltip");
		casterneedssafety.setObjectforKey(NSNumber.numberWithInt(0), "type");
		casterneedssafety.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		casterneedssafety.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(casterneedssafety, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary injuredcaster = new NSMutableDictionary();

		injuredcaster.setObjectforKey("Caster is injured", "name");
		injuredcaster.setObjectforKey("1 for heal spells", "tooltip");
		injuredcaster.setObjectforKey(NSNumber.numberWithInt(0), "type");
		injuredcaster.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		injuredcaster.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(injuredcaster, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary targetunpins = new NSMutableDictionary();

		targetunpins.setObjectforKey("Target unpins", "name");
		targetunpins.setObjectforKey(string.Empty, "tooltip");
		targetunpins.setObjectforKey(NSNumber.numberWithInt(0), "type");
		targetunpins.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		targetunpins.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(targetunpins, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary targetcasters = new NSMutableDictionary();

		targetcasters.setObjectforKey("Only target casters", "name");
		targetcasters.setObjectforKey(string.Empty, "tooltip");
		targetcasters.setObjectforKey(NSNumber.numberWithInt(0), "type");
		targetcasters.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		targetcasters.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(targetcasters, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary soundeffectname = new NSMutableDictionary();

		soundeffectname.setObjectforKey("Sound Effect Name", "name");
		soundeffectname.setObjectforKey(string.Empty, "tooltip");
		soundeffectname.setObjectforKey(NSNumber.numberWithInt(2), "type");
		soundeffectname.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		soundeffectname.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(soundeffectname, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary no_of_turns = new NSMutableDictionary();

		no_of_turns.setObjectforKey("Number of Turns", "name");
		no_of_turns.setObjectforKey(string.Empty, "tooltip");
		no_of_turns.setObjectforKey(NSNumber.numberWithInt(0), "type");
		no_of_turns.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		no_of_turns.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(no_of_turns, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		NSMutableDictionary counts_as_attack = new NSMutableDictionary();

		counts_as_attack.setObjectforKey("Counts as Attack", "name");
		counts_as_attack.setObjectforKey("Does this count as an attack", "tooltip");
		counts_as_attack.setObjectforKey(NSNumber.numberWithInt(0), "type");
		counts_as_attack.setObjectforKey(NSNumber.numberWithInt(pindex), "pindex");
		counts_as_attack.setObjectforKey(string.Empty, "sql");

		optionalexposedlist.setObjectforKey(counts_as_attack, NSNumber.numberWithInt(pindex).stringValue());
		pindex++;

		dictionary.setObjectforKey(optionalexposedlist, "optional");

		return dictionary;
	}

	//----------------------------------------------------------------------------

	public static NSMutableDictionary convertSQLDictionaryToGameDictionary(string typeIdentifier, NSMutableDictionary sql)
	{
		// Maps numbered SQL columns p1 to p20 onto the named keys the constructor reads, in the
		// same order as the editor pindex list (column p1 is pindex 0 and so on).
		NSMutableDictionary converted = new NSMutableDictionary();

		object id = sql.objectForKey("id");
		if (id != null)
		{
			converted.setObjectforKey(id, "id");
		}

		// The type value is looked up under the caller's typeIdentifier key but always stored
		// under "type".
		object type = sql.objectForKey(typeIdentifier);
		if (type != null)
		{
			converted.setObjectforKey(type, "type");
		}

		// p is advanced after every column, so inserting or removing a column here shifts every
		// later key by one.
		int p = 1;

		// The first four columns are copied only when present and get no default, unlike every
		// column from p5 on.
		NSObject proxyid = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (proxyid != null)
		{
			converted.setObjectforKey(proxyid, "proxyid");
		}

		p++;

		NSObject _nouse_ = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (_nouse_ != null)
		{
			converted.setObjectforKey(_nouse_, "_nouse_");
		}

		p++;

		NSObject targeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (targeteffect != null)
		{
			converted.setObjectforKey(targeteffect, "targeteffect");
		}

		p++;

		NSObject selectedtargeteffect = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (selectedtargeteffect != null)
		{
			converted.setObjectforKey(selectedtargeteffect, "selectedtargeteffect");
		}

		p++;

		NSObject animation = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		// From here on a column that is missing, or that holds an empty string, is replaced by a
		// default so the constructor always finds a value; animation defaults to an empty string,
		// which makes onPush skip the animation.
		if (animation == null || (typeof(string).IsInstanceOfType(animation.GetObject()) && animation.GetObject().Equals(string.Empty)))
		{
			animation = new NSObject(string.Empty);
		}
		converted.setObjectforKey(animation, "animation");

		p++;

		NSObject maxdistance = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (maxdistance == null || (typeof(string).IsInstanceOfType(maxdistance.GetObject()) && maxdistance.GetObject().Equals(string.Empty)))
		{
			// Default range of 10000 lets isValidTarget accept almost any distance unless a value
			// is set.
			maxdistance = NSNumber.numberWithFloat(10000.0f);
		}
		converted.setObjectforKey(maxdistance, "maxdistance");

		p++;

		NSObject requirelos = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));

		if (requirelos == null || (typeof(string).IsInstanceOfType(requirelos.GetObject()) && requirelos.GetObject().Equals(string.Empty)))
		{
			// Boolean options are stored as floats; 0 here means targeting by same group rather
			// than line of sight.
			requirelos = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(requirelos, "requirelos");

		p++;

		NSObject moving = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (moving == null || (typeof(string).IsInstanceOfType(moving.GetObject()) && moving.GetObject().Equals(string.Empty)))
		{
			// Moving, attacking, shooting, friends and enemies default to 1, so by default the
			// talent is usable at any point in the turn and on either side.
			moving = NSNumber.numberWithFloat(1.0f);
		}
		converted.setObjectforKey(moving, "moving");

		p++;

		NSObject attacking = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (attacking == null || (typeof(string).IsInstanceOfType(attacking.GetObject()) && attacking.GetObject().Equals(string.Empty)))
		{
			attacking = NSNumber.numberWithFloat(1.0f);
		}
		converted.setObjectforKey(attacking, "attacking");

		p++;

		NSObject shooting = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (shooting == null || (typeof(string).IsInstanceOfType(shooting.GetObject()) && shooting.GetObject().Equals(string.Empty)))
		{
			shooting = NSNumber.numberWithFloat(1.0f);
		}
		converted.setObjectforKey(shooting, "shooting");

		p++;

		NSObject onfriends = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (onfriends == null || (typeof(string).IsInstanceOfType(onfriends.GetObject()) && onfriends.GetObject().Equals(string.Empty)))
		{
			onfriends = NSNumber.numberWithFloat(1.0f);
		}
		converted.setObjectforKey(onfriends, "onfriends");

		p++;

		NSObject onenemies = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (onenemies == null || (typeof(string).IsInstanceOfType(onenemies.GetObject()) && onenemies.GetObject().Equals(string.Empty)))
		{
			onenemies = NSNumber.numberWithFloat(1.0f);
		}
		converted.setObjectforKey(onenemies, "onenemies");

		p++;

		NSObject targetneedsattacks = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (targetneedsattacks == null || (typeof(string).IsInstanceOfType(targetneedsattacks.GetObject()) && targetneedsattacks.GetObject().Equals(string.Empty)))
		{
			// Restrictions from here to targetcasters default to 0, leaving them off unless set.
			targetneedsattacks = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(targetneedsattacks, "targetneedsattacks");

		p++;

		NSObject casterneedssafety = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (casterneedssafety == null || (typeof(string).IsInstanceOfType(casterneedssafety.GetObject()) && casterneedssafety.GetObject().Equals(string.Empty)))
		{
			casterneedssafety = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(casterneedssafety, "casterneedssafety");

		p++;

		NSObject injuredcaster = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (injuredcaster == null || (typeof(string).IsInstanceOfType(injuredcaster.GetObject()) && injuredcaster.GetObject().Equals(string.Empty)))
		{
			injuredcaster = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(injuredcaster, "injuredcaster");

		p++;

		NSObject targetunpin = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (targetunpin == null || (typeof(string).IsInstanceOfType(targetunpin.GetObject()) && targetunpin.GetObject().Equals(string.Empty)))
		{
			targetunpin = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(targetunpin, "targetunpin");

		p++;

		NSObject targetcasters = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (targetcasters == null || (typeof(string).IsInstanceOfType(targetcasters.GetObject()) && targetcasters.GetObject().Equals(string.Empty)))
		{
			targetcasters = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(targetcasters, "targetcasters");

		p++;

		NSObject soundeffectname = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (soundeffectname == null || (typeof(string).IsInstanceOfType(soundeffectname.GetObject()) && soundeffectname.GetObject().Equals(string.Empty)))
		{
			soundeffectname = new NSObject(string.Empty);
		}
		converted.setObjectforKey(soundeffectname, "soundeffectname");

		p++;

		NSObject no_of_turns = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (no_of_turns == null || (typeof(string).IsInstanceOfType(no_of_turns.GetObject()) && no_of_turns.GetObject().Equals(string.Empty)))
		{
			// Defaults to one turn; an explicit 0 is still raised to 1 by the constructor.
			no_of_turns = NSNumber.numberWithFloat(1.0f);
		}
		converted.setObjectforKey(no_of_turns, "no_of_turns");

		p++;

		NSObject counts_as_attack = (NSObject)sql.objectForKey(NSString.stringWithFormat("p%i", p));
		if (counts_as_attack == null || (typeof(string).IsInstanceOfType(counts_as_attack.GetObject()) && counts_as_attack.GetObject().Equals(string.Empty)))
		{
			// Defaults to 0, so using the talent does not spend an attack or clear movement unless
			// set.
			counts_as_attack = NSNumber.numberWithFloat(0.0f);
		}
		converted.setObjectforKey(counts_as_attack, "counts_as_attack");

		p++;

		return converted;
	}

	//----------------------------------------------------------------------------

	public static IUnitTalent create(NSMutableDictionary dict)
	{
		// Factory function held by the registrar; it builds a new instance from a dictionary in
		// the format made by convertSQLDictionaryToGameDictionary.
		return new UnitTalentTimedProxy(dict);
	}
	//----------------------------------------------------------------------------

	public static string getNameStatic()
	{
		// Name used by the registrar and by getNameIUnitTalent and respondsToIUnitTalent.
		return "timed_proxy";
	}

	//----------------------------------------------------------------------------

	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}

	//----------------------------------------------------------------------------

	public override bool respondsToIUnitTalent(string typeName)
	{
		// Matches its own name first and otherwise defers to IUnitTalentRespondsToIUnitTalent for
		// names of its parent types.
		if (typeName.Equals(getNameStatic()))
		{
			return true;
		}
		else
		{
			return IUnitTalentRespondsToIUnitTalent(typeName);
		}
	}

	//----------------------------------------------------------------------------

	public override void Dispose()
	{
		base.Dispose();
	}

	//----------------------------------------------------------------------------

	public override float getPercentageChanceToHitTarget()
	{
		// Returns 100 in every case, so hit chance never limits this talent.
		return 100.0f;
	}

	//----------------------------------------------------------------------------

	public override void onAnimationEvent(AnimationEvent eventVar)
	{
		// With an animation, the first event does the transfer and sets m_doneTransfer; any later
		// event pops the state. An animation must therefore raise at least two events to finish:
		// event one transfers, event two pops.
		if (false == m_doneTransfer)
		{
			performMechanic();
		}
		else
		{
			getOwner().popState(this);
		}
	}

	//----------------------------------------------------------------------------

	public override bool canBeTriggered()
	{
		// Checks run cheapest first and stop at the first failure; each returns false rather than
		// throwing.
		if (base.canBeTriggered() == false)
		{
			return false;
		}

		// Needs at least one unit that passes isValidTarget, among whatever candidates the base
		// class gathers.
		if (getViableTargetList().empty())
		{
			return false;
		}

		// Mana cost is worked out for this owner and talent ID, and the owner must be able to pay
		// it; performMechanic looks the cost up again when it spends it.
		if (GlobalMembersDungeonHelper.unitHasPower(getOwner(), GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID())) == false)
		{
			return false;
		}

		// Same flag as in isValidTarget, here applied to the caster: with 1 or 0 attacks left the
		// talent is refused.
		if (m_targetNeedsAttacks && getOwner().getAttacksRemaining() <= 1)
		{
			return false;
		}

		// A resource counts as used when its remaining value differs from the full property value;
		// for example, eAttacks 2 with 1 attack remaining and m_allowedAfterAttacking false
		// refuses the talent.
		if (false == m_allowedAfterAttacking && getOwner().getAttacksRemaining() != getOwner().getProperty(eCharacterProperty.eAttacks) || false == m_allowedAfterShooting && getOwner().getRangedAttacksRemaining() != getOwner().getProperty(eCharacterProperty.eRangedAttacks) || false == m_allowedAfterMoving && getOwner().getStepsRemaining() != getOwner().getProperty(eCharacterProperty.eMovement))
		{
			return false;
		}

		// Safety means no unit in the caster's room counts as an enemy of the caster's player
		// type; the loop stops at the first such unit.
		if (m_casterNeedsSafety)
		{
			bool enemiesPresent = false;

			ePlayerType currentPlayerTypeVar = getOwner().getPlayerType();

			DungeonRoom roomUnitIsIn = getOwner().getRoom();

			UnitList unitList = roomUnitIsIn.getUnitList();

			foreach (Unit unit in unitList)
			{
				if (GlobalMembersBoardColourAsset.areEnemies(unit.getPlayerType(), currentPlayerTypeVar))
				{
					enemiesPresent = true;
					break;
				}
			}

			if (enemiesPresent)
			{
				return false;
			}
		}

		if (m_injuredCasterOnly)
		{
			// is the caster injured?

			UnitTalentGetHit getHitTalent = getOwner().getGetHitTalent();

			// Refuses when there is no get-hit talent or its wound value is 1.0 or more, so only
			// values below 1.0 pass.
			if (getHitTalent == null || getHitTalent.getUnitWounds() >= 1.0f)
			{
				return false;
			}
		}

		return true;
	}

	//----------------------------------------------------------------------------

	public override void onPush()
	{
		base.onPush();

		// Cleared on each push so a new use starts with no transfer done, whatever state the last
		// use left.
		m_doneTransfer = false;

		// Reading Length needs m_animation to be non-null; the SQL conversion supplies an empty
		// string when the animation is missing.
		if (m_animation.Length > 0)
		{
			getOwner().requestAnimation(m_animation, false, 1.0f);
		}
		else
		{
			// Without an animation no event will arrive, so the transfer and the pop are done here
			// in that order.
			performMechanic();

			getOwner().popState(this);
		}
	}

	//----------------------------------------------------------------------------

	public int getProxiedTalentID()
	{
		return m_proxiedTalentID;
	}

	//----------------------------------------------------------------------------

	protected override bool isValidTarget(Unit target)
	{
		// Units in the void or not placed on the board are never targets.
		if (target.isInVoid() || false == target.isPlaced())
		{
			return false;
		}

		bool isEnemy = GlobalMembersBoardColourAsset.areEnemies(target.getPlayerType(), getOwner().getPlayerType());

		bool isFriend = GlobalMembersBoardColourAsset.areFriends(target.getPlayerType(), getOwner().getPlayerType());

		// A unit that is neither enemy nor friend is rejected before the per-side settings are
		// checked.
		if (isEnemy == false && isFriend == false)
		{
			return false;
		}

		// Each side is allowed only if its own flag is set; for a friend with m_castableOnFriends
		// false the target is refused.
		if (isEnemy && m_castableOnEnemies == false || isFriend && m_castableOnFriends == false)
		{
			return false;
		}

		if (m_targetNeedsAttacks && target.getAttacksRemaining() <= 1)
		{
			return false;
		}

		// Only units holding a talent named "spell_pool" count as casters.
		if (m_targetCastersOnly && target.getTalent("spell_pool") == null)
		{
			return false;
		}

		float separation = VectorMathHelpers.Vector4Distance(target.getPosition(), getOwner().getPosition());

		// The check is strictly greater than, so a target at exactly m_maxDistance is accepted.
		if (separation > m_maxDistance)
		{
			return false;
		}

		return true;
	}

	//----------------------------------------------------------------------------

	public override void performMechanic()
	{
		// Builds a new talent from the stored definition for m_proxiedTalentID; the dictionary is
		// converted with copyMutableDeep before being passed to the factory.
		NSDictionary dictionary = TalentManager.it().getDictionaryForTalentWithID(m_proxiedTalentID);

		NSMutableDictionary mutableTalentDictionary = dictionary.copyMutableDeep();

		IUnitTalent talent = UnitTalentFactory.it().createObject(mutableTalentDictionary);

		if (null != talent)
		{
			// The new talent shares this talent's item instance and is added to the target for
			// getNumberOfTurns turns, measured against the enemy-turn state name.
			talent.setItemInstance(getItemInstance());
			talent.addToUnitTemporary(getTarget(), DungeonStateEnemyTurn.getNameStatic(), getNumberOfTurns());
		}

		// Stored even when null; the stat-modifier check below handles that case.
		m_proxiedTalent = talent;
		// A stat modifier has its effects triggered at once rather than only when later events
		// reach it.
		if (m_proxiedTalent != null && UnitTalentStatModifier.getNameStatic().Equals(m_proxiedTalent.getNameIUnitTalent()))
		{
			UnitTalentStatModifier modifier = (UnitTalentStatModifier)m_proxiedTalent;
			modifier.triggerEffects();
		}

		if (m_targetUnpins)
		{
			// Unpinning works through the target's move skill; a target without one is left as it
			// is.
			IUnitSkillMove moveSkill = (IUnitSkillMove)getTarget().getTalent(IUnitSkillMove.getNameStatic());

			if (moveSkill != null)
			{
				moveSkill.setPinned(false);
			}
		}

		// Shows the talent's display name in white over the target.
		CombatTextManager.it().triggerCombatTextUp(getTarget().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName());

		if (m_soundEffectName != null && m_soundEffectName.Length > 0)
		{
			AudioManager.it().playSFXAtPosition(m_soundEffectName, eAudioChannel.eAudioChannelCombat, getTarget().getPosition(), false);
		}

		// Power is spent only for a nonzero cost and only if the owner has a power-store talent.
		int manaCost = GlobalMembersDungeonHelper.getManaCostForTalent(getOwner(), getID());
		if (manaCost != 0)
		{
			UnitTalentPowerStore powerStoreTalent = (UnitTalentPowerStore)getOwner().getTalent(UnitTalentPowerStore.getNameStatic());

			if (powerStoreTalent != null)
			{
				powerStoreTalent.spendPower(manaCost);
			}
		}

		// Counting as an attack costs one attack and sets remaining steps to zero, so the owner
		// cannot move afterwards this turn.
		if (m_countsAsAttack && getOwner() != null)
		{
			getOwner().setAttacksRemaining(getOwner().getAttacksRemaining() - 1);
			getOwner().setStepsRemaining(0);
		}

		// all done
		m_doneTransfer = true;

		base.performMechanic();

		onMechanicPerformed();
	}

	//----------------------------------------------------------------------------

	protected virtual int getNumberOfTurns()
	{
		// Virtual so subclasses can compute a different duration; here it returns the configured
		// count, which is at least 1.
		return m_numberOfTurns;
	}

	/// <summary>
	/// Bit 0 of m_flags[0]; each setter clears its bit and then ORs in the new value, leaving the
	/// other bits unchanged.
	/// </summary>
	public bool m_allowedAfterMoving
	{
		get
		{
			return (((m_flags[0]) & (1 << 0)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 0)) | ((value ? 1 : 0) << 0);
		}
	}

	/// <summary>
	/// Bit 1 of m_flags[0].
	/// </summary>
	public bool m_allowedAfterAttacking
	{
		get
		{
			return (((m_flags[0]) & (1 << 1)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 1)) | ((value ? 1 : 0) << 1);
		}
	}
	
	/// <summary>
	/// Bit 2 of m_flags[0].
	/// </summary>
	public bool m_allowedAfterShooting
	{
		get
		{
			return (((m_flags[0]) & (1 << 2)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 2)) | ((value ? 1 : 0) << 2);
		}
	}

	/// <summary>
	/// Bit 3 of m_flags[0].
	/// </summary>
	public bool m_castableOnFriends
	{
		get
		{
			return (((m_flags[0]) & (1 << 3)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 3)) | ((value ? 1 : 0) << 3);
		}
	}
	
	/// <summary>
	/// Bit 4 of m_flags[0].
	/// </summary>
	public bool m_castableOnEnemies
	{
		get
		{
			return (((m_flags[0]) & (1 << 4)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 4)) | ((value ? 1 : 0) << 4);
		}
	}

	/// <summary>
	/// Bit 5 of m_flags[0]; read both for the caster in canBeTriggered and for the target in
	/// isValidTarget.
	/// </summary>
	public bool m_targetNeedsAttacks
	{
		get
		{
			return (((m_flags[0]) & (1 << 5)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 5)) | ((value ? 1 : 0) << 5);
		}
	}

	/// <summary>
	/// Bit 6 of m_flags[0].
	/// </summary>
	public bool m_casterNeedsSafety
	{
		get
		{
			return (((m_flags[0]) & (1 << 6)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 6)) | ((value ? 1 : 0) << 6);
		}
	}
	
	/// <summary>
	/// Bit 7 of m_flags[0].
	/// </summary>
	public bool m_injuredCasterOnly
	{
		get
		{
			return (((m_flags[0]) & (1 << 7)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 7)) | ((value ? 1 : 0) << 7);
		}
	}
	
	/// <summary>
	/// Bit 8 of m_flags[0].
	/// </summary>
	public bool m_targetUnpins
	{
		get
		{
			return (((m_flags[0]) & (1 << 8)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 8)) | ((value ? 1 : 0) << 8);
		}
	}
	
	/// <summary>
	/// Bit 9 of m_flags[0].
	/// </summary>
	public bool m_targetCastersOnly
	{
		get
		{
			return (((m_flags[0]) & (1 << 9)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 9)) | ((value ? 1 : 0) << 9);
		}
	}

	/// <summary>
	/// Bit 10 of m_flags[0], the highest bit used; with all eleven options set, m_flags[0] is 2047.
	/// </summary>
	public bool m_countsAsAttack
	{
		get
		{
			return (((m_flags[0]) & (1 << 10)) != 0);
		}
		set
		{
			m_flags[0] = (m_flags[0] & ~(1 << 10)) | ((value ? 1 : 0) << 10);
		}
	}
}
