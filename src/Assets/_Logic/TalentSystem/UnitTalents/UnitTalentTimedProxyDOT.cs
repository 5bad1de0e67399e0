/*
 * Implements a timed proxy talent that adds damage and duration bonuses taken from the owner's
 * other talents. Each time performMechanic runs, it looks up the owner's talents by two configured
 * type names, sums their values into a damage bonus and a turn bonus, and then runs the inherited
 * timed-proxy mechanic. Afterwards it can trigger a temporary effect on the target. If the proxied
 * talent is a UnitTalentDamageOnEvent, that talent receives the damage bonus and the caster's
 * warrior type. The static registrar exposes creation, an editor parameter description and an
 * SQL-row import for the type name "timed_proxy_dot". prepareForSave writes the two computed
 * bonuses back so the constructor can restore them.
 */
using System;
using ExtensionMethods;

public class UnitTalentTimedProxyDOT : UnitTalentTimedProxy
{
	protected string m_damageModifierName;
	protected string m_durationModifierName;
	protected string m_effectOnTarget;

	protected int m_damageModifierValue;
	protected int m_turnModifierValue;

	/// <summary>
	/// Builds the talent from a game dictionary, normally one produced by
	/// convertSQLDictionaryToGameDictionary and later updated by prepareForSave.
	/// </summary>
	public UnitTalentTimedProxyDOT ( NSMutableDictionary dictionary ) : base ( dictionary )
	{	
		// These two bonuses are the sums stored by prepareForSave. A reloaded talent therefore
		// reports its last computed bonuses until performMechanic recomputes them from the owner's
		// current talents.
		m_damageModifierValue = dictionary.objectForKey("damage_modifier_value").intValue();
		m_turnModifierValue = dictionary.objectForKey("turn_modifier_value").intValue();

		m_effectOnTarget = null;
		// These are talent type names, not numbers. performMechanic passes them to getTalentList
		// to find the owner's modifier talents. The import fills them from columns p5 and p6.
		m_damageModifierName = (string) dictionary.objectForKey("damage_modifier");
		m_durationModifierName = (string) dictionary.objectForKey("duration_modifier");

		// When "effect_on_hit" is absent, m_effectOnTarget stays null and performMechanic triggers
		// no temporary effect.
		string effect = (string) dictionary.objectForKey("effect_on_hit");
		if ( effect != null )
		{
			m_effectOnTarget = effect;
		}		
	}

	/// <summary>
	/// Constructing this static field hands IUnitTalentRegistrar the type name "timed_proxy_dot"
	/// with the create, editor-export and SQL-import functions. Nothing in this class reads the
	/// field afterwards.
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( getNameStatic(),  
	                                                                            new IUnitTalentCreationFunction( create ) ,
	                                                                            new EditorExportFunction( getEditorExportDictionary ) ,
	                                                                            new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );

	/// <summary>
	/// Describes the editor parameters for this talent. The top-level dictionary holds "name", a
	/// "required" dictionary of 20 parameter entries and an empty "optional" dictionary.
	/// </summary>
	public static new NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary exportDictionary = new NSMutableDictionary();

		//main level
		exportDictionary.setObjectforKey(  getNameStatic(), "name");
		
		// Each entry gets the current i both as its key and as its "pindex", then i advances.
		// Entries therefore run 0..19 in the same order that convertSQLDictionaryToGameDictionary
		// reads columns p1..p20.
		int i = 0;  //global index counter
		
		NSMutableDictionary requiredDictionary = new NSMutableDictionary();
		

		// params [textarea]
		NSMutableDictionary p1_params = new NSMutableDictionary();
		p1_params.setObjectforKey( "Talent ID" ,  "name");
		p1_params.setObjectforKey( "Talent to give" , "tooltip");
		// Every entry carries an eEditorSQLCodes value as its "type". The plain-field entries use
		// NONE, while the effect, animation, modifier-name, sound and effect-on-hit entries use
		// BUFF_STACKED_EFFECT.
		p1_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p1_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p1_params.setObjectforKey( "" ,  "sql" );
		
		// Keys are the decimal string of the index, so this first entry is stored under "0".
		requiredDictionary.setObjectforKey( p1_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		// target effect
		NSMutableDictionary p2_params = new NSMutableDictionary();
		p2_params.setObjectforKey( "Target effect" , "name" );
		p2_params.setObjectforKey( "" , "tooltip" );
		p2_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
		p2_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p2_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p2_params , NSNumber.numberWithInt( i ).stringValue() );
		i++;

		NSMutableDictionary p_selectedTargetEffect = new NSMutableDictionary();
		p_selectedTargetEffect.setObjectforKey( "Selected target effect" , "name" );
		p_selectedTargetEffect.setObjectforKey( "" , "tooltip" );
		p_selectedTargetEffect.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
		p_selectedTargetEffect.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p_selectedTargetEffect.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p_selectedTargetEffect , NSNumber.numberWithInt( i ).stringValue() );
		i++;

		NSMutableDictionary p3_params = new NSMutableDictionary();
		p3_params.setObjectforKey( "Animation" , "name" );
		p3_params.setObjectforKey( "" , "tooltip" );
		p3_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
		p3_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p3_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p3_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		NSMutableDictionary p4_params = new NSMutableDictionary();
		// The value entered here is a talent type name. The import stores it under
		// "damage_modifier", which the constructor reads into m_damageModifierName.
		p4_params.setObjectforKey( "Damage Value Modifier" , "name" );
		p4_params.setObjectforKey( "Name of the value that modifiers damage." , "tooltip" );
		p4_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
		p4_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p4_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p4_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		NSMutableDictionary p5_params = new NSMutableDictionary();
		p5_params.setObjectforKey( "Duration Value Modifier" , "name" );
		p5_params.setObjectforKey( "Name of the value that modifiers duration" , "tooltip" );
		p5_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
		p5_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p5_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p5_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		// maxdistance [textarea]
		NSMutableDictionary p6_params = new NSMutableDictionary();
		p6_params.setObjectforKey( "Max Distance" , "name" );
		p6_params.setObjectforKey( "1 (se,f)" , "tooltip" );
		p6_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p6_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p6_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p6_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// requirelos [textarea]
		NSMutableDictionary p7_params = new NSMutableDictionary();
		p7_params.setObjectforKey( "Requires LoS" , "name" );
		p7_params.setObjectforKey( "0 or 1" , "tooltip" );
		p7_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p7_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p7_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p7_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// moving [textarea]
		NSMutableDictionary p8_params = new NSMutableDictionary();
		p8_params.setObjectforKey( "Allowed/moving" , "name" );
		p8_params.setObjectforKey( "Is the skill allowed after you move?" , "tooltip" );
		p8_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p8_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p8_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p8_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// attacking [textarea]
		NSMutableDictionary p9_params = new NSMutableDictionary();
		p9_params.setObjectforKey( "Allowed/attacking" , "name" );
		p9_params.setObjectforKey( "Is the skill allowed after you attack?" , "tooltip" );
		p9_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p9_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p9_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p9_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// shooting [textarea]
		NSMutableDictionary p10_params = new NSMutableDictionary();
		p10_params.setObjectforKey( "Allowed/shooting" , "name" );
		p10_params.setObjectforKey( "Is the skill allowed after you shoot?" , "tooltip" );
		p10_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p10_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p10_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p10_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		// onfriends [textarea]
		NSMutableDictionary p11_params = new NSMutableDictionary();
		p11_params.setObjectforKey( "Castable/friends" , "name" );
		p11_params.setObjectforKey( "0 or 1" , "tooltip" );
		p11_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p11_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p11_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p11_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// onenemies [textarea]
		NSMutableDictionary p12_params = new NSMutableDictionary();
		p12_params.setObjectforKey( "Castable/enemies" , "name" );
		p12_params.setObjectforKey( "0 or 1" , "tooltip" );
		p12_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p12_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p12_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p12_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// targetneedsattacks [textarea]
		NSMutableDictionary p13_params = new NSMutableDictionary();
		p13_params.setObjectforKey( "Requires attacks" , "name" );
		p13_params.setObjectforKey( "0 or 1 - does the target need to have multiple attacks remaining" , "tooltip" );
		p13_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p13_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p13_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p13_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// casterneedssafety [textarea]
		NSMutableDictionary p14_params = new NSMutableDictionary();
		p14_params.setObjectforKey( "Requires safety" , "name" );
		p14_params.setObjectforKey( "ie no enemies in the caster's room" , "tooltip" );
		p14_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p14_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p14_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p14_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;
		

		// targetcasters [textarea]
		NSMutableDictionary p15_params = new NSMutableDictionary();
		p15_params.setObjectforKey( "Only target casters" , "name" );
		p15_params.setObjectforKey( "" , "tooltip" );
		p15_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p15_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p15_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p15_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		// soundeffectname
		NSMutableDictionary p16_params = new NSMutableDictionary();
		p16_params.setObjectforKey( "Sound Effect Name" , "name" );
		p16_params.setObjectforKey( "" , "tooltip" );
		p16_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
		p16_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p16_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p16_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		NSMutableDictionary p17_params = new NSMutableDictionary();
		// The import stores this as "no_of_turns". getNumberOfTurns adds the turn bonus to
		// m_numberOfTurns rather than replacing it.
		p17_params.setObjectforKey( "Number of Turns" , "name" );
		p17_params.setObjectforKey( "" , "tooltip" );
		p17_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE  ) , "type" );
		p17_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p17_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p17_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		NSMutableDictionary p18_params = new NSMutableDictionary();
		p18_params.setObjectforKey( "Counts as Attack" , "name" );
		p18_params.setObjectforKey( "Does this count as an attack" , "tooltip" );
		p18_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.NONE ) , "type" );
		p18_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p18_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p18_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		// This is the last required entry, at index 19, and the import maps it to "effect_on_hit".
		NSMutableDictionary p19_params = new NSMutableDictionary();
		p19_params.setObjectforKey( "Effect on hit" , "name" );
		p19_params.setObjectforKey( "" , "tooltip" );
		p19_params.setObjectforKey( NSNumber.numberWithInt( (int)TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT  ) , "type" );
		p19_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
		p19_params.setObjectforKey( "" ,  "sql" );
		
		requiredDictionary.setObjectforKey( p19_params , NSNumber.numberWithInt( i ).stringValue() );
		i ++;

		// The whole required set is attached under "required". No optional parameters exist for
		// this talent, so "optional" stays empty.
		exportDictionary.setObjectforKey( requiredDictionary, "required" );
		
		// Optional params as needed
		NSMutableDictionary optionalDictionary = new NSMutableDictionary();
		
		exportDictionary.setObjectforKey( optionalDictionary, "optional" );
		
		return exportDictionary;
	}

	/// <summary>
	/// Turns one editor SQL row into a game dictionary. It copies "id" and the type column named by
	/// typeIdentifier, then maps columns p1..p20 in a fixed order onto game keys.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier , NSMutableDictionary sql )
	{
		NSMutableDictionary game = new NSMutableDictionary();

		object id = sql.objectForKey("id");

		// A missing id or type column simply leaves that key out of the result.
		if (  id != null ) 
		{
			game.setObjectforKey( id , "id");
		}

		object talentType = sql.objectForKey( typeIdentifier );


		
		if ( talentType != null )
		{
			game.setObjectforKey( talentType , "type" );
		}

		// The index starts at 1 because the columns are named p1, p2 and so on. Editor index 0 is
		// read as p1, so each pindex n lands in column p(n+1).
		int index = 1;

		// The string "p%i" with index 1 gives the column "p1", holding the proxied talent id,
		// which is stored as "proxyid".
		NSObject p1 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p1 != null )
		{
			game.setObjectforKey( p1 , "proxyid" );
		}	
		index++;
		
		NSObject p2 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p2 != null )
		{
			game.setObjectforKey( p2 , "targeteffect" );
		}	
		index++;
		
		NSObject p3 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p3 != null )
		{
			game.setObjectforKey( p3 , "selectedtargeteffect" );
		}	
		index++;
		
		NSObject p4 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p4 != null )
		{
			game.setObjectforKey( p4 , "animation" );
		}	
		index++;
		
		// Columns p5 and p6 carry the damage and duration modifier names. They are stored under
		// the keys the constructor reads.
		NSObject p5 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p5 != null )
		{
			game.setObjectforKey( p5 , "damage_modifier" );
		}	
		index++;
		
		NSObject p6 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p6 != null )
		{
			game.setObjectforKey( p6 , "duration_modifier" );
		}	
		index++;
		
		NSObject p7 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p7 != null )
		{
			game.setObjectforKey( p7 , "maxdistance" );
		}	
		index++;
		

		NSObject p8 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p8 != null )
		{
			game.setObjectforKey( p8 , "requirelos" );
		}	
		index++;
		

		NSObject p9 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p9 != null )
		{
			game.setObjectforKey( p9 , "moving" );
		}	
		index++;
		

		NSObject p10 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p10 != null )
		{
			game.setObjectforKey( p10 , "attacking" );
		}	
		index++;
		

		NSObject p11 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p11 != null )
		{
			game.setObjectforKey( p11 , "shooting" );
		}	
		index++;

		NSObject p12 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p12 != null )
		{
			game.setObjectforKey( p12 , "onfriends" );
		}	
		index++;
		

		NSObject p13 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p13 != null )
		{
			game.setObjectforKey( p13 , "onenemies" );
		}	
		index++;
		

		NSObject p14 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p14 != null )
		{
			game.setObjectforKey( p14 , "targetneedsattacks" );
		}	
		index++;
		

		NSObject p15 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p15 != null )
		{
			game.setObjectforKey( p15 , "casterneedssafety" );
		}	
		index++;
		

		NSObject p16 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p16 != null )
		{
			game.setObjectforKey( p16 , "targetcasters" );
		}	
		index++;
		
		// The order from here on must match the export list exactly. Swapping two blocks would
		// store, for example, the sound name under "no_of_turns".
		NSObject p17 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p17 != null )
		{
			game.setObjectforKey( p17 , "soundeffectname" );
		}	
		index++;

		NSObject p18 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p18 != null )
		{
			game.setObjectforKey( p18 , "no_of_turns" );
		}	
		index++;

		NSObject p19 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p19 != null )
		{
			game.setObjectforKey( p19 , "counts_as_attack" );
		}
		index++;

		// Column p20 becomes "effect_on_hit", the key the constructor reads for m_effectOnTarget.
		NSObject p20 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
		if ( p20 != null )
		{
			game.setObjectforKey( p20 , "effect_on_hit" );
		}	
		index++;


		// Absent columns leave their keys unset, and no default values are written.
		return game;
	}
	
	/// <summary>
	/// This is the creation function handed to the registrar. It forwards the dictionary to the
	/// constructor.
	/// </summary>
	public new static IUnitTalent create( NSMutableDictionary dict ) 
	{
		return new UnitTalentTimedProxyDOT( dict );
	}	

	public new static string getNameStatic()
	{
		return "timed_proxy_dot";
	}

	/// <summary>
	/// Reports the base UnitTalentTimedProxy name, not "timed_proxy_dot". Code that compares
	/// getNameIUnitTalent results will treat this talent under the base name, while
	/// respondsToIUnitTalent still accepts the DOT name.
	/// </summary>
	public override string getNameIUnitTalent()
	{
		return UnitTalentTimedProxy.getNameStatic();
	}

	/// <summary>
	/// Accepts "timed_proxy_dot" directly. Any other name is passed to
	/// IUnitTalentRespondsToIUnitTalent.
	/// </summary>
	public override bool respondsToIUnitTalent( string typeName )
	{
		if ( typeName.Equals( UnitTalentTimedProxyDOT.getNameStatic() ) )
		{
			return true;
		}
		return IUnitTalentRespondsToIUnitTalent( typeName );
	}

	public override void Dispose()
	{
		base.Dispose ();
	}

	/// <summary>
	/// Lets the base class write its own state first. It then adds the two computed bonuses under
	/// the keys the constructor reads back.
	/// </summary>
	public override void prepareForSave()
	{
		base.prepareForSave ();
		getDictionary().setObjectforKey( NSNumber.numberWithInt( m_damageModifierValue ), "damage_modifier_value" );
		getDictionary().setObjectforKey( NSNumber.numberWithInt( m_turnModifierValue ), "turn_modifier_value" );
	}

	/// <summary>
	/// Returns the damage bonus from the most recent performMechanic, or the saved value if
	/// performMechanic has not run since loading.
	/// </summary>
	public int getDamageModifierValue()
	{
		return m_damageModifierValue;
	}

	/// <summary>
	/// The sums are computed before base.performMechanic, so anything that runs during the base
	/// mechanic and calls getNumberOfTurns sees the new turn bonus. The damage bonus reaches the
	/// proxied talent only after the base call returns.
	/// </summary>
	public override void performMechanic()
	{
		UnitTalentList durationTalents = new UnitTalentList();
		getOwner().getTalentList( m_durationModifierName , durationTalents );

		// Resetting to zero makes each call a fresh sum instead of adding to the previous result.
		m_turnModifierValue = 0;

		foreach ( IUnitTalent durationTalent in durationTalents )
		{
			// Every talent found under the modifier name must be a UnitTalentWithValue, or the
			// cast throws. Each float is truncated to int before adding, so two talents of 1.5
			// give 1 + 1 = 2, not 3.
			UnitTalentWithValue value = (UnitTalentWithValue) durationTalent;
			m_turnModifierValue += (int) value.getValue();
		}

		UnitTalentList damageTalents = new UnitTalentList();
		getOwner().getTalentList( m_damageModifierName , damageTalents );
		
		// The damage bonus is rebuilt the same way from the talents named by m_damageModifierName.
		// An owner with no such talents gets 0.
		m_damageModifierValue = 0;
		
		foreach ( IUnitTalent damageTalent in damageTalents )
		{
			UnitTalentWithValue value = (UnitTalentWithValue) damageTalent;
			m_damageModifierValue += (int) value.getValue();
		}

		base.performMechanic ();

		// The temporary effect is triggered after the base mechanic, using whatever getTarget
		// returns at that point.
		if ( m_effectOnTarget != null )
		{
			EffectManager.it().triggerTemporaryEffect( m_effectOnTarget, getTarget() ); 
		}

		if ( m_proxiedTalent != null )
		{
			// Strings compare by value with == in C#. The match depends on the proxied talent's
			// getNameIUnitTalent returning exactly UnitTalentDamageOnEvent's static name.
			if ( m_proxiedTalent.getNameIUnitTalent() == UnitTalentDamageOnEvent.getNameStatic () )
			{
				UnitTalentDamageOnEvent damageTalent = (UnitTalentDamageOnEvent) m_proxiedTalent;
				damageTalent.setDamageModifer( m_damageModifierValue );
				
			    // The caster warrior type is passed only when the owner has metadata. With null
			    // metadata the damage talent keeps whatever warrior type it already had.
			    UnitMetadata metadata = getOwner().getMetadata();

		        if ( metadata != null )
		        {
		            damageTalent.setCasterWarriorType( metadata.getWarriorTypeID() );
		        }

			}
		}


	}

	/// <summary>
	/// The base turn count plus the summed duration bonus. With m_numberOfTurns 3 and duration
	/// talents worth 2, the talent lasts 5 turns, and negative bonus values shorten it.
	/// </summary>
	protected override int getNumberOfTurns()
	{
		return m_numberOfTurns + m_turnModifierValue;
	}

}
