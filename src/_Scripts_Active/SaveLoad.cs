/*
 * Typed read helpers over NSMutableDictionary and NSMutableArray that return a caller-given
 * default when a key is missing or a conversion fails.
 */
using UnityEngine;
using ExtensionMethods;

public static class GlobalMembersSaveLoad
{
	/// <summary>
	/// Tries three conversions in order: a direct unbox when the stored value already is TYPE,
	/// Enum.ToObject for enum types, then Convert.ChangeType. For example, a stored 2.7 read as int
	/// gives 3, and the string "12" gives 12. Each failure is swallowed and the next step runs; a
	/// missing key or a final failure returns defaultValue.
	/// </summary>
	internal static TYPE ObjectForKey<TYPE>(NSMutableDictionary dictionary, string key, TYPE defaultValue) where TYPE : struct
	{
		DictionaryValueItem item = dictionary.objectForKey(key);
		if (item != null)
		{
			if (typeof(TYPE).IsInstanceOfType(item.pointerValue()))
				return (TYPE)item.pointerValue();
			else if (typeof(TYPE).IsEnum)
			{
				try 
				{
					TYPE returnVal = (TYPE)System.Enum.ToObject(typeof(TYPE), item.pointerValue());
					return returnVal; 
				}
				catch{}
			}
			
			try 
			{ 
				TYPE returnVal = (TYPE)System.Convert.ChangeType(item.pointerValue(), typeof(TYPE)); 
				return returnVal; 
			}
			catch { }
		}
		// ValueToNSNumber hands the value back unchanged, so this returns defaultValue boxed and
		// unboxed.
		return (TYPE)(object)GlobalMembersNSNumberHelper.ValueToNSNumber(defaultValue);
	}
	internal static System.Object ObjectForKey(NSMutableDictionary dictionary, string key)
	{
		DictionaryValueItem item = dictionary.objectForKey(key);
		if (item != null)
		{
			return item.pointerValue();
		}
		return null;
	}
	internal static string ObjectForKeyNSString(NSMutableDictionary dictionary, string key, string defaultValue)
	{
		DictionaryValueItem item = dictionary.objectForKey(key);
		if (item != null)
		{
			return item.stringValue();
		}
		return defaultValue;
	}

	/// <summary>
	/// A null array gives null, not defaultValue; a null element gives defaultValue, boxed.
	/// </summary>
	internal static System.Object ObjectAtIndex<TYPE>(NSMutableArray array, int i, TYPE defaultValue) where TYPE : struct
	{
		if (array == null)
		{
			return null;
		}
		System.Object returnVal = array.objectAtIndex(i);
		if (returnVal != null)
			return returnVal;
		return GlobalMembersNSNumberHelper.ValueToNSNumber(defaultValue);
	}
	/// <summary>
	/// A null array gives null here as well, not defaultValue.
	/// </summary>
	internal static string ObjectAtIndexNSString(NSMutableArray array, int i, string defaultValue)
	{
		if (array == null)
		{
			return null;
		}
		System.Object returnVal = array.objectAtIndex(i);
		if (returnVal != null)
			return returnVal.stringValue();
		return defaultValue;
	}

	internal static System.Object ObjectAtIndex(NSMutableArray array, int i)
	{
		if (array == null)
		{
			return null;
		}
		System.Object returnVal = array.objectAtIndex(i);
		if (returnVal != null)
			return returnVal;
		return null;
	}
}
