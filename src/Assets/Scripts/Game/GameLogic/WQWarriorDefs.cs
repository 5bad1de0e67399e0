/// <summary>
/// Warrior types run 1 to 11; Max and its alias End are 12, while WARRIOR_NONE and EWT_INVALID
/// alias None at 0.
/// </summary>
public enum WQWarriorType
{
	eWQWarriorNone = 0,
	eWQWarriorFirst = 1,

	eWQWarriorNorseMarauder = 1,
	eWQWarriorElfWaywatcher,
	eWQWarriorDwarfIronbreaker,
	eWQWarriorGreyWizard,
	eWQWarriorDwarfTrollslayer,
	eWQWarriorWarriorPriest,
	eWQWarriorArchMage,
	eWQWarriorBrightWizard,
	eWQWarriorShadowWarrior,
	eWQWarriorOgreIrongut,
	eWQWarriorWitchHunter,
	
	eWQWarriorMax,
	WARRIOR_NONE = eWQWarriorNone, EWT_INVALID = eWQWarriorNone, eWQWarriorEnd = eWQWarriorMax
};
