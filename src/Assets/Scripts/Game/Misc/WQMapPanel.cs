/*
 * Map location types run 0 to 7 from None; Quest has no value of its own and equals RedDungeon at
 * 5.
 */
using UnityEngine;

public enum WQMapLocationTypes
{
	eWQLocationtypeNone,
	
	eWQLocationTypeVillage,
	eWQLocationTypeTown,
	eWQLocationTypeCity,

	eWQLocationTypeWhiteDungeon,
	eWQLocationTypeRedDungeon,
	eWQLocationTypeBlackDungeon,
	eWQLocationTypeBlueDungeon,
	eWQLocationTypeQuest = eWQLocationTypeRedDungeon
}
