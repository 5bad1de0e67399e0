/*
 * Keeps a group of units together with the dictionary saved for them, and passes per-frame update,
 * draw, state-change and save calls on to the units. A group is built either from live units,
 * taking a new id from the static counter, or from a saved dictionary. Loading restores the ids
 * and loot flag, unlocks the linked journal page, rebuilds the units, and can register the group
 * with combat and give it an AI controller. prepareForSave writes the id back for the loading
 * constructor, and setAIController records the ownership that decides whether loading recreates a
 * controller. Dispose detaches from the controller and disposes every unit.
 */
using UnityEngine;
using ExtensionMethods;

public class UnitGroup
{    
    /// <summary>
    /// Next id to hand out. The live-unit constructor takes it and increments it, and the loading
    /// constructor raises it past each loaded id, e.g. counter 3 and loaded uid 7 leave it at 8, so
    /// new groups do not reuse a loaded id.
    /// </summary>
    public static int unitGroupID = 1;

    private NSMutableDictionary m_dictionary = null;
    private UnitGroupAIController m_aiController = null;

    /// <summary>
    /// Character sheet id, where 0 means none: then no journal page is looked up and units keep
    /// their own csid.
    /// </summary>
    private int m_csid = 0;
	private int m_uid;
    private int m_journalPageID = 0;

    private bool m_isIdle = true;
    private bool m_isIdling = false;
    /// <summary>
    /// Set when any member unit reports the local player type, separately from the "player" value
    /// stored in the dictionary.
    /// </summary>
    private bool m_isLocalPlayer = false;

    private bool m_dropsLoot = false;

    private UnitList m_units = new UnitList();

    /// <summary>
    /// Builds a group from NSValue wrappers around existing Unit objects. The dictionary always
    /// records the local player type and gathers each unit's own dictionary under "units". The uid
    /// is not written here but in prepareForSave.
    /// </summary>
    public UnitGroup( NSArray unitArray )
    {
		m_uid = unitGroupID ++;
		m_dictionary = new NSMutableDictionary();
		ePlayerType playerType = ePlayerType.ePlayerLocal;
		m_dictionary.setObjectforKey( NSNumber.numberWithInt( (int)playerType ), "player" );
		
        NSMutableArray array = new NSMutableArray();
        foreach( NSValue value in unitArray )
        {
            Unit u = (Unit)value.pointerValue();
            u.setOwner( this );
            NSMutableDictionary dict = u.getDictionary();
			array.addObject( dict );

            if( u.getPlayerType() == ePlayerType.ePlayerLocal )
            {
                m_isLocalPlayer = true;
            }
            m_units.Add( u );
        }
		
        m_dictionary.setObjectforKey( array, "units" );
        // Drops this method's reference once the array is stored under "units".
        array.release();
    }
    
	/// <summary>
	/// Rebuilds a saved group in a fixed order. Ids and flags are read first, and each unit
	/// dictionary gets its defaults before a Unit is constructed from it. Combat registration and
	/// AI controller setup come only after all units exist.
	/// </summary>
	public UnitGroup( NSMutableDictionary dict )
    {
        m_dictionary = dict;

        m_csid = dict.objectForKey( "csid" ).intValue();
        m_uid = dict.objectForKey( "uid" ).intValue();
		unitGroupID = Mathf.Max( m_uid + 1, unitGroupID );
		
        m_dropsLoot = dict.objectForKey( "dropsloot" ).boolValue();
        ePlayerType playerType = (ePlayerType)dict.objectForKey( "player" ).intValue();

        // Are we using a char sheet? Get the page ID.
        if( m_csid != 0 )
        {
            // The first column of the first row is the page id; a page id of 0 is treated as none
            // and unlocks nothing.
            SQLResult result = new SQLResult( Database.it().queryDatabase( NSString.stringWithFormat( "SELECT id FROM JournalPages WHERE character_sheet_id=%i", m_csid ) ) );
            if( result.getRowCount() != 0 )
            {
                m_journalPageID = result.intForColumnIndex( 0, 0 );
                if( m_journalPageID != 0 )
                {
                    Journal.it().unlockWithPageID( m_journalPageID, true, false, false );
                }
            }
        }

        NSArray units = (NSArray)dict.objectForKey( "units" );
        foreach( NSMutableDictionary unitDict in units )
        {
            DictionaryValueItem dictPlayerType = unitDict.objectForKey( "player" );
            if( dictPlayerType == null )
            {
                // Units saved without their own "player" entry inherit the group's player type.
                unitDict.setObjectforKey( NSNumber.numberWithInt( (int)playerType ), "player" );
            }

            // Apply char sheet ID if we have one.
            if( m_csid != 0 )
            {
                // Written into the unit dictionary before new Unit reads it, so every unit carries
                // the group's character sheet id.
                unitDict.setObjectforKey( m_csid, "csid" );
            }

            Unit unit = new Unit( unitDict );
            unit.setOwner( this );
            m_units.Add( unit );

            if( unit.getPlayerType() == ePlayerType.ePlayerLocal )
            {
                m_isLocalPlayer = true;
            }

            // m_isIdle starts true and is ANDed with each unit, so the group counts as idle only
            // if every loaded unit is.
            m_isIdle = m_isIdle && unit.isIdle();
        }
        
        // Register the UID with the Combat Mgr on sight, if we have a valid UID, and there is a combat going on.
        if( m_uid != 0 &&
            CombatManager.isActive() )
        {
            // Reached only with a nonzero uid during an active combat; otherwise this constructor
            // registers nothing.
            CombatManager.it().registerUnitGroupUID( this, m_uid );
        }
        
        // If we have a group controller, then add that to the AI controller.
        if( dict.objectForKey( "groupcontroller" ) != null )
        {
            m_aiController = new UnitGroupAIController();
            m_aiController.addUnitGroup( this );
        }
    }

    /// <summary>
    /// Detaches from the AI controller before disposing the units and closes any option display a
    /// unit still shows. Last it releases the dictionary, which must not be used afterwards.
    /// </summary>
    public virtual void Dispose()
    {
        if( m_aiController != null )
        {
            m_aiController.removeUnitGroup( this );
            m_aiController = null;
        }

        foreach( Unit u in m_units )
        {
            if( u.isDisplayingOptions() )
            {
                u.stopDisplayingOptions();
            }
            u.Dispose();
        }

		m_dictionary.release();
    }

    public bool isLocalPlayer()
    {
        return m_isLocalPlayer;
    }

    public bool getDropsLoot()
    {
        return m_dropsLoot;
    }

    public void removeStatusEffect( IUnitTalent effect )
    {
        foreach( Unit u in m_units )
        {
            u.removeStatusEffect( effect );
        }
    }

    /// <summary>
    /// Units prepare first, then the uid is stored so the loading constructor can read it back.
    /// </summary>
    public void prepareForSave()
    {
        foreach( Unit u in m_units )
        {
            u.prepareForSave();
        }
		m_dictionary.setObjectforKey( m_uid, "uid" );
    }

    public void postLoadFixup()
    {
        foreach( Unit u in m_units )
        {
            u.postLoadFixup();
        }
    }

    public NSMutableDictionary getDictionary()
    {
        return m_dictionary;
    }

    /// <summary>
    /// controller must not be null, because getOwner is called on it. Only the owning group sets
    /// "groupcontroller", so only that group gets a controller again on load.
    /// </summary>
    public void setAIController( UnitGroupAIController controller )
    {
        m_aiController = controller;
        if( m_aiController.getOwner() == this )
        {
            m_dictionary.setObjectforKey( true, "groupcontroller" );
        }
    }

    public UnitGroupAIController getAIController()
    {
        return m_aiController;
    }

    /// <summary>
    /// True when no unit is both placed and alive, which includes an empty group.
    /// </summary>
    public bool isDefeated()
    {
        foreach( Unit u in m_units )
        {
            if( u.isPlaced() &&
                u.isAlive() )
            {
                return false;
            }
        }
        return true;
    }

    public bool isIdle()
    {
        return m_isIdle;
    }

    public bool isIdling()
    {
        return m_isIdling;
    }

    public bool isRanged()
    {
        return false;
    }

    public int getCSID()
    {
        // State saving info
        return m_csid;
    }

    public int getUID()
    {
        // State saving info
        return m_uid;
    }

    public int getJournalPageID()
    {
        return m_journalPageID;
    }

    /// <summary>
    /// Returns the position in insertion order, comparing with ==, or -1 when the unit is not in
    /// the group.
    /// </summary>
    public int getUnitIndex( Unit unit )
    {
        int index = 0;

        foreach( Unit u in m_units )
        {
            if( u == unit ) return index;
            ++index;
        }

        return -1;
    }

    public int getUnitCount()
    {
        return m_units.size();
    }

    /// <summary>
    /// Counts only units that are neither alive nor placed, so a dead unit still on the board is
    /// not counted.
    /// </summary>
    public int getDeadUnitCount()
    {
        int count = 0;
        foreach( Unit u in m_units )
        {
            if( !u.isAlive() &&
                !u.isPlaced() )
            {
                ++count;
            }
        }
        return count;
    }

    public Unit getUnit( int index )
    {
        return m_units[ index ];
    }

    /// <summary>
    /// Collects placed living units into a four-slot buffer, so more than four qualifying units
    /// would index past it. It picks one by rand() % count, e.g. 3 candidates and rand 10 give
    /// index 1, and returns null when none qualify.
    /// </summary>
    public Unit getRandomLivingUnit()
    {
        Unit[] living = new Unit[4];
        int livingCount = 0;
        foreach( Unit u in m_units )
        {
            if( u.isAlive() &&
                u.isPlaced() )
            {
                living[ livingCount++ ] = u;
            }
        }

        if( livingCount != 0 )
        {
            return living[ Dungeon.it().rand() % livingCount ];
        }

        return null;
    }

    /// <summary>
    /// Same selection as getRandomLivingUnit, except that isStanding is also required.
    /// </summary>
    public Unit getRandomLivingStandingUnit()
    {
        Unit[] living = new Unit[4];
        int livingCount = 0;
        foreach( Unit u in m_units )
        {
            if( u.isAlive() &&
                u.isPlaced() &&
                u.isStanding() )
            {
                living[ livingCount++ ] = u;
            }
        }

        if( livingCount != 0 )
        {
            return living[ Dungeon.it().rand() % livingCount ];
        }

        return null;
    }

    /// <summary>
    /// Unlike the random pickers, this does not require the unit to be placed.
    /// </summary>
    public Unit getFirstLivingUnit()
    {
        foreach( Unit u in m_units )
        {
            if( u.isAlive() )
            {
                return u;
            }
        }

        return null;
    }

	public Unit getFirstPlacedUnit()
	{
		foreach( Unit u in m_units )
		{
			if( u.isPlaced() )
			{
				return u;
			}
		}
		
		return null;
	}

    /// <summary>
    /// Only units on the board are told which state was left.
    /// </summary>
    public void onDungeonStateChangedFrom( string stateName )
    {
        foreach( Unit unit in m_units )
        {
            if( unit.isPlaced() )
            {
                unit.onDungeonStateChangedFrom( stateName );
            }
        }
    }

    /// <summary>
    /// Units that are alive or belong to a non-AI player get the new state, so dead AI units are
    /// skipped but dead units of other players are not.
    /// </summary>
    public void onDungeonStateChangedTo( string stateName )
    {
        foreach( Unit unit in m_units )
        {
            if( unit.isAlive() ||
                unit.getPlayerType() != ePlayerType.ePlayerAI )
            {
                unit.onDungeonStateChangedTo( stateName );
            }
        }
    }

    /// <summary>
    /// Recomputes the idle flags each frame, ANDing isIdle and ORing isIdling over the units.
    /// isSomethingGoingOn reads the running group flags, so a unit reporting neither idle nor
    /// idling forces both flags false only if no earlier unit reported idling.
    /// </summary>
    public virtual void update( float timeStep )
    {
        m_isIdle = true;
        m_isIdling = false;

        bool isSomethingGoingOn = false;
        foreach( Unit unit in m_units )
        {
            unit.update( timeStep );

            m_isIdle = m_isIdle && unit.isIdle();
            m_isIdling = m_isIdling || unit.isIdling();

            isSomethingGoingOn = isSomethingGoingOn || !m_isIdle && !m_isIdling;
        }

        if( isSomethingGoingOn )
        {
            m_isIdle = false;
            m_isIdling = false;
        }
    }

    public void draw()
    {
        foreach( Unit unit in m_units )
        {
            unit.draw();
        }
    }

    /// <summary>
    /// Adds the unit to both the list and the saved "units" array, so the next save includes it.
    /// The stored array must be an NSMutableArray for the cast to succeed, and unlike the
    /// constructors this method does not set the unit's owner.
    /// </summary>
    public void addUnit( Unit unit )
    {
        m_units.Add( unit );

        NSMutableArray array = (NSMutableArray)m_dictionary.objectForKey( "units" );
        array.addObject( unit.getDictionary() );
    }
}
