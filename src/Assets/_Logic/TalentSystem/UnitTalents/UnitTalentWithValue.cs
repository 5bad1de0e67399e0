/*
 * Implements a general talent that carries one float value, registered under many type names. Each
 * name shares the same create and import functions, and only "firstattack" also exposes an editor
 * export. The constructor takes the responder name from "type", the value from "value" and the
 * status-effect kind from "statustype", and precomputes flags for a few special responder names.
 * respondsToIUnitTalent matches that responder name, so lookups by type name, such as the modifier
 * lookup in UnitTalentTimedProxyDOT, find these talents and read their value. Adding the talent to
 * a unit also registers it as a status effect, and removing it unregisters it. prepareForSave
 * writes the current value back so setValue changes persist.
 */
using System;
using ExtensionMethods;

public class UnitTalentWithValue : IUnitTalent
{
		/// <summary>
		/// Holds the specific type name this instance answers to, such as "poison" or
		/// "burn_damage". It is set once in the constructor and never changed.
		/// </summary>
		private string m_responderName;
		/// <summary>
		/// Holds the talent's number. getValue and setValue share it, and prepareForSave persists
		/// it as "value".
		/// </summary>
		private float m_value;
		/// <summary>
		/// The flags are derived once from m_responderName in the constructor. Because the name
		/// never changes afterwards, they always agree with it.
		/// </summary>
		private bool m_isHeartseeker;
		private bool m_isAlterPowerRoll;
		private bool m_isAlterPowerCost;
		private bool m_isAlterBurnDamage;
		private bool m_isAlterBurnDuration;
		
		/// <summary>
		/// The dictionary must contain a "type" string, since the flag checks below call Equals on
		/// it. A missing type would throw there.
		/// </summary>
		public UnitTalentWithValue( NSMutableDictionary dict ) : base ( dict )
		{	
		m_responderName = (string) dict.objectForKey( "type" );
		m_value = dict.objectForKey("value").floatValue();
		
		// Takes the numeric code and casts it to eStatusEffectType. The editor tooltip lists 0 =
		// None, 1 = Pos, 2 = Neg and 3 = Magic, and the import writes 0 when the column is missing
		// or empty.
		int statusType = dict.objectForKey("statustype").intValue();
		setStatusEffectType( (eStatusEffectType) statusType );
		
		// Each flag is an exact, case-sensitive match. "burn_damage" sets m_isAlterBurnDamage and
		// "burn_duration" sets m_isAlterBurnDuration.
		m_isHeartseeker = m_responderName.Equals ( "heartseeker" );
		m_isAlterPowerRoll = m_responderName.Equals ( "alter_power_roll" );
		m_isAlterPowerCost = m_responderName.Equals ( "alter_power_cost" );
		m_isAlterBurnDamage = m_responderName.Equals ( "burn_damage" );
		m_isAlterBurnDuration = m_responderName.Equals ( "burn_duration" );
		}
		
		/// <summary>
		/// Each registrar binds one type name to the same create and import functions. All of them
		/// build the same class and differ only in the responder name the imported "type" carries.
		/// </summary>
		private static IUnitTalentRegistrar s_valueRegistrar = new IUnitTalentRegistrar( "value", 
			                                                                                    new IUnitTalentCreationFunction( create ) , 
			                                                                                    null ,
		                                                                                    new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                   );
	    
		/// <summary>
		/// This is the one registrar here with an editor export function. The exported description
		/// still names itself "value", because getEditorExportDictionary uses getNameStatic.
		/// </summary>
		private static IUnitTalentRegistrar s_firstAttackRegistrar = new IUnitTalentRegistrar( "firstattack", 
		                                                                                    new IUnitTalentCreationFunction( create ) , 
		                                                                                    new EditorExportFunction( getEditorExportDictionary ) ,
		                                                                                    new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                   );
		
		private static IUnitTalentRegistrar s_knockedDownRegistrar = new IUnitTalentRegistrar( "knocked_down", 
		                                                                                    new IUnitTalentCreationFunction( create ) , 
		                                                                                    null ,
		                                                                                    new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                   );
		
		private static IUnitTalentRegistrar s_endureRegistrar = new IUnitTalentRegistrar( "endure", 
		                                                                                        new IUnitTalentCreationFunction( create ) , 
		                                                                                        null ,
		                                                                                        new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                        );
		
		private static IUnitTalentRegistrar s_nullifyAttackerStrengthRegistrar = new IUnitTalentRegistrar( "nullify_attacker_strength", 
		                                                                                                    new IUnitTalentCreationFunction( create ) , 
		                                                                                                    null ,
		                                                                                                    new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                                    );
		
		private static IUnitTalentRegistrar s_heartseekerRegistrar = new IUnitTalentRegistrar( "heartseeker", 
		                                                                                                  new IUnitTalentCreationFunction( create ) , 
		                                                                                                  null ,
		                                                                                                  new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                                  );
		
		private static IUnitTalentRegistrar s_poisonRegistrar = new IUnitTalentRegistrar( "poison", 
		                                                                                  new IUnitTalentCreationFunction( create ) , 
		                                                                                  null ,
		                                                                                  new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                  );
		
		private static IUnitTalentRegistrar s_poisonEffectRegistrar = new IUnitTalentRegistrar( "poisoned", 
		                                                                                  new IUnitTalentCreationFunction( create ) , 
		                                                                                  null ,
		                                                                                  new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                  );
		
		private static IUnitTalentRegistrar s_weakenedEffectRegistrar = new IUnitTalentRegistrar( "weakened", 
		                                                                                        new IUnitTalentCreationFunction( create ) , 
		                                                                                        null ,
		                                                                                        new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                        );

		private static IUnitTalentRegistrar s_alterPowerRollEffectRegistrar = new IUnitTalentRegistrar( "alter_power_roll", 
		                                                                                          new IUnitTalentCreationFunction( create ) , 
		                                                                                          null ,
		                                                                                          new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                          );
		
		private static IUnitTalentRegistrar s_alterPowerCostEffectRegistrar = new IUnitTalentRegistrar( "alter_power_cost", 
		                                                                                                  new IUnitTalentCreationFunction( create ) , 
		                                                                                                  null ,
		                                                                                                  new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                                  );
		
		private static IUnitTalentRegistrar s_switchToHitPropertyRegistrar = new IUnitTalentRegistrar( "switch_to_hit_property", 
		                                                                                                 new IUnitTalentCreationFunction( create ) , 
		                                                                                                 null ,
		                                                                                                 new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                                 );
		
		private static IUnitTalentRegistrar s_immuneToPoisonRegistrar = new IUnitTalentRegistrar( "immune_to_poison", 
		                                                                                        new IUnitTalentCreationFunction( create ) , 
		                                                                                        null ,
		                                                                                        new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                        );
		
		private static IUnitTalentRegistrar s_shootAndMoveRegistrar = new IUnitTalentRegistrar( "shoot_and_move", 
		                                                                                        new IUnitTalentCreationFunction( create ) , 
		                                                                                        null ,
		                                                                                        new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                        );
		
		private static IUnitTalentRegistrar s_attackAndMoveRegistrar = new IUnitTalentRegistrar( "attack_and_move", 
		                                                                                       new IUnitTalentCreationFunction( create ) , 
		                                                                                       null ,
		                                                                                       new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                       );
		
		private static IUnitTalentRegistrar s_burnDamageRegistrar = new IUnitTalentRegistrar( "burn_damage", 
		                                                                                      new IUnitTalentCreationFunction( create ) , 
		                                                                                      null ,
		                                                                                      new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                      );
		
		private static IUnitTalentRegistrar s_burnDurationRegistrar = new IUnitTalentRegistrar( "burn_duration", 
		                                                                                    new IUnitTalentCreationFunction( create ) , 
		                                                                                    null ,
		                                                                                    new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                    );
		
		private static IUnitTalentRegistrar s_trainingCostReductionRegistrar = new IUnitTalentRegistrar( "training_cost_reduction", 
		                                                                                        new IUnitTalentCreationFunction( create ) , 
		                                                                                        null ,
		                                                                                        new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                        );
		
		private static IUnitTalentRegistrar s_deathByCriticalHit = new IUnitTalentRegistrar( "death_by_crit", 
		                                                                                          new IUnitTalentCreationFunction( create ) , 
		                                                                                          null ,
		                                                                                          new EditorImportFunction( convertSQLDictionaryToGameDictionary )
		                                                                                          );
		

		/// <summary>
		/// This is the creation function shared by every registrar above. It forwards the
		/// dictionary to the constructor.
		/// </summary>
		public static IUnitTalent create( NSMutableDictionary dict ) 
		{
			IUnitTalent pt = new UnitTalentWithValue( dict );
			return pt;
		}

		/// <summary>
		/// Describes one required parameter, the talent type, and two optional ones, the initial
		/// value and the status type.
		/// </summary>
		public static new NSDictionary getEditorExportDictionary()
		{
			NSMutableDictionary exportDictionary = new NSMutableDictionary();
			
			//main level
			exportDictionary.setObjectforKey(  getNameStatic(), "name");
			
			// The counter runs across both the required and optional dictionaries, giving indices
			// 0, 1 and 2. These line up with the columns p1, p2 and p3 that the import reads.
			int i = 0;  //global index counter
			
			NSMutableDictionary requiredDictionary = new NSMutableDictionary();
			
			
			// talent type
			NSMutableDictionary p1_params = new NSMutableDictionary();
			p1_params.setObjectforKey( "Talent type" ,  "name");
			p1_params.setObjectforKey( "" , "tooltip" );
			// The talent type field is the only one marked BUFF_STACKED_EFFECT. The initial value
			// uses TEXT and the status type uses NONE.
			p1_params.setObjectforKey( NSNumber.numberWithInt( (int) TalentUtil.eEditorSQLCodes.BUFF_STACKED_EFFECT ) , "type" );
			p1_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
			p1_params.setObjectforKey( "" ,  "sql" );
			
			requiredDictionary.setObjectforKey( p1_params , NSNumber.numberWithInt( i ).stringValue() );
			i ++;

			
			exportDictionary.setObjectforKey( requiredDictionary, "required" );
			
			// Optional params as needed
			NSMutableDictionary optionalDictionary = new NSMutableDictionary();


			// initial value

			NSMutableDictionary p2_params = new NSMutableDictionary();
			p2_params.setObjectforKey( "Initial value" ,  "name");
			p2_params.setObjectforKey( "" , "tooltip" );
			p2_params.setObjectforKey( NSNumber.numberWithInt( (int) TalentUtil.eEditorSQLCodes.TEXT ) , "type" );
			p2_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
			p2_params.setObjectforKey( "" ,  "sql" );
			
			// Optional entries are still keyed by the continuing counter, so this one is stored
			// under "1", not "0".
			optionalDictionary.setObjectforKey( p2_params , NSNumber.numberWithInt( i ).stringValue() );
			i ++;


			// status effect type
			
			NSMutableDictionary p3_params = new NSMutableDictionary();
			p3_params.setObjectforKey( "Status effect type" ,  "name");
			p3_params.setObjectforKey( "0 = None, 1 = Pos, 2 = Neg, 3 = Magic" , "tooltip" );
			p3_params.setObjectforKey( NSNumber.numberWithInt( (int) TalentUtil.eEditorSQLCodes.NONE ) , "type" );
			p3_params.setObjectforKey( NSNumber.numberWithInt( i ),  "pindex" );
			p3_params.setObjectforKey( "" ,  "sql" );
			
			optionalDictionary.setObjectforKey( p3_params , NSNumber.numberWithInt( i ).stringValue() );
			i ++;


			exportDictionary.setObjectforKey( optionalDictionary, "optional" );
			
			return exportDictionary;
		}

		/// <summary>
		/// Maps an SQL row to the game keys the constructor reads. It copies "id" and the type
		/// column, then reads p1 as the responder type, p2 as the value and p3 as the status type.
		/// </summary>
		public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier , NSMutableDictionary sql )
		{
			NSMutableDictionary game = new NSMutableDictionary();
			
			object id = sql.objectForKey( "id" );
			
			if (  id != null ) 
			{
				game.setObjectforKey( id , "id");
			}
			
			object talentType = sql.objectForKey( typeIdentifier );
			
			
			
			if ( talentType != null )
			{
				game.setObjectforKey( talentType , "type" );
			}



			int index = 1;
			// param [textarea]
			NSObject p1 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
			if ( p1 != null )
			{
				// This write runs after the earlier one, so when p1 is present it replaces the
				// "type" taken from typeIdentifier. For example, a row of registrar type "value"
				// with p1 "poison" yields a talent whose responder name is "poison".
				game.setObjectforKey( p1 , "type" );
			}	
			index ++;
			
			// param [textarea] 
			NSObject p2 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
			// A missing column, or one whose object is an empty string, becomes the float 0.0.
			// "value" is therefore always set in the result, unlike the keys that are only copied
			// when present.
			if ( p2 == null || ( typeof( string ).IsInstanceOfType( p2.GetObject() ) && p2.GetObject().Equals ( string.Empty ) ) )
			{
				p2 = NSNumber.numberWithFloat( 0.0f );		
			}
			game.setObjectforKey( p2 , "value" );

			index ++;

		    NSObject p3 = (NSObject) sql.objectForKey( NSString.stringWithFormat( "p%i" , index ) );	
			// The status type gets the same default, so the constructor's intValue reads 0 for an
			// absent or blank column.
			if ( p3 == null || ( typeof( string ).IsInstanceOfType( p3.GetObject() ) && p3.GetObject().Equals ( string.Empty ) ) )
			{
				p3 = NSNumber.numberWithFloat( 0.0f );		
			}
			game.setObjectforKey( p3 , "statustype" );
			index ++;



			return game;
		}
		
		
		/// <summary>
		/// "value" is the name shared by the generic registrar, the export description and
		/// getNameIUnitTalent, whatever the responder name.
		/// </summary>
		public static new string getNameStatic()
		{
			return "value";
		}



		/// <summary>
		/// Always returns "value", even for an instance registered as "poison". Name-specific
		/// matching goes through respondsToIUnitTalent instead.
		/// </summary>
		public override string getNameIUnitTalent()
		{
			return getNameStatic();
		}
		
		/// <summary>
		/// Answers true for this instance's own responder name. Any other name falls back to
		/// IUnitTalentRespondsToIUnitTalent.
		/// </summary>
		public override bool respondsToIUnitTalent( string typeName )
		{
			if ( typeName.Equals( m_responderName ) )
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
		/// The base attach runs first, then the owner records this talent as a status effect.
		/// removeFromUnit undoes this.
		/// </summary>
		public override void addToUnit( Unit owner )
		{
			base.addToUnit ( owner );
			owner.addStatusEffect ( this );
		}
		
		public override void removeFromUnit()
		{
			// The status effect is removed only when an owner is set, so removing a talent that
			// was never attached skips that call. The removal happens before base.removeFromUnit.
			if ( getOwner() != null )
			{
				getOwner().removeStatusEffect ( this );
			}

			base.removeFromUnit ();
		}

		/// <summary>
		/// Writes the current value under "value", the key the constructor reads. A value changed
		/// through setValue therefore survives a save and reload.
		/// </summary>
		public override void prepareForSave()
		{
			getDictionary().setObjectforKey( NSNumber.numberWithFloat( m_value ) , "value" );
		}

		/// <summary>
		/// Replaces the stored value directly, with no range check. UnitTalentTimedProxyDOT
		/// truncates whatever is stored here to int when it sums modifiers.
		/// </summary>
		public void setValue( float newValue )
		{
			m_value = newValue;
		}

		public float getValue()
		{
			return m_value;
		}

		public string getResponderName()
		{
		return m_responderName;
		}

		/// <summary>
		/// These getters return the flags fixed in the constructor, so each one costs no string
		/// comparison at call time.
		/// </summary>
		public bool isHeartseeker()
		{
		return m_isHeartseeker;
		}

		public bool isAlterPowerRoll()
		{
		return m_isAlterPowerRoll;
		}

		public bool isAlterPowerCost()
		{
		return m_isAlterPowerCost;
		}

		public bool isAlterBurnDamage()
		{
		return m_isAlterBurnDamage;
		}

		public bool isAlterBurnDuration()
		{
		return m_isAlterBurnDuration;
		}
}
