/// <summary>
/// Keeps a set of prerequisite names as keys of one dictionary, each mapped to boolean true;
/// removing a name deletes its key. hasPrerequisite returns false for a missing key and otherwise
/// the stored boolean. Saving writes the whole dictionary under prerequisite, and loading reads it
/// back, leaving it null when the given dictionary is null.
/// </summary>
public class PrerequisiteSet
{
	NSMutableDictionary m_dictionary;

	public PrerequisiteSet()
	{
		m_dictionary = new NSMutableDictionary();
	}
	public PrerequisiteSet( NSMutableDictionary dictionary )
	{
		bool doSave = false;
		if ( dictionary != null )
		{
			if ( !( doSave ) )
			{
				m_dictionary = (NSMutableDictionary)dictionary.objectForKey( "prerequisite" );
			}
		}
	}
	public virtual void Dispose()
	{
		ExtensionMethods.Extensions.release( m_dictionary );
	}

	public virtual void _saveDictionary( NSMutableDictionary dictionary )
	{
		bool doSave = true;
		if ( doSave )
		{
			dictionary.setObjectforKey( m_dictionary, "prerequisite" );
		}
	}

	public void addPrerequisite( string prerequisite )
	{
		m_dictionary.setObjectforKey( NSNumber.numberWithBool( true ), prerequisite );
	}

	public void removePrerequisite( string prerequisite )
	{
		m_dictionary.removeObjectForKey( prerequisite );
	}

	public bool hasPrerequisite( string prerequisite )
	{
		DictionaryValueItem hasPrerequisite = (DictionaryValueItem)m_dictionary.objectForKey( prerequisite );
		if ( hasPrerequisite == null )
		{
			return false;
		}
		return hasPrerequisite.boolValue();
	}
}
