/*
 * A reference-counted singleton that caches talent rows from the Talents table, keyed by the
 * talent id as a string. initialise creates the instance on its first call and adds a reference
 * each time. destroy drops a reference and disposes the instance when the count reaches zero or
 * when forced. getDictionaryForTalentWithID queries and converts a row only on the first request
 * for an id. updateTalentDictionary merges that cached entry into a talent's own dictionary, which
 * IUnitTalent's constructor relies on.
 */
using ExtensionMethods;

public class TalentManager
{
	/// <summary>
	/// The count is static, so it belongs to the class rather than to the current singleton
	/// instance.
	/// </summary>
	public static int s_refCount;

	private NSMutableDictionary m_databaseEntries;
		
	public TalentManager()
	{
		m_databaseEntries = new NSMutableDictionary();
	}
	
	
	private static TalentManager s_singleton = null;
	public static TalentManager initialise()
	{
		if( null == s_singleton )
		{
			s_singleton = new TalentManager();
		}
		s_singleton.addReference();
		return s_singleton;
	}
	
	public static void destroy(int forced = 0)
	{
		s_singleton.removeReference();
		if( s_singleton.getReferenceCount() == 0 || forced != 0)
		{
			if( null != s_singleton ){
				s_singleton.Dispose();
			}
			s_singleton = null;
		}
	}
	
	public static TalentManager it()
	{
		return s_singleton;
	}
	
	public static bool isActive()
	{
		return null == s_singleton ? false : true;
	}
	
	protected void removeReference( int count = 1 )
	{
		s_refCount -= count;
	}
	public void addReference(){ ++s_refCount; }
	public int getReferenceCount(){ return s_refCount; }
	
	
	public virtual void Dispose()
	{
		m_databaseEntries.release();
	}
	
	public NSDictionary getDictionaryForTalentWithID( int talentID )
	{
		NSMutableDictionary talentDict = (NSMutableDictionary)m_databaseEntries.objectForKey( talentID.ToString() );
		if( null == talentDict )
		{
			string query = NSString.stringWithFormat( "SELECT * FROM Talents WHERE id=%i", talentID );
			SQLResult result = new SQLResult( Database.it().queryDatabase( query ) );
			
			// The row is converted using base_talent_name as its type column. iconID,
			// talent_category_id and display_name are then copied from the same row, which are the
			// keys IUnitTalent reads.
			talentDict = UnitTalentFactory.it().convertSQLDictionaryToGameDictionary( "base_talent_name", result.getSQLRow(0) );
			
			talentDict.setObjectforKey( result.intForColumn( 0, "iconID" ), "iconID" );
			talentDict.setObjectforKey( result.intForColumn( 0, "talent_category_id" ), "talent_category_id" );
			talentDict.setObjectforKey( result.stringForColumn( 0, "display_name" ), "display_name" );
			
			// Caching by id string means later requests for the same id skip the query.
			m_databaseEntries.setObjectforKey( talentDict, talentID.ToString() );
		}
		
		return talentDict;
	}
	
	public void updateTalentDictionary( NSMutableDictionary dict )
	{
		DictionaryValueItem val = dict.objectForKey( "id" );
		// A dictionary without "id" is left unchanged.
		if( null == val ) return;
		
		NSDictionary talentDict = getDictionaryForTalentWithID( val.intValue() );
		
		dict.addEntriesFromDictionary( talentDict );
	}
}
