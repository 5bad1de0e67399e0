/*
 * The AI skill "ai_group_ko" tries to knock down every member of the player's group. onPush plays
 * the animation, rolls a resist for each group member and stores the outcome by group index in
 * m_knockdown, then frames the camera on the farthest living, placed member. On the animation
 * event, members that failed take any damage roll and are knocked down, and those left on the
 * floor are remembered in m_affectedTargets. They are stood back up when the player turn ends or
 * the owner dies. The list is saved as unit UIDs and rebuilt in postLoadFixup.
 */
using System;
using ExtensionMethods;


public class UnitSkillAIGroupKO : IUnitSkillAI
{
	private string				m_damage;
	private string				m_resistRoll;
	private int					m_resistRollRequired;
	private string				m_animation;
	private UnitList			m_affectedTargets = new UnitList();
	/// <summary>
	/// The array is indexed by position in the player group. It is written in onPush and read in
	/// onAnimationEvent, so group order must stay the same between the two.
	/// </summary>
	private bool[]				m_knockdown = new bool[4];
	
	public UnitSkillAIGroupKO( NSMutableDictionary dict ) : base( dict )
	{
		m_resistRoll = (string)dict.objectForKey( "resistroll" );
		m_resistRollRequired = dict.objectForKey( "resistrequired" ).intValue();
		m_animation = (string)dict.objectForKey( "animation" );
		m_damage = (string)dict.objectForKey( "damage" );
		setStatusEffectType( eStatusEffectType.eStatusEffectNegative );
		// An empty animation falls back to "attack", matching the editor tooltip.
		if( m_animation.Equals( string.Empty ) )
			m_animation = "attack";
	}
	/// <summary>
	/// Registers create together with the editor export and import functions under "ai_group_ko".
	/// </summary>
	private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( getNameStatic(), new IUnitTalentCreationFunction( create ), new EditorExportFunction( getEditorExportDictionary ), new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );

	/// <summary>
	/// pindex numbering runs on across both sections: 0 and 1 are required (resist roll, resist
	/// required) and 2 and 3 are optional (animation, damage).
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary exportDict = new NSMutableDictionary();
		exportDict.setObjectforKey( getNameStatic(), "name" );
		
		int properyIndex = 0;
		NSMutableDictionary requiredDict = new NSMutableDictionary();
		{
			NSMutableDictionary dict = new NSMutableDictionary();
			dict.setObjectforKey( "Resist roll", "name" );
			dict.setObjectforKey( "dicemaths on target", "tooltip" );
			dict.setObjectforKey( NSNumber.numberWithInt((int)eEditorPropertyTypes.eEditorTypeText), "type" );
			dict.setObjectforKey( NSNumber.numberWithInt(properyIndex), "pindex" );
			dict.setObjectforKey( "", "sql" );
			requiredDict.setObjectforKey( dict, NSNumber.numberWithInt(properyIndex).stringValue() );
			properyIndex++;
		}
		
		
		{
			NSMutableDictionary dict = new NSMutableDictionary();
			dict.setObjectforKey( "Resist roll required", "name" );
			dict.setObjectforKey( "", "tooltip" );
			dict.setObjectforKey( NSNumber.numberWithInt((int)eEditorPropertyTypes.eEditorTypetInt), "type" );
			dict.setObjectforKey( NSNumber.numberWithInt(properyIndex), "pindex" );
			dict.setObjectforKey( "", "sql" );
			requiredDict.setObjectforKey( dict, NSNumber.numberWithInt(properyIndex).stringValue() );
			properyIndex++;
		}
		
		exportDict.setObjectforKey( requiredDict, "required" );
		
		NSMutableDictionary optionalDict = new NSMutableDictionary();
		{
			NSMutableDictionary dict = new NSMutableDictionary();
			dict.setObjectforKey( "Animation", "name" );
			dict.setObjectforKey( "animation to play, plays atack if 0", "tooltip" );
			dict.setObjectforKey( NSNumber.numberWithInt((int)eEditorPropertyTypes.eEditorTypeText), "type" );
			dict.setObjectforKey( NSNumber.numberWithInt(properyIndex), "pindex" );
			dict.setObjectforKey( "", "sql" );
			optionalDict.setObjectforKey( dict, NSNumber.numberWithInt(properyIndex).stringValue() );
			properyIndex++;
		}

		{
			NSMutableDictionary dict = new NSMutableDictionary();
			dict.setObjectforKey( "Damage", "name" );
			dict.setObjectforKey( "damage string in Dice Maths", "tooltip" );
			dict.setObjectforKey( NSNumber.numberWithInt((int)eEditorPropertyTypes.eEditorTypeText), "type" );
			dict.setObjectforKey( NSNumber.numberWithInt(properyIndex), "pindex" );
			dict.setObjectforKey( "", "sql" );
			optionalDict.setObjectforKey( dict, NSNumber.numberWithInt(properyIndex).stringValue() );
			properyIndex++;
		}
		
		exportDict.setObjectforKey( optionalDict, "optional" );
			
		return exportDict;
	}
	
	/// <summary>
	/// Maps SQL columns p1 to p4 in order to resistroll, resistrequired, animation and damage.
	/// Resist fields are left out when absent, while a missing or empty animation or damage is
	/// always stored as an empty string.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier, NSMutableDictionary sql )
	{
		NSMutableDictionary dict = new NSMutableDictionary();
		
		object id = sql.objectForKey( "id" );
		if( id != null )
			dict.setObjectforKey( id, "id" );
		object type = sql.objectForKey( typeIdentifier );
		if( type != null )
			dict.setObjectforKey( type, "type" );
		
		int pindexCount = 1;		// From 1 as illustrious starts from 1
		
		NSObject resistroll = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pindexCount ) ); pindexCount++;
		if( resistroll != null )
			dict.setObjectforKey( resistroll, "resistroll" );
		
		NSObject resistrequired = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pindexCount ) ); pindexCount++;
		if( resistrequired != null )
			dict.setObjectforKey( resistrequired, "resistrequired" );
		
		NSObject animation = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pindexCount ) ); pindexCount++;
		if( null == animation || ( typeof( string ).IsInstanceOfType( animation.GetObject() ) && animation.GetObject().Equals( string.Empty ) ) )
		{
			animation = new NSObject( string.Empty );
		}
		dict.setObjectforKey( animation, "animation" );
		
		NSObject damage = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pindexCount ) ); pindexCount++;
		if( null == damage || ( typeof( string ).IsInstanceOfType( damage.GetObject() ) && damage.GetObject().Equals( string.Empty ) ) )
		{
			damage = new NSObject( string.Empty );
		}
		dict.setObjectforKey( damage, "damage" );
		
		return dict;
	}
	
	public static IUnitTalent create( NSMutableDictionary dict )
	{
		return new UnitSkillAIGroupKO( dict );
	}

	public static string getNameStatic()
	{
		return "ai_group_ko";
	}
	public override string getNameIUnitTalent()
	{
		return UnitSkillAIGroupKO.getNameStatic();
	}
	public override bool respondsToIUnitTalent( string typeName )
	{
		return typeName.Equals( UnitSkillAIGroupKO.getNameStatic() ) || IUnitTalentRespondsToIUnitTalent( typeName );
	}
	public override void Dispose()
	{
		base.Dispose();
	}

	public override void startDisplayingOptions()
	{
		getOwner().cacheAnimation( m_animation );
		base.startDisplayingOptions();
	}
	
	public override void prepareForSave()
	{
		base.prepareForSave();
		
		// The key is removed when nothing is affected, so postLoadFixup finds no list.
		if( m_affectedTargets.empty() )
		{
			getDictionary().removeObjectForKey( "affected" );
		}
		else
		{
			NSMutableArray saveData = new NSMutableArray();
			foreach( Unit unit in m_affectedTargets )
			{
				int uid = unit.getUID();
				saveData.addObject( NSNumber.numberWithInt( uid ) );
			}
		
			getDictionary().setObjectforKey( saveData, "affected" );
		}
	}
	
	
	public override void postLoadFixup()
	{
		// Saved UIDs are resolved back to units through CombatManager.
		NSMutableArray toBeStunned = (NSMutableArray)getDictionary().objectForKey( "affected" );
		if( null != toBeStunned )
		{
			foreach( ValueType validate in toBeStunned )
			{
				int uid = validate.intValue();
				Unit unit = CombatManager.it().getUnitFromUID( uid );
				
				m_affectedTargets.Add( unit );
			}
		}
	}
	public override void onAnimationEvent( AnimationEvent eventVar )
	{
		// The transfer is already marked complete once the effect has been applied, so a later
		// event pops the state and counts the mechanic once.
		if( getCompletedTransfer() )
		{
			// Shouldnt get here...
			getOwner().popState(this);
			onMechanicPerformed();
		}
		else
		{
			// With no player group there is nothing to hit, and the skill is marked complete.
			UnitGroup group = Dungeon.it().getPlayerUnitGroup();
			if( null == group )
			{
				// Group has died before this called
				setCompletedTransfer( true );
				return;
			}
			// iii holds the group count and jjj is the index, which matches the slots filled in
			// onPush.
			for( int iii = group.getUnitCount(), jjj = 0; jjj < iii; ++jjj )
			{
				Unit unit = group.getUnit(jjj);
				if( false == unit.isAlive() || false == unit.isPlaced() )
				{
					continue;
				}
				
				// false means the member passed the resist in onPush, so only resist text is
				// shown.
				if( false == m_knockdown[jjj] )
				{
					CombatTextManager.it().triggerCombatTextUp( unit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, Localisation.GetLocalisedString("LOC_RESIST") );
				}
				else
				{
					int damageRoll = DiceMaths.it().getResultFromStringForUnit( getOwner(), m_damage, DiceRollMode.eDiceRollResult );
					// Damage is registered and applied only for a positive roll.
					if( damageRoll > 0 )
					{
						CombatResult result = CombatManager.it().registerMagicAttack( this, unit.getGetHitTalent(), damageRoll );
						CombatManager.it().applyAttack( ref result );
					}
					if( unit.isStanding() )
					{
						unit.knockDown( false );
					}
					// A unit already lying down skips knockDown but passes this test, so it is
					// still shown the text and added to m_affectedTargets.
					if( false == unit.isStanding() )
					{
						CombatTextManager.it().triggerCombatTextUp( unit.getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName() );
						m_affectedTargets.Add( unit );
					}
				}
			}
			
			// Any later animation event takes the first branch.
			setCompletedTransfer( true );
		}
	}
	
	public override void onPush()
	{
		base.onPush();
		
		getOwner().requestAnimation( m_animation, false );
		
		CombatTextManager.it().triggerCombatTextUp( getOwner().getPosition(), 1.0f, UIColor.whiteColor, 1.0f, getDisplayName() );
		
		
		UnityEngine.Vector4 groupCentre = new UnityEngine.Vector4();
		// groupCentre ends up as the position of the farthest living, placed member, not a true
		// centre.
		float biggestdistance = 0.0f;
		UnitGroup group = Dungeon.it().getPlayerUnitGroup();
		if( null == group ) return;
		
		
		for( int iii = group.getUnitCount(), jjj = 0; jjj < iii; ++jjj )
		{
			Unit unit = group.getUnit(jjj);
			UnityEngine.Vector4 pos = unit.getPosition();
			float distance = VectorMathHelpers.Vector4Distance( getOwner().getPosition(), pos );
			if( unit.isAlive() && unit.isPlaced() && distance > biggestdistance ){ biggestdistance = distance; groupCentre = pos;}
			
			// A resist is rolled for every member, including dead or unplaced ones. Their slots
			// are ignored because onAnimationEvent skips those units.
			int resistRoll = DiceMaths.it().getResultFromStringForUnit( unit, m_resistRoll, DiceRollMode.eDiceRollResult );
			
			// For example, with resistrequired 10, a roll of 7 marks a knockdown and a roll of 10
			// resists.
			if( resistRoll < m_resistRollRequired )
			{
				m_knockdown[jjj] = true;
			}
			else
			{
				m_knockdown[jjj] = false;
			}
		}
		
		// The camera is moved only when at least one living, placed member is farther than zero
		// from the owner.
		if( biggestdistance > 0.0f )
			ELROREL.Camera.getActiveCamera().frameDropgameLocations( getOwner().getPosition(), groupCentre, 0.5f );
	}
	
	public override void onOwnerDeath()
	{
		base.onOwnerDeath();
		clearAffectedTargets();
	}

	public override void onDungeonStateChangedFrom( string stateName )
	{
		base.onDungeonStateChangedFrom( stateName );
		
		// Targets are released only when leaving the player turn.
		if( stateName != DungeonStatePlayerTurn.getNameStatic() ) return;
		
		clearAffectedTargets();
	}
	
	private void clearAffectedTargets()
	{
		foreach( Unit unit in m_affectedTargets )
		{
			// Units with zero wounds stay down, and the whole list is cleared either way.
			if( unit.getWounds() != 0 && false == unit.isStanding() )
			{
				unit.standUp();
			}
		}
		m_affectedTargets.clear();
	}
}
