/*
 * Wraps one value taken from an NSDictionary, letting callers chain lookups, deep-copy, print,
 * compare and cast it. objectForKey on anything but a dictionary answers an empty item instead of
 * throwing, so a chain past a missing level ends empty. Equality goes by the held objects, with an
 * empty item equal to a null reference.
 */
using System.Collections;
using System.IO;
using ExtensionMethods;

// a value held in an NSDictionary; a missing key answers an item holding null, which compares equal to null
public class DictionaryValueItem : NSObject
{
	public DictionaryValueItem(object o) : base(o) { }

	public DictionaryValueItem objectForKey(string key)
	{
		NSDictionary dict = m_object as NSDictionary;
		return dict != null ? dict.objectForKey(key) : new DictionaryValueItem(null);
	}

	public DictionaryValueItem copyMutableDeep() { return new DictionaryValueItem(DeepCopy(m_object)); }

	/// <summary>
	/// Unwraps an NSObject wrapper first; a plain NSArray is rebuilt element by element into an
	/// NSMutableArray, recursing into each element, while scalars and strings come back as they
	/// are.
	/// </summary>
	public static object DeepCopy(object o)
	{
		NSObject wrapped = o as NSObject;
		if (wrapped != null) { o = wrapped.GetObject(); }
		if (o is NSDictionary) { return ((NSDictionary)o).copyMutableDeep(); }
		if (o is NSMutableArray) { return ((NSMutableArray)o).copyMutableDeep(); }
		if (o is NSArray)
		{
			NSMutableArray copy = new NSMutableArray();
			foreach (object element in (NSArray)o) { copy.Add(DeepCopy(element)); }
			return copy;
		}
		return o;
	}

	/// <summary>
	/// Dictionaries and lists start on a new line; each list element follows the prefix on its own
	/// line, nested one tab deeper; other values print as text, or "null".
	/// </summary>
	public void dump(TextWriter writer, string prefix)
	{
		if (m_object is NSDictionary)
		{
			writer.WriteLine();
			((NSDictionary)m_object).dump(writer, prefix);
		}
		else if (m_object is IList && !(m_object is string))
		{
			writer.WriteLine();
			foreach (object element in (IList)m_object)
			{
				writer.Write(prefix);
				new DictionaryValueItem(element).dump(writer, prefix + "\t");
				writer.WriteLine();
			}
		}
		else
		{
			writer.Write(m_object == null ? "null" : m_object.stringValue());
		}
	}

	public static bool operator ==(DictionaryValueItem a, DictionaryValueItem b)
	{
		// A null reference and an item holding null both count as empty; two empties are equal, an
		// empty and a full one are not.
		bool aNull = ReferenceEquals(a, null) || a.m_object == null;
		bool bNull = ReferenceEquals(b, null) || b.m_object == null;
		if (aNull || bNull) { return aNull == bNull; }
		// Otherwise the held objects' own Equals decides, so two items holding 5 are equal.
		return ReferenceEquals(a, b) || a.m_object.Equals(b.m_object);
	}

	public static bool operator !=(DictionaryValueItem a, DictionaryValueItem b) { return !(a == b); }

	/// <summary>
	/// Comparing with a raw value compares it with the held object, so an item holding "a" equals
	/// "a".
	/// </summary>
	public override bool Equals(object o) { return o is DictionaryValueItem ? this == (DictionaryValueItem)o : Equals(m_object, o); }

	public override int GetHashCode() { return m_object == null ? 0 : m_object.GetHashCode(); }

	public static explicit operator string(DictionaryValueItem item) { return item == null ? null : item.stringValue(); }
	public static explicit operator NSDictionary(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : (NSDictionary)item.m_object; }
	public static explicit operator NSMutableDictionary(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : (NSMutableDictionary)item.m_object; }
	public static explicit operator NSArray(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : (NSArray)item.m_object; }
	public static explicit operator NSMutableArray(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : (NSMutableArray)item.m_object; }
	// a list read back from a save holds plain numbers: the item keeps the typed list it is turned into
	public static explicit operator NSMutableArray<int>(DictionaryValueItem item)
	{
		if (ReferenceEquals(item, null) || item.m_object == null) { return null; }
		// Converts only once: each element goes through the intValue extension, and the item keeps
		// the typed list so later casts return that same list.
		if (!(item.m_object is NSMutableArray<int>) && item.m_object is IList)
		{
			NSMutableArray<int> typed = new NSMutableArray<int>();
			foreach (object element in (IList)item.m_object) { typed.Add(element.intValue()); }
			item.m_object = typed;
		}
		return (NSMutableArray<int>)item.m_object;
	}
	public static explicit operator NSData(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : (NSData)item.m_object; }
	public static explicit operator NSValue(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : new NSValue(item.m_object); }
	public static explicit operator NSDate(DictionaryValueItem item) { return (NSDate)item.m_object; }
}
