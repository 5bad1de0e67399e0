/*
 * Keeps a unit's characteristics in an int array indexed by eCharacterProperty, mirrored in a
 * dictionary keyed by each property's index as text, such as "3". setDictionary rereads all values
 * from the dictionary; setProperty writes the array and, when a dictionary is attached, the
 * dictionary too; CopyFrom copies only the array, without writing this sheet's dictionary.
 */
using ExtensionMethods;

// a unit's characteristics (eCharacterProperty), kept in its "charactersheet" dictionary under the property's index
public class CharacterSheet
{
	private const int kPropertyCount = (int)eCharacterProperty.eCharacterPropertyLast;

	private Unit m_owner;
	private NSMutableDictionary m_dictionary;
	private int[] m_properties = new int[kPropertyCount];

	public CharacterSheet(Unit owner, NSMutableDictionary dictionary)
	{
		m_owner = owner;
		setDictionary(dictionary);
	}

	public void CopyFrom(CharacterSheet other)
	{
		for (int i = 0; i < kPropertyCount; ++i)
		{
			m_properties[i] = other.m_properties[i];
		}
	}

	public void setDictionary(NSMutableDictionary dictionary)
	{
		m_dictionary = dictionary;
		// A null dictionary keeps the current values and turns off the write-through in
		// setProperty.
		if (m_dictionary == null)
		{
			return;
		}

		for (int i = 0; i < kPropertyCount; ++i)
		{
			m_properties[i] = m_dictionary.objectForKey(i.ToString()).intValue();
		}
	}

	public int getProperty(eCharacterProperty property)
	{
		return m_properties[(int)property];
	}

	public void setProperty(eCharacterProperty property, int value)
	{
		m_properties[(int)property] = value;
		if (m_dictionary != null)
		{
			m_dictionary.setObjectforKey(value, ((int)property).ToString());
		}
	}
}
