/// <summary>
/// Character property indices run 0 to 16; Last and its aliases NUMPROPERTIES and MaxCharacterStat
/// are 17, toHitMelee and toHitRanged reuse 14 and 15, and speed (18) and acTotal (19) lie past
/// that count.
/// </summary>
public enum eCharacterProperty
{
	eMovement,
	eWeaponSkill,
	eBallisticSkill,
	eStrength,
	eDamageDice,
	eToughness,
	eMaxWounds,
	eInitiative,
	eAttacks,
	eLuck,
	eWillpower,
	eWisdom,
	eUnpin,
	eRangedAttacks,
	eHitModifier,
	eRangedHitModifier,
	eStrengthBaseDamage,
	eCharacterPropertyLast,
	eCharacter_NUMPROPERTIES = eCharacterPropertyLast, eMaxCharacterStat = eCharacterPropertyLast, eCharacter_toHitMelee = eHitModifier, eCharacter_toHitRanged = eRangedHitModifier,
	eCharacter_speed = eCharacterPropertyLast + 1, eCharacter_acTotal
};
