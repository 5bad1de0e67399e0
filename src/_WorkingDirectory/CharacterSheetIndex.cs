// the keys of a unit's "charactersheet" dictionary, in the order of eCharacterProperty
public enum CharacterSheetIndex
{
	/// <summary>
	/// Values start at 0 and each is a position, so inserting one shifts every index after it.
	/// </summary>
	CharacterSheetIndex_Move = 0,
	CharacterSheetIndex_WeaponSkill,
	CharacterSheetIndex_BallisticSkill,
	CharacterSheetIndex_Strength,
	CharacterSheetIndex_DamageDice,
	CharacterSheetIndex_Toughness,
	CharacterSheetIndex_Wounds,
	CharacterSheetIndex_Initiative,
	CharacterSheetIndex_Attacks,
	CharacterSheetIndex_Luck,
	CharacterSheetIndex_Willpower,
	CharacterSheetIndex_Wisdom,
	CharacterSheetIndex_EscapePinning,
	CharacterSheetIndex_RangedAttacks,
	CharacterSheetIndex_HitModifier,
	CharacterSheetIndex_RangedHitModifier,
	/// <summary>
	/// BaseDamage is the last index, 16, which makes seventeen keys in all.
	/// </summary>
	CharacterSheetIndex_BaseDamage,
}
