/// <summary>
/// Professions run 1 to 16 after None at 0; eWQProfessionMax is 17, a count that includes None.
/// </summary>
public enum WQProfession
{
	eWQProfessionNone = 0,

	eWQProfessionBlacksmith,
	eWQProfessionFletcher,
	eWQProfessionJewelcrafter,
	eWQProfessionAlchemist,
	eWQProfessionThief,
	eWQProfessionMiller,
	eWQProfessionMusician,
	eWQProfessionJester,
	eWQProfessionEngineer,
	eWQProfessionBrewer,
	eWQProfessionMerchant,
	eWQProfessionHerbalist,
	eWQProfessionViscountsDaughter,
	eWQProfessionThatcher,
	eWQProfessionExecutioner,
	eWQProfessionLibrarian,

	eWQProfessionMax
}
