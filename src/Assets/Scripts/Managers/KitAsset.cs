/*
 * Offers helpers that fill an int or a Vector4 from text and report success, along with base part
 * names.
 */
using UnityEngine;

public static class GlobalMembersKitAsset
{

    static internal string s_armourBaseName = "armour_base";
    static internal string s_helmetBaseName = "helmet_base";
    static internal string s_cloakBaseName = "cloak_base";

	/// <summary>
	/// A null source yields 0 and false; otherwise int.TryParse sets target, leaving 0 on failure.
	/// </summary>
	public static bool setFromString(out int target, string source)
    {
        if (source == null)
        {
            target = 0;
            return false;
        }
        else
        {
			return int.TryParse(source, out target);
        }
    }

	/// <summary>
	/// Strips braces, parentheses and spaces from the ends, splits on commas or spaces and parses
	/// up to four invariant-culture floats; "{1, 2.5, 3, 4}" gives true, while "(1,2,3)" fills x, y
	/// and z and returns false.
	/// </summary>
	public static bool setFromString(out Vector4 target, string source)
	{
		target = new Vector4();
		if (source == null)
		{
			return false;
		}
		string[] parts = source.Trim('{', '}', '(', ')', ' ').Split(new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < parts.Length && i < 4; ++i)
		{
			float value;
			if (!float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
			{
				return false;
			}
			target[i] = value;
		}
		return parts.Length == 4;
	}

}
