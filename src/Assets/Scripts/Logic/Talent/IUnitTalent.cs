/*
 * The abstract base for talents attached to units. The constructor reads "id" from the talent's
 * dictionary, and for a nonzero id it merges the cached database entry through TalentManager
 * unless "noupdate" is set. It then reads the icon, the category, the metadata (magic type,
 * one-time use, mana cost) and a journal page, following any journal override link. Talents join a
 * unit through addToUnitTemporary or addToUnitPermanent, both of which go through addToUnit, and
 * removal mirrors this. After a subclass performs its mechanic it calls onMechanicPerformed, which
 * unlocks the journal, consumes one-time use, dirties the owner and notifies the item. Several
 * booleans and small integers are packed into m_talentFlags[0] through the properties at the end.
 */
using System;
using ExtensionMethods;

public abstract class IUnitTalent
{
	public enum varType { kIntType = 0, kFloatType, kStringType }

	/// <summary>
	/// The packed properties use only element 0. Its layout is: bit 0 add-to-talents, bit 1
	/// display-automatically, bit 2 positive effect, bits 3 to 5 status effect type, bit 6 one-time
	/// use, bit 7 has-been-used, bit 8 displaying options, bits 9 to 14 mana cost.
	/// </summary>
	public int[] m_talentFlags = new int[2];


	private NSMutableDictionary m_dictionary;
	private WQTalentCategory m_category;
	private WQMagicType m_magicType;
	private ItemInstance m_itemInstance;
	private Unit m_owner;
	
	private int m_id;
	private int m_journalPageID;
	private int m_iconID;
	

	public IUnitTalent( NSMutableDictionary dict )
	{
		m_dictionary = dict;
		m_category = WQTalentCategory.eWQTalentCategory;
		m_magicType = WQMagicType.eWQMagicTypeNone;
		m_itemInstance = null;
		m_owner = null;
		
		m_id = dict.objectForKey( "id" ).intValue();
		m_journalPageID = 0;
		m_iconID = 0;

		// Zeroing the flags makes every packed property start as false or 0 before the database
		// values are read.
		m_talentFlags[0] = m_talentFlags[1] = 0;

		// No id so cant get any more data than is already in the dictiuonary
		if( 0 != m_id )
		{
			// A dictionary carrying "noupdate" skips the merge of TalentManager's cached Talents
			// row. iconID and talent_category_id must then already be in the dictionary.
			if( dict.objectForKey("noupdate") == null )
			{
				TalentManager.it().updateTalentDictionary( dict );
			}
			m_iconID = dict.objectForKey( "iconID" ).intValue();
			m_category = (WQTalentCategory)dict.objectForKey( "talent_category_id" ).intValue();
			
			{
				string query = NSString.stringWithFormat( "SELECT magic_type,one_time_use,mana_cost FROM linkTalentMetadata WHERE talent_id=%i", m_id ); 
				SQLResult result = new SQLResult( Database.it().queryDatabase( query ) );
				if( 0 != result.getRowCount() )
				{
					m_magicType = (WQMagicType)(result.intForColumnIndex( 0,0 ));
					// Mana cost is stored in 6 bits, so a value of 70 is kept as 70 & 63 = 6.
					m_manaCost = result.intForColumnIndex( 0, 2 );
					// Column 1 is one_time_use, following the SELECT order magic_type,
					// one_time_use, mana_cost.
					m_isOneTimeUse = result.intForColumnIndex( 0, 1 ) != 0;
				}
			}
			
			{
				// The override table lets this talent use the journal page of another talent id.
				// Without a row, its own id is used.
				int localisedTalentID = m_id;
				string overrideQuery = NSString.stringWithFormat( "SELECT override_talent_id FROM linkTalentJournalOverride WHERE talent_id=%i", m_id ); 
				SQLResult overrideResult = new SQLResult( Database.it().queryDatabase( overrideQuery ) );
				if( 0 != overrideResult.getRowCount() )
				{
					localisedTalentID = overrideResult.intForColumnIndex( 0, 0 );
				}
			
				string query = NSString.stringWithFormat( "SELECT id FROM JournalPages WHERE talent_id=%i", localisedTalentID ); 
				SQLResult result = new SQLResult( Database.it().queryDatabase( query ) );
				if( 0 != result.getRowCount() )
				{
					m_journalPageID = result.intForColumnIndex( 0,0 );
				}
			}
		}
		
		// This runs after the metadata query, so a restored "one_time_used" counts only when the
		// talent is one-time use. For id 0, m_isOneTimeUse stays false, so the restored flag is
		// always false.
		DictionaryValueItem oneTimeUsed = dict.objectForKey( "one_time_used" );
		if( null != oneTimeUsed )
			m_hasBeenOneTimeUsed = oneTimeUsed.boolValue() && m_isOneTimeUse;
		
		// Talents default to being listed on the owner. Subclasses can change this with
		// setAddToTalents.
		m_addToTalents = true;
	}

	public virtual void Dispose()
	{
		m_dictionary.release();
	}
	
	public virtual void onDestroy(){}
	
	public void setItemInstance( ItemInstance instance ){ m_itemInstance = instance; }
	
	public WQTalentCategory getCategory(){ return m_category; }
	public WQMagicType getMagicType(){ return m_magicType; }
	public int getIconID(){ return m_iconID; }
	public int getID(){ return m_id; }
	public int getManaCost(){ return m_manaCost; }
	public int getJournalPageID(){ return m_journalPageID; }
	public bool shouldAddToTalents(){ return m_addToTalents; }
	public bool displayAutomatically(){ return m_displayAutomatically; }
	public bool getHasBeenOneTimeUsed(){ return m_hasBeenOneTimeUsed; }
	public bool isOneTimeUse(){ return m_isOneTimeUse; }
	public bool isDisplayingOptions(){ return m_isDisplayingOptions; }
	
	public void setStatusEffectType( eStatusEffectType theType ) { m_statusEffectType = (int)theType; }

	public virtual string getDisplayName()
	{
		string rawString = (string)m_dictionary.objectForKey( "display_name" );
		return Localisation.GetLocalisedString( rawString );
	}

	public virtual string getLocalisedDescription()
	{
		string rawString = (string)m_dictionary.objectForKey( "description" );
		return Localisation.GetLocalisedString( rawString );
	}

	/// <summary>
	/// This writes the used state under the key the constructor reads back, and only for
	/// one-time-use talents.
	/// </summary>
	public virtual void prepareForSave()
	{
		if( m_isOneTimeUse )
			getDictionary().setObjectforKey( m_hasBeenOneTimeUsed, "one_time_used" );
	}
	public virtual bool onTap( UnityEngine.Vector4 worldPos ){ return false; }
	public virtual string getActionForTile( UnityEngine.Vector4 worldPos ){ return null; }
	
	public virtual bool respondsToIUnitTalent( string typeName )
	{
		if( typeName.Equals( getNameIUnitTalent() ) )
		{
			return true;
		}
		return false;
	}
	
	public abstract string getNameIUnitTalent();
	/// <summary>
	/// A non-virtual copy of the base name test. Subclass overrides of respondsToIUnitTalent call
	/// it as their fallback.
	/// </summary>
	public bool IUnitTalentRespondsToIUnitTalent( string typeName )
	{
		if( typeName.Equals( getNameIUnitTalent() ) )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// A temporary add hands endState and hitCount to the owner and skips the save dictionary.
	/// </summary>
	public virtual void addToUnitTemporary( Unit owner, string endState, int hitCount )
	{
		addToUnit( owner );
		owner.addTalentTemporary( this, endState, hitCount );
	}
	
	/// <summary>
	/// A permanent add also records the talent in the owner's save dictionary.
	/// removeFromUnitPermanent undoes both steps.
	/// </summary>
	public virtual void addToUnitPermanent( Unit owner )
	{
		addToUnit( owner );
		owner.addTalentToSaveDictionary( this );
	}
	
	public virtual void addToUnit( Unit owner )
	{
		// If already triggered and is a context talent, we should move to talent category before equipping
		// If we don't do this hero sheet listing won't include hasbeenused context talents
		if( m_hasBeenOneTimeUsed )
		{
			if( m_category == WQTalentCategory.eWQTalentCategoryContext )
				m_category = WQTalentCategory.eWQTalentCategory;
		}
		
		// The owner is set even when shouldAddToTalents is false, so getOwner works for talents
		// that are not listed.
		setOwner( owner );
		if( shouldAddToTalents() )
			owner.addTalent( this );
		
		if( ePlayerType.ePlayerAI == owner.getPlayerType() )
		{
			if( 0 != m_journalPageID )
			{
				// Do not save journal unlock if on card, as this change will get saved and will reset journal on card flip
				Journal.it().unlockWithPageID( m_journalPageID, true, false, false );
			}
		}
	}
	
	public virtual void removeFromUnitPermanent()
	{
		// m_owner must be set here, since it is used without a null check. It is taken from the
		// save dictionary before removeFromUnit clears it.
		m_owner.removeTalentFromSaveDictionary( this );
		removeFromUnit();
	}
	
	public virtual void removeFromUnit()
	{
		if( null != m_owner && shouldAddToTalents() )
			m_owner.removeTalent( this );
		setOwner( null );
	}
	
	public Unit getOwner(){ return m_owner; }
	
	public virtual void calculateOptions(){}
	public virtual void startDisplayingOptions(){ m_isDisplayingOptions = true; }
	public virtual void stopDisplayingOptions(){ m_isDisplayingOptions = false; }
	
	public virtual bool canBeTriggered()
	{
		// All of these must hold: an owner exists; the dungeon is idle and not idling; the owner
		// is standing with nonzero attacks; the talent is not already used; and the talent has no
		// item, or its item's remaining uses are not zero.
		return getOwner() != null && Dungeon.it().isIdle() && !Dungeon.it().isIdling() && getOwner().isStanding() && getOwner().getProperty(eCharacterProperty.eAttacks) != 0 && !m_hasBeenOneTimeUsed && ( getItemInstance() == null || getItemInstance().getNumUsesRemaining() !=0 );
	}

	public virtual bool rollForMechanic()
	{
		return false;
	}
	
	public virtual void performMechanic()
	{
	}
	
	/// <summary>
	/// Returns early when the talent has no owner. Otherwise the order is: journal unlock, one-time
	/// consumption, owner marked dirty, then the item is told how many uses to count.
	/// </summary>
	public void onMechanicPerformedANumberOfTimes( uint numberOfTimes )
	{
		if( null == m_owner )
			return;
			
		unlockTalentJournalEntry();
		performOneTimeUseMechanics();
		
		m_owner.setDirty();
		
		if( null != m_itemInstance )
		{
			m_itemInstance.onItemUsedANumberOfTimes( numberOfTimes );
		}
	}

	public void onMechanicPerformed()
	{
		onMechanicPerformedANumberOfTimes( 1 );
	}
	

	public virtual void postLoadFixup() {}
	public virtual void onOwnerDeath() {}
	public virtual void onKnockDown() {}
	public virtual void onDungeonStateChangedFrom( string stateName ) {}
	public virtual void onDungeonStateChangedTo( string stateName ) {}
	
	public virtual int getPropertyModifier( eCharacterProperty property ) { return 0; }
	public virtual int getAttackerPropertyModifier( eCharacterProperty property ) { return 0; }
	public eStatusEffectType getStatusEffectType() { return (eStatusEffectType)m_statusEffectType; }

	public NSMutableDictionary getDictionary() { return m_dictionary; }
	public ItemInstance getItemInstance() { return m_itemInstance; }
	
	protected void setOwner( Unit owner ){ m_owner = owner;}
	/// <summary>
	/// The owner is notified with the new category while m_category still holds the old one.
	/// </summary>
	protected void setCategory( WQTalentCategory category )
	{ 
		if( m_category != category && getOwner() != null )
			getOwner().onTalentCategoryChanged( this, category );
		
		m_category = category; 
	}
	
	protected void setAddToTalents( bool on ){ m_addToTalents = on; }
	protected void setDisplayAutomatically( bool on ){ m_displayAutomatically = on; }
	
	protected void setJournalPageID( int pageID ){ m_journalPageID = pageID; }
	
	protected void setMagicType( WQMagicType theType ){ m_magicType = theType; }
	
	
	private void unlockTalentJournalEntry()
	{
		if( null == m_owner ) return;
		// Journal entries unlock only for talents held by AI-owned units that have a page id.
		if( ePlayerType.ePlayerAI != m_owner.getPlayerType() ) return;
		if( 0 == m_journalPageID ) return;
		
		Journal.it().unlockWithPageID( m_journalPageID, true, false, false );
	}
	
	private void performOneTimeUseMechanics()
	{
		if( null == m_owner )
			return;
		if( !m_isOneTimeUse )
			return;
		if( m_hasBeenOneTimeUsed )
			return;	//Should not be able to be called on talents that have been used
		
		m_hasBeenOneTimeUsed = true;
		
		// The owner is told the talent moved to the general category, but m_category itself only
		// changes on the next addToUnit.
		if( m_category == WQTalentCategory.eWQTalentCategoryContext )
			m_owner.onTalentCategoryChanged( this, WQTalentCategory.eWQTalentCategory );
	}
	
	
	public bool		m_addToTalents
	{
		// Each setter clears its bit field and then ORs in the new value. For example, setting
		// this flag on flags 0b10 gives (0b10 & ~1) | 1 = 0b11.
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(1<<0)) | (((value?1:0)&1)<<0); }
		get{ return 0 != ((m_talentFlags[0]>>0)&1); }
	}
	public bool		m_displayAutomatically
	{
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(1<<1)) | (((value?1:0)&1)<<1); }
		get{ return 0 != ((m_talentFlags[0]>>1)&1); }
	}
	public int		m_isPositiveEffect
	{
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(1<<2)) | (((value&1)&1)<<2); }
		get{ return ((m_talentFlags[0]>>2)&1); }
	}
	public int		m_statusEffectType
	{
		// Three bits hold values 0 to 7, and larger values wrap, so 9 is stored as 1.
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(7<<3)) | (((value&7)&7)<<3); }
		get{ return ((m_talentFlags[0]>>3)&7); }
	}
	public bool		m_isOneTimeUse
	{
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(1<<6)) | (((value?1:0)&1)<<6); }
		get{ return 0 != ((m_talentFlags[0]>>6)&1); }
	}
	public bool		m_hasBeenOneTimeUsed
	{
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(1<<7)) | (((value?1:0)&1)<<7); }
		get{ return 0 != ((m_talentFlags[0]>>7)&1); }
	}
	public bool		m_isDisplayingOptions
	{
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(1<<8)) | (((value?1:0)&1)<<8); }
		get{ return 0 != ((m_talentFlags[0]>>8)&1); }
	}
	public int		m_manaCost
	{
		// Six bits at position 9 give a range of 0 to 63.
		set{ m_talentFlags[0] = (m_talentFlags[0]&~(63<<9)) | (((value&63)&63)<<9); }
		get{ return ((m_talentFlags[0]>>9)&63); }
	}
}
