/*
 * Implements a self-targeted berserk talent whose d6 roll puts its owner into an active (boosted)
 * or frenzy (penalised) state, each with its own table of stat modifiers, until the duration runs
 * out or combat ends. The static registrar hands out a factory, an editor field description and an
 * SQL-row converter. The converter's output keys (bonusattacks, triggerroll, duration, f0, s14 and
 * so on) are exactly what the constructor reads back. At runtime, dungeon state changes may queue
 * a CATalentRoll when the trigger dice comes up 1, and onPush runs rollForMechanic then
 * performMechanic. performMechanic adds the status effect and rescales the owner's remaining steps
 * and attacks. Only m_state and m_durationRemaining change between saves, so prepareForSave writes
 * those two back.
 */
using ExtensionMethods;











public class UnitTalentBerserk : IUnitSkillWithTarget
{
	private eBerserkState m_state;
	/// <summary>
	/// Modifiers applied while in frenzy, indexed by (int)eCharacterProperty and loaded from keys
	/// "f0" to "f16"; the 17 slots fix the valid property range that getPropertyModifier can index.
	/// </summary>
	private int[] m_failureStatModifiers = new int[17]; 
	/// <summary>
	/// Modifiers applied while active, loaded from "s0" to "s16"; on a successful roll the eAttacks
	/// slot may be overwritten by a fresh bonus-attacks roll.
	/// </summary>
	private int[] m_successStatModifiers = new int[17];
	/// <summary>
	/// Player-turn ticks left before the effect ends; set in performMechanic, decremented each
	/// player turn and zeroed when combat completes.
	/// </summary>
	private int m_durationRemaining;
	/// <summary>
	/// A stored 0 becomes -1, so the remaining count starts at -1 and counts down -2, -3 and so on
	/// without ever reaching 0; the effect then ends only when combat ends.
	/// </summary>
	private int m_duration;
	private int m_rollBonus;
	/// <summary>
	/// Dicemaths expression; when non-empty it is rolled on success to replace the active attacks
	/// modifier.
	/// </summary>
	private string m_bonusAttacks;
	/// <summary>
	/// Dicemaths expression checked at turn and spawn events; a result of 1 queues an automatic
	/// roll, and null disables that path.
	/// </summary>
	private string m_triggerRoll;
	private string m_failureDamage;
	string m_successAnimation;
	string m_failureAnimation;
	/// <summary>
	/// When true, the owner's combat kill count is added to a non-six roll before the success test.
	/// </summary>
	bool m_includeKillsInRoll;
	/// <summary>
	/// Set by performMechanic and cleared when the enemy turn ends; it makes canBeTriggered refuse
	/// a second attempt in the same round.
	/// </summary>
	bool m_attemptedThisTurn;
	
	public UnitTalentBerserk(NSMutableDictionary dict): base (dict)
	{
		// Restoring the saved state lets a reloaded unit resume an active or frenzy effect;
		// addToUnit relies on this value.
		m_state = (eBerserkState) dict.objectForKey("state").intValue();
		
		//properties
		m_durationRemaining = dict.objectForKey("durationremaining").intValue(); 		
		m_duration = dict.objectForKey("duration").intValue(); 		
		m_rollBonus = dict.objectForKey("rollbonus").intValue(); 		
		m_bonusAttacks= (string)dict.objectForKey("bonusattacks");		
		m_triggerRoll= (string)dict.objectForKey("triggerroll");
		m_failureDamage = (string)dict.objectForKey("faildamage");
		m_includeKillsInRoll = dict.objectForKey("includekills").boolValue();
		m_successAnimation = (string) dict.objectForKey("successanim"); 
		m_failureAnimation= (string) dict.objectForKey("failanim");
		// Builds keys such as "f8" and "s14"; any slot the dictionary does not hold is read
		// through intValue like the other properties.
		for (int i=0; i<17; i++)
		{
			m_failureStatModifiers[i] = dict.objectForKey(NSString.stringWithFormat("f%i",(object)i)).intValue();
			m_successStatModifiers[i] = dict.objectForKey(NSString.stringWithFormat("s%i",(object)i)).intValue();
		}
		
		//fix duration
		if ( m_duration == 0)
		{
			// Turns an unset duration into the "until end of combat" value described in the editor
			// tooltip.
			m_duration = -1;
		}
		//fix animations
		if (m_successAnimation.Length == 0)
		{
			m_successAnimation = null;
		}
		if (m_failureAnimation.Length == 0)
		{
			m_failureAnimation = null;
		}
		// Reapplies the positive or negative marker that rollForMechanic set before the save; idle
		// and failed states keep whatever the base class chose.
		switch (m_state)
		{
		case eBerserkState.eBerserkActive:
			setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
			break;
		case eBerserkState.eBerserkFrenzy:
			setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
			break;
		default:
			break;
		}
		// A trigger roll of "0" disables the automatic trigger in onDungeonStateChangedTo, which
		// only rolls when this field is non-null.
		if ( m_triggerRoll.Equals("0") )
		{
			m_triggerRoll = null;
		}
		// Self-targeting matches isValidTarget, which accepts only the owner.
		setTargettingType (eTargettingType.eTargettingSelf);
	}
	/// <summary>
	/// Registration runs during static initialisation and hands over the name, factory, editor
	/// export and SQL converter as one set.
	/// </summary>
	static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( getNameStatic(), create,getEditorExportDictionary, convertSQLDictionaryToGameDictionary);
	 
	/// <summary>
	/// Describes the editor fields as "required" and "optional" sub-dictionaries, keyed by pindex
	/// as a string. pindex keeps counting across both groups, so entry k maps to SQL column p(k+1)
	/// in convertSQLDictionaryToGameDictionary: "Bonus attacks" has pindex 0 and maps to p1, and
	/// "Duration" has pindex 2 and maps to p3. Reordering or inserting entries here shifts every
	/// column the converter reads.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		dict.setObjectforKey ( getNameStatic() , "name" );
		int  exportcount = 0;

		NSMutableDictionary required = new NSMutableDictionary();

		NSMutableDictionary pdict1 = new NSMutableDictionary();
		pdict1.setObjectforKey ( "Bonus attacks" , "name" );
		pdict1.setObjectforKey ( "use dicemaths" , "tooltip" );
		pdict1.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdict1.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict1.setObjectforKey ( "" , "sql" );
		required.setObjectforKey ( pdict1 , NSNumber.numberWithInt(exportcount).stringValue() );
		exportcount++;
		
		NSMutableDictionary pdict2 = new NSMutableDictionary();
		pdict2.setObjectforKey ( "Chance to trigger" , "name" );
		pdict2.setObjectforKey ( "use dicemaths, triggers on a 1" , "tooltip" );
		pdict2.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdict2.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict2.setObjectforKey ( "" , "sql" );
		required.setObjectforKey ( pdict2 , NSNumber.numberWithInt(exportcount).stringValue() );
		exportcount++;
		dict.setObjectforKey  ( required , "required"); 
		
		// The optional entries continue the numbering from 2, and their order must stay in step
		// with the column order in the converter.
		NSMutableDictionary optional = new NSMutableDictionary();
		
		NSMutableDictionary pdict4 = new NSMutableDictionary();
		pdict4.setObjectforKey ( "Duration" , "name" );
		pdict4.setObjectforKey ( "In turns.  -1 = until the end of combat" , "tooltip" );
		pdict4.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdict4.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict4.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict4 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdict4a= new NSMutableDictionary();
		pdict4a.setObjectforKey ( "Include kills" , "name" );
		pdict4a.setObjectforKey ( "Do kills boost the berserk roll" , "tooltip" );
		pdict4a.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict4a.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict4a.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict4a , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdict5 = new NSMutableDictionary();
		pdict5.setObjectforKey ( "Movement (failure)" , "name" );
		pdict5.setObjectforKey ( "" , "tooltip" );
		pdict5.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict5.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict5.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict5 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		NSMutableDictionary pdict6 = new NSMutableDictionary();
		pdict6.setObjectforKey ( "Attacks (failure)" , "name" );
		pdict6.setObjectforKey ( "" , "tooltip" );
		pdict6.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict6.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict6.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict6 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		NSMutableDictionary pdict7 = new NSMutableDictionary();
		pdict7.setObjectforKey ( "Hit Modifier (failure)" , "name" );
		pdict7.setObjectforKey ( "" , "tooltip" );
		pdict7.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict7.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict7.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict7 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		NSMutableDictionary pdict8 = new NSMutableDictionary();
		pdict8.setObjectforKey ( "Hit Modifier (success)" , "name" );
		pdict8.setObjectforKey ( "" , "tooltip" );
		pdict8.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict8.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict8.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict8 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdict9 = new NSMutableDictionary();
		pdict9.setObjectforKey ( "Failure damage" , "name" );
		pdict9.setObjectforKey ( "Damage done to adjacent friends.  Dicemaths" , "tooltip" );
		pdict9.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdict9.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict9.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict9 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		NSMutableDictionary pdict11 = new NSMutableDictionary();
		pdict11.setObjectforKey ( "Strength (success)" , "name" );
		pdict11.setObjectforKey ( "" , "tooltip" );
		pdict11.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict11.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict11.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict11 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdict12 = new NSMutableDictionary();
		pdict12.setObjectforKey ( "Roll bonus" , "name" );
		pdict12.setObjectforKey ( "" , "tooltip" );
		pdict12.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict12.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict12.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict12 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdictte = new NSMutableDictionary();
		pdictte.setObjectforKey ( "Target effect" , "name" );
		pdictte.setObjectforKey ( "eg 'target'" , "tooltip" );
		pdictte.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdictte.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdictte.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdictte , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdictte2 = new NSMutableDictionary();
		pdictte2.setObjectforKey ( "Selected target effect" , "name" );
		pdictte2.setObjectforKey ( "eg 'targetbright'" , "tooltip" );
		pdictte2.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdictte2.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdictte2.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdictte2 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		
		NSMutableDictionary pdict13 = new NSMutableDictionary();
		pdict13.setObjectforKey ( "Success anim" , "name" );
		pdict13.setObjectforKey ( "eg 'berserkbad'" , "tooltip" );
		pdict13.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdict13.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict13.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict13 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		NSMutableDictionary pdict14 = new NSMutableDictionary();
		pdict14.setObjectforKey ( "Fail anim" , "name" );
		pdict14.setObjectforKey ( "eg 'berserkgood'" , "tooltip" );
		pdict14.setObjectforKey ( NSNumber.numberWithInt( 2) , "type" );
		pdict14.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict14.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict14 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		// Last entry, pindex 15, matching column p16, which the converter stores as "f13".
		NSMutableDictionary pdict10 = new NSMutableDictionary();
		pdict10.setObjectforKey ( "RangedAttacks (failure)" , "name" );
		pdict10.setObjectforKey ( "" , "tooltip" );
		pdict10.setObjectforKey ( NSNumber.numberWithInt( 0) , "type" );
		pdict10.setObjectforKey ( NSNumber.numberWithInt( exportcount) , "pindex" );
		pdict10.setObjectforKey ( "" , "sql" );
		optional.setObjectforKey  ( pdict10 , NSNumber.numberWithInt(exportcount).stringValue() ); 
		exportcount++;
		dict.setObjectforKey  ( optional , "optional");
		
		return dict;
	}
	
	
	/// <summary>
	/// Maps positional columns p1 to p16 onto named game keys in the same order as the editor
	/// export, incrementing index once per column. A missing column, or one holding an empty
	/// string, gets a default: duration -1, numeric slots 0, and text fields "". For example, a row
	/// with an empty p3 yields duration -1, which the constructor keeps as "until end of combat".
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql)
	{
		NSMutableDictionary retval = new NSMutableDictionary(); 
		
		// id is copied only when present; the type value comes from whichever column
		// typeIdentifier names.
		object idobject = sql.objectForKey( "id" );
		if ( idobject != null)
		{
			retval.setObjectforKey( idobject , "id" );
		}
		object typeobject = sql.objectForKey( typeIdentifier );
		if ( typeobject != null)
		{
			retval.setObjectforKey( typeobject , "type" );
		}
		int index = 1;
		// Unlike the later columns, bonusattacks and triggerroll are copied only when present and
		// get no default.
		NSObject pdict2 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict2 != null)
		{
			retval.setObjectforKey( pdict2 , "bonusattacks" );
		}
		index ++;
		NSObject pdict3 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict3 != null)
		{
			retval.setObjectforKey( pdict3 , "triggerroll" );
		}
		index ++;
		NSObject pdict4 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		// Treats a missing value and an empty string the same way; the float -1 is later read
		// through intValue by the constructor.
		if ( pdict4 == null || (typeof(string).IsInstanceOfType(pdict4.GetObject()) && pdict4.GetObject().Equals("")))
		{
			pdict4 = NSNumber.numberWithFloat(-1);
		}
		retval.setObjectforKey( pdict4 , "duration" );
		index ++;
		NSObject pdict4a = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict4a == null || (typeof(string).IsInstanceOfType(pdict4a.GetObject()) && pdict4a.GetObject().Equals("")))
		{
			pdict4a = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict4a , "includekills" );
		index ++;
		
		
		// The f and s keys written from here on are the modifier slots the constructor's loop
		// reads; each column lands in a single fixed slot, for example "Movement (failure)" in f0
		// and "Attacks (failure)" in f8.
		NSObject pdict5 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict5 == null || (typeof(string).IsInstanceOfType(pdict5.GetObject()) && pdict5.GetObject().Equals("")))
		{
			pdict5 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict5 , "f0" );
		index ++;
		NSObject pdict6 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict6 == null || (typeof(string).IsInstanceOfType(pdict6.GetObject()) && pdict6.GetObject().Equals("")))
		{
			pdict6 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict6 , "f8" );
		index ++;
		NSObject pdict7 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict7 == null || (typeof(string).IsInstanceOfType(pdict7.GetObject()) && pdict7.GetObject().Equals("")))
		{
			pdict7 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict7 , "f14" );
		index ++;
		NSObject pdict8 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict8 == null || (typeof(string).IsInstanceOfType(pdict8.GetObject()) && pdict8.GetObject().Equals("")))
		{
			pdict8 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict8 , "s14" );
		index ++;
		NSObject pdict9 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict9 == null || (typeof(string).IsInstanceOfType(pdict9.GetObject()) && pdict9.GetObject().Equals("")))
		{
			// Text defaults are wrapped as an empty string object, not a number, because the
			// constructor casts this key to string.
			pdict9 = new NSObject(  "" );
		}
		retval.setObjectforKey( pdict9 , "faildamage" );
		index ++;
		NSObject pdict11 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict11 == null || (typeof(string).IsInstanceOfType(pdict11.GetObject()) && pdict11.GetObject().Equals("")))
		{
			pdict11 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict11 , "s3" );
		index ++;
		
		NSObject pdict12 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict12 == null || (typeof(string).IsInstanceOfType(pdict12.GetObject()) && pdict12.GetObject().Equals("")))
		{
			pdict12 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict12 , "rollbonus" );
		index ++;
		
		
		// target effects
		NSObject pdict13 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict13 == null || (typeof(string).IsInstanceOfType(pdict13.GetObject()) && pdict13.GetObject().Equals("")))
		{
			pdict13 = new NSObject(  "" );
		}
		retval.setObjectforKey( pdict13 , "targeteffect" );
		index ++;
		
		NSObject pdict14 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict14 == null || (typeof(string).IsInstanceOfType(pdict14.GetObject()) && pdict14.GetObject().Equals("")))
		{
			pdict14 = new NSObject(  "" );
		}
		retval.setObjectforKey( pdict14 , "selectedtargeteffect" );
		index ++;
		
		
		NSObject pdict15 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict15 == null || (typeof(string).IsInstanceOfType(pdict15.GetObject()) && pdict15.GetObject().Equals("")))
		{
			pdict15 = new NSObject(  "" );
		}
		retval.setObjectforKey( pdict15 , "successanim" );
		index ++;
		
		NSObject pdict16 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict16 == null || (typeof(string).IsInstanceOfType(pdict16.GetObject()) && pdict16.GetObject().Equals("")))
		{
			pdict16 = new NSObject(  "" );
		}
		retval.setObjectforKey( pdict16 , "failanim" );
		index ++;
		
		// The final column, labelled "RangedAttacks (failure)" in the export, fills frenzy slot
		// f13.
		NSObject pdict17 = (NSObject)sql.objectForKey( NSString.stringWithFormat("p%i",index));
		if ( pdict17 == null || (typeof(string).IsInstanceOfType(pdict17.GetObject()) && pdict17.GetObject().Equals("")))
		{
			pdict17 = NSNumber.numberWithFloat(0);
		}
		retval.setObjectforKey( pdict17 , "f13" );
		index ++;

		return retval; 
	}
	
	
	/// <summary>
	/// Factory passed to the registrar; it builds the talent from a game dictionary such as the one
	/// convertSQLDictionaryToGameDictionary produces.
	/// </summary>
	public static IUnitTalent create( NSMutableDictionary dict )
	{
		return new UnitTalentBerserk (dict );
	}
	public static string getNameStatic()
	{
		return "berserk";
	}
	public override string getNameIUnitTalent()
	{
		return getNameStatic();
	}
	
	/// <summary>
	/// Matches this talent's own name first, then defers to the base class for any other type names
	/// it answers to.
	/// </summary>
	public override bool respondsToIUnitTalent( string typeName)
	{
		if (typeName.Equals(getNameStatic()))
		{
			return true;
		}
		return base.IUnitTalentRespondsToIUnitTalent( typeName );
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	/// <summary>
	/// Only state and remaining duration are written back. The other settings already sit in the
	/// dictionary, and a rolled bonus-attacks value was stored there when it was rolled.
	/// </summary>
	public override void prepareForSave ()
	{
		base.prepareForSave();
		getDictionary().setObjectforKey( NSNumber.numberWithInt((int)m_state), "state");
		getDictionary().setObjectforKey( NSNumber.numberWithInt(m_durationRemaining), "durationremaining");
	}
	/// <summary>
	/// True only for the active state; frenzy and failed both return false.
	/// </summary>
	public bool isBerserk()
	{
		return m_state == eBerserkState.eBerserkActive;
	}
	/// <summary>
	/// A unit restored in the active state gets its status effect back and its attacks remaining
	/// reset to the modified eAttacks property. Other states need no setup.
	/// </summary>
	public override void addToUnit(Unit owner)
	{
		base.addToUnit (owner);
		switch (m_state)
		{
		case eBerserkState.eBerserkActive:
		{
			getOwner().addStatusEffect( this );
			getOwner().setAttacksRemaining(getOwner().getProperty(eCharacterProperty.eAttacks));
		}
		break;
		default:
			break;
		}
	}
	/// <summary>
	/// Rolls and, on a true result (active or frenzy), applies the effect; the talent pops itself
	/// off the owner's state stack whatever the outcome.
	/// </summary>
	public override void onPush()
	{
		base.onPush ();
		//trigger
		if( rollForMechanic() )
		{
			performMechanic ();
		}
		getOwner().popState (this);
	}
	/// <summary>
	/// Handles expiry first and the automatic trigger second. With duration 2, the first player
	/// turn leaves 1 and the second leaves 0, which removes the effect and resets steps and attacks
	/// to the now-unmodified properties. A combat-complete event zeroes the count but skips that
	/// reset because durationchanges stays false.
	/// </summary>
	public override void onDungeonStateChangedTo( string stateName)
	{
		base.onDungeonStateChangedTo(stateName);
		if (m_state == eBerserkState.eBerserkActive  ||
		    m_state == eBerserkState.eBerserkFrenzy )
		{
			bool durationchanges = false;
			if (stateName == DungeonStateCombatComplete.getNameStatic())
			{
				m_durationRemaining = 0;
			}
			else if (stateName == DungeonStatePlayerTurn.getNameStatic())
			{
				m_durationRemaining--;
				durationchanges = true;
			}
			// Leaving combat also removes the effect at once, whatever count remains.
			if( m_durationRemaining == 0 ||!CombatManager.it().getInCombat())
			{
				getOwner().removeStatusEffect( this);
				m_state = eBerserkState.eBerserkIdle;
				if (durationchanges)
				{
					getOwner().setStepsRemaining(getOwner (). getProperty(eCharacterProperty.eMovement)) ;
					getOwner().setAttacksRemaining(getOwner (). getProperty(eCharacterProperty.eAttacks)) ;
				}
			}
		}
		
		// Because expiry above sets the state to idle first, a talent that ends at a player turn
		// can be rolled for again in the same call.
		if ( CombatManager.it().getInCombat()  && m_state == eBerserkState.eBerserkIdle && m_triggerRoll != null )
		{
			if (stateName == DungeonEventSpawnUnits.getNameStatic()|| stateName == DungeonStatePlayerTurn.getNameStatic())
			{
				// The trigger expression is rolled afresh at each spawn or player-turn event, and
				// only an exact result of 1 queues the roll action.
				int roll = DiceMaths.it().getResultFromString( m_triggerRoll, DiceRollMode.eDiceRollResult );
				if ( roll == 1 )
				{
					CATalentRoll action = new CATalentRoll (this );
					// The queued action waits until the choreographer is idle, so the roll does
					// not interrupt running animations.
					action.setWaitUntilIdle(true);
					Choreographer.it().queueChoreographedAction( action);
					
				}
			}
		}
	}
	/// <summary>
	/// Ending the enemy turn clears the per-round attempt flag and returns a failed talent to idle;
	/// until then, a failed roll blocks both triggering paths, since each requires the idle state.
	/// </summary>
	public override void onDungeonStateChangedFrom( string stateName)
	{
		base.onDungeonStateChangedFrom(stateName);
		if (stateName == DungeonStateEnemyTurn.getNameStatic())
		{
			m_attemptedThisTurn = false;
			if ( m_state == eBerserkState.eBerserkFailed)
			{
				m_state = eBerserkState.eBerserkIdle;
			}
			
			
		}
	}
	/// <summary>
	/// Returns true for frenzy (natural 1) or success, and false for a failed roll or when the
	/// owner can't roll. Only an idle, living, placed owner with at least one of attacks, ranged
	/// attacks or movement gets a roll.
	/// </summary>
	public override bool rollForMechanic()
	{
		if ( m_state != eBerserkState.eBerserkIdle ||!getOwner().isAlive() ||!  getOwner().isPlaced()  )
		{
			return false;
		}
		//don't trigger if there are no attacks
		if ( getOwner().getProperty(eCharacterProperty.eAttacks) == 0
		    && getOwner().getProperty(eCharacterProperty.eRangedAttacks) == 0
		    && getOwner().getProperty(eCharacterProperty.eMovement) == 0)
		{
			return false;
		}
		int roll = Dungeon.it().rollD6();
		NSMutableDictionary dict = GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder );
		
		// If the blackboard's "previous_power_phase_roll" is 0, a natural 1 is bumped to 2, so
		// frenzy cannot occur in that case.
		int prevroll = dict.objectForKey("previous_power_phase_roll").intValue();
		if ( roll == 1 && prevroll == 0)
		{
			roll ++;
		}
		int modResult = roll;
		switch ( modResult)
		{
		case 1:
		{
			//frenzy
			if ( m_failureAnimation != null)
			{
				getOwner().requestAnimation( m_failureAnimation, false, 1.0f);
			}
			setStatusEffectType(eStatusEffectType.eStatusEffectNegative);
			m_state = eBerserkState.eBerserkFrenzy;
			return true;
		}
		default:
		{
			//berserk!
			if ( roll != 6)
			{
				
				if ( m_includeKillsInRoll)
				{
					roll += CombatManager.it().getKillCountForUnit( getOwner() );
				}
				roll += m_rollBonus;
				if ( roll < 6)
				{
					//failed
					if ( getTargetEffectName() != null)
					{
						CombatTextManager.it().triggerCombatTextUp( getOwner().getTransform().GetColumn( 3), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_FAILED") );
					}
					// The failed state is kept until the enemy turn ends, blocking further
					// attempts.
					m_state = eBerserkState.eBerserkFailed;
					return false;
				}
			}
			if ( m_successAnimation != null)
			{
				getOwner().requestAnimation( m_successAnimation, false, 1.0f);
			}
			setStatusEffectType(eStatusEffectType.eStatusEffectPositive);
			m_state = eBerserkState.eBerserkActive;
			// The bonus is rolled per owner and replaces the active attacks modifier. It is also
			// written to the dictionary under that slot's "s" key so that a save and reload keeps
			// the rolled value.
			if ( m_bonusAttacks.Length > 0)
			{
				//overwrite the modifier
				m_successStatModifiers[ (int)eCharacterProperty.eAttacks] = DiceMaths.it().getResultFromStringForUnit(getOwner(), m_bonusAttacks, DiceRollMode.eDiceRollResult );
				getDictionary().setObjectforKey(  NSNumber.numberWithInt(m_successStatModifiers[ (int)eCharacterProperty.eAttacks ]), 
				                               NSString.stringWithFormat("s%i",(int)eCharacterProperty.eAttacks));
			}
			return true;
		}
		}
	}
	/// <summary>
	/// Reads the owner's properties before adding the status effect, then again after, when
	/// getPropertyModifier already affects them. Each remaining pool is then set to the new total
	/// minus what was already used. For example, movement 4 with 3 steps left and a frenzy modifier
	/// of -2 gives 2 - (4 - 3) = 1 step.
	/// </summary>
	public override void performMechanic()
	{

		m_attemptedThisTurn = true;
		int ownerMp = getOwner().getProperty(eCharacterProperty.eMovement);
		int ownerA = getOwner().getProperty(eCharacterProperty.eAttacks);
		int ownerRa = getOwner().getProperty(eCharacterProperty.eRangedAttacks);
		int ownerAttacksRemaining = getOwner().getAttacksRemaining();
		getOwner().addStatusEffect(this);
		
		
		int mpused  = getOwner().getStepsRemaining() ;
		int newMp = getOwner().getProperty(eCharacterProperty.eMovement) ;
		
		getOwner().setStepsRemaining( newMp - (ownerMp- mpused ) );
		
		
		// Same rescale for melee attacks: 1 attack unused plus a +2 success modifier gives 3 - (1
		// - 1) = 3 attacks remaining.
		int attacksused  = ownerAttacksRemaining  ;
		int newA= getOwner().getProperty(eCharacterProperty.eAttacks);
		int attacksRemaining = newA - (ownerA - attacksused );
		getOwner().setAttacksRemaining (attacksRemaining);
		
		int rangedAttacksUsed = getOwner().getRangedAttacksRemaining();
		int rangedAttacksTotal = getOwner().getProperty(eCharacterProperty.eRangedAttacks);
		rangedAttacksTotal -= (ownerRa - rangedAttacksUsed);
		// Only the ranged pool is clamped at zero; the movement and melee results are set as
		// computed.
		if(rangedAttacksTotal < 0)
			rangedAttacksTotal = 0;
		getOwner().setRangedAttacksRemaining(rangedAttacksTotal);
		
		switch ( m_state)
		{
		case eBerserkState.eBerserkActive:
		{
			// Active lasts the configured duration, which may be -1 and so last until combat ends.
			m_durationRemaining = m_duration;
			CombatTextManager.it().triggerCombatTextUp( getOwner().getTransform().GetColumn( 3), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName() );
			OverlayPowerPhase overlay = (OverlayPowerPhase)OverlayManager.it().getComponent(OverlayComponentType.eOverlayPowerPhase);
			overlay.showNotificationForBerserk( this );
			break;
		}
		case eBerserkState.eBerserkFrenzy:
		{
			// Frenzy always ends at the next player-turn tick.
			m_durationRemaining = 1;
			
			CombatTextManager.it().triggerCombatTextUp( getOwner().getTransform().GetColumn( 3), 1.0f, UIColor.whiteColor, 1.0f,getDisplayName() );
			OverlayPowerPhase overlay = (OverlayPowerPhase)OverlayManager.it().getComponent(OverlayComponentType.eOverlayPowerPhase);
			overlay.showNotificationForBerserk( this );
			//do a bit of damage
			int amin = 0;
			int amax = 0;
			// The damage bounds are read first, and damage is dealt only when the minimum is
			// non-zero. Each adjacent friendly unit with wounds then takes its own separate roll
			// of the same expression.
			DiceMaths.it().getResultBoundsFromString( this.m_failureDamage,ref  amin , ref  amax);
			if ( amin != 0 )
			{
				UnitList adjunits = new UnitList();
				getOwner().getListOfAdjacentUnits(adjunits);
				ePlayerType ownerType = getOwner().getPlayerType();
				foreach(Unit it in adjunits)
				{
					if( GlobalMembersBoardColourAsset.areFriends(it.getPlayerType(),ownerType)) //hate friends only, yuck
					{
						UnitTalentGetHit targetGetHit = it.getGetHitTalent();
						if ( targetGetHit == null || targetGetHit.getWounds() == 0)
							continue;
						targetGetHit.takeDamage(DiceMaths.it().getResultFromStringForUnit(getOwner(), this.m_failureDamage, DiceRollMode.eDiceRollResult ), getOwner().getPosition(), true);
						if ( !it.isAlive() )
						{
							// Fires an achievement event for each friendly unit that frenzy damage
							// leaves dead.
							AchievementManager.it().eventTriggered(eAchievementEvent.eSpecialFriendlyKillByBerserk, 0 );
						}
						
					}
				}
			}
			break;
		}
		default:
			break;
		}
		
		
		// The base class runs only after the state-specific effects have been applied.
		base.performMechanic();
	}
	/// <summary>
	/// Manual triggering needs combat, the idle state, no attempt yet this round, and a non-zero
	/// attacks property with no attacks spent. For example, 2 attacks with 1 remaining returns
	/// false.
	/// </summary>
	public override bool canBeTriggered()
	{
		if ( ! CombatManager.it().getInCombat()  )
		{
			return false;
		}
		if ( m_state != eBerserkState.eBerserkIdle )
		{
			return false;
		}
		if ( m_attemptedThisTurn )
		{
			return false;
		}
		int attacks = getOwner().getProperty(eCharacterProperty.eAttacks);
		if (attacks == 0 || attacks != getOwner().getAttacksRemaining() )
		{
			return false;
		}
		return base.canBeTriggered();
	}
	
	/// <summary>
	/// Idle and failed states contribute 0. The property's integer value must lie between 0 and 16
	/// to index the 17-slot tables.
	/// </summary>
	public override int getPropertyModifier( eCharacterProperty property)
	{
		switch ( m_state)
		{
		case eBerserkState.eBerserkActive:
			return m_successStatModifiers[ ((int)property) ]; 
		case eBerserkState.eBerserkFrenzy:
			return m_failureStatModifiers[ ((int)property) ];
		default:
			break;
		}
		return 0; 
	}
	public eBerserkState getState()
	{
		return m_state;
	}
	/// <summary>
	/// Only the owner is a valid target, matching the self-targeting type set in the constructor.
	/// </summary>
	protected override bool isValidTarget( Unit target)
	{
		return target == getOwner();
	}
	
}
