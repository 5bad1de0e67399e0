using UnityEngine;

public static class GlobalMembersKitAsset
{

    static internal string s_armourBaseName = "armour_base";
    static internal string s_helmetBaseName = "helmet_base";
    static internal string s_cloakBaseName = "cloak_base";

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

}
