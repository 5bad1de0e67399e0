/// <summary>
/// Implements a multi-target blessing that moves each affected unit other than the caster onto a
/// random empty tile next to the caster, clears its pinned state and plays a configured teleport
/// effect on it. The constructor reads the effect name from a game dictionary.
/// convertSQLDictionaryToGameDictionary builds that dictionary from editor SQL rows, using the same
/// parameter order that getEditorExportDictionary publishes. A static registrar ties the type name,
/// the create factory and both editor functions together so the talent system can build instances
/// by name. At run time the base multi-blessing step runs before the teleport loop in
/// performMultiBlessing.
/// </summary>
public class UnitBlessingTeleportToUnit : IUnitBlessing
{
    /// <summary>
    /// Name of the effect played on each moved target. It is read once in the constructor from the
    /// "teleporteffect" key, which the SQL import fills from column p13.
    /// </summary>
    private string m_teleportEffect;
	
	
    public UnitBlessingTeleportToUnit( NSMutableDictionary dictionary )
		: base( dictionary )
    {
        // The key must match the one convertSQLDictionaryToGameDictionary writes. The other keys
        // it writes, such as animation, weak0 or appliedeffect, are not read in this class.
        m_teleportEffect = (string)( dictionary.objectForKey( "teleporteffect" ) );
        // Flags this blessing as a multi-blessing; the teleport logic lives in the
        // performMultiBlessing override below.
        setIsMultiBlessing( true );
    }

    #region Editor	
    #region Registration

    /// <summary>
    /// Registers this talent under "blessing_teleport" with its factory, editor export and SQL
    /// import functions, so the three static methods it names must keep signatures that fit those
    /// delegate types.
    /// </summary>
    private static IUnitTalentRegistrar s_registrar = new IUnitTalentRegistrar( getNameStatic(), new IUnitTalentCreationFunction( create ), new EditorExportFunction( getEditorExportDictionary ), new EditorImportFunction( convertSQLDictionaryToGameDictionary ) );
	

	#endregion

	
	/// <summary>
	/// Describes the editor parameters as a "required" dictionary of 13 entries keyed "0" to "12",
	/// each with a display name, tooltip, parameter type and pindex. Entry order is what lines
	/// these up with the p1 to p13 columns read by the import, so a new parameter must go at the
	/// same position in both methods.
	/// </summary>
	public static NSDictionary getEditorExportDictionary()
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		dictionary.setObjectforKey( getNameStatic(), "name" );
		
		// Running index shared by every block. Each block uses it for both pindex and the entry
		// key, then increments it, so the order of the blocks fixes the numbering.
		int idx = 0;

		NSMutableDictionary required = new NSMutableDictionary();
		
		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Animation", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.Effect ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			// The entry key is the index as a string, e.g. idx 0 gives key "0".
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;
		
		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Target effect", "name" );
			param.setObjectforKey( "eg 'target'", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.Effect ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;
		
		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Selected target effect", "name" );
			param.setObjectforKey( "eg 'targetbright'", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.Effect ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;
		
		{
			NSMutableDictionary param = new NSMutableDictionary();
			// The weak and strong percentages are typed as String rather than as numbers. Their
			// labels count from 1, while the import stores them as weak0 to weak3 and strong0 to
			// strong3.
			param.setObjectforKey( "Weak 1 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;
		
		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Weak 2 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Weak 3 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Weak 4 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Strong 1 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Strong 2 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Strong 3 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Strong 4 %", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.String ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;
		
		{
			NSMutableDictionary param = new NSMutableDictionary();
			// Applied effect and applied sound are both typed as Effect, the same as the animation
			// and target entries.
			param.setObjectforKey( "Applied talent effect", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.Effect ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			param.setObjectforKey( "Applied talent sound", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.Effect ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		{
			NSMutableDictionary param = new NSMutableDictionary();
			// Last entry, pindex 12, which the import reads from column p13 into "teleporteffect",
			// the value the constructor picks up.
			param.setObjectforKey( "teleport effect", "name" );
			param.setObjectforKey( "", "tooltip" );
            param.setObjectforKey( NSNumber.numberWithInt( (int)eExtendedParameterType.Effect ), "type" );
			param.setObjectforKey( NSNumber.numberWithInt( idx ), "pindex" );
			param.setObjectforKey( "", "sql" );
			required.setObjectforKey( param, NSNumber.numberWithInt( idx ).stringValue() );
		}
		++idx;

		// All 13 entries go under the single "required" key; the result holds only "name" and
		// "required".
		dictionary.setObjectforKey( required, "required" );
		return dictionary;
	}
	

	/// <summary>
	/// Turns one editor SQL row into the game dictionary the constructor consumes. "id" is copied
	/// as-is and the column named by typeIdentifier becomes "type". Columns p1 to p13 are then read
	/// in order and renamed, and any column missing from the row is left out.
	/// </summary>
	public static NSMutableDictionary convertSQLDictionaryToGameDictionary( string typeIdentifier,  NSMutableDictionary sql )
	{
		NSMutableDictionary dictionary = new NSMutableDictionary();
		
		{
			object id = sql.objectForKey( "id" );
			if( id != null ) 
			{ 
				dictionary.setObjectforKey( id, "id" );
			}
		}
		
		{
			object type = sql.objectForKey( typeIdentifier );
			if( type != null ) 
			{ 
				dictionary.setObjectforKey( type, "type" );
			}
		}
		
		// SQL parameter columns start at p1, one above the editor pindex: pindex 0 ("Animation")
		// is read from p1 and pindex 12 from p13.
		int pIdx = 1;

		{
			// Each block formats the current column name, e.g. pIdx 4 gives "p4", which lands in
			// "weak0". It then advances pIdx even when the column is absent, so later columns keep
			// their mapping.
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "animation" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "targeteffect" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "selectedtargeteffect" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "weak0" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "weak1" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "weak2" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "weak3" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "strong0" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "strong1" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "strong2" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "strong3" );
			}
			++pIdx;
		}
		
		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "appliedeffect" );
			}
			++pIdx;
		}

		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "appliedsound" );
			}
			++pIdx;
		}

		{
			NSObject p1 = (NSObject)sql.objectForKey( NSString.stringWithFormat( "p%i", pIdx ) );
			if( p1 != null ) 
			{ 
				dictionary.setObjectforKey( p1, "teleporteffect" );
			}
			++pIdx;
		}
		
		return dictionary;
	}

    #endregion	// Editor
	
	
    /// <summary>
    /// Factory handed to the registrar; it builds an instance from a game dictionary such as one
    /// returned by the SQL import.
    /// </summary>
    public static IUnitTalent create( NSMutableDictionary dict )
    {
        return new UnitBlessingTeleportToUnit( dict );
    }
	
	
    /// <summary>
    /// Single source of the type name, shared by the registrar, getNameIUnitTalent and
    /// respondsToIUnitTalent so that they agree.
    /// </summary>
    public static string getNameStatic()
    {
        return "blessing_teleport";
    }
	
	
    public override string getNameIUnitTalent()
    {
        return getNameStatic();
    }
	
	
    /// <summary>
    /// Matches its own name first and otherwise defers to the inherited check. typeName must not be
    /// null, since Equals is called on it.
    /// </summary>
    public override bool respondsToIUnitTalent( string typeName )
    {
        if( typeName.Equals( getNameStatic() ) ) return true;
        return IUnitTalentRespondsToIUnitTalent( typeName );
    }
	

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Runs the base multi-blessing step, then moves targets one by one. The caster is skipped, and
    /// each other target gets its own random empty tile next to the caster.
    /// </summary>
    protected override void performMultiBlessing(UnitList targets) 
    {
        base.performMultiBlessing(targets);

        foreach (Unit target in targets) 
        {
            if (target == getOwner()) continue;

            // Try to place the Stand on a random neighbouring tile.
            DungeonTile tile = getOwner().getRandomAdjacentEmptyTile();
            // break rather than continue: once no free tile is returned for one target, no later
            // target in the list is moved either.
            if (tile == null) break;

            // Move the Stand.
            StandST stand = (StandST)target.getStand();
            stand.removeFromBoard();
            stand.placeOnBoard(tile);
            
            // Pinning.
            IUnitSkillMove skill = (IUnitSkillMove)target.getTalent(IUnitSkillMove.getNameStatic());
            if (skill != null)
                skill.setPinned(false);
                
            // Play the teleportation animation.
            EffectManager.it().triggerTemporaryEffect(m_teleportEffect, target); 
        }
    }
}
