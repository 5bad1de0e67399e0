/// <summary>
/// Settlement locations run 1 to 12, with None at 0; Count is 13, so an array sized by it also has
/// an entry for None.
/// </summary>
public enum WQSettlementLocation
{
	eWQSettlementLocationNone = 0,
	eWQSettlementLocationFirst = 1,
	eWQSettlementLocationAlehouse = 1,
	eWQSettlementLocationAlchemist,
	eWQSettlementLocationDwarfRunesmith,
	eWQSettlementLocationTrainingGrounds,
	eWQSettlementLocationTemple,
	eWQSettlementLocationMarket,
	eWQSettlementLocationAdventurersGuild,
	eWQSettlementLocationTeleporter,
	eWQSettlementLocationTrollslayerShrine,
	eWQSettlementLocationTempleOfSigmar,
	eWQSettlementLocationExitSettlement,
	eWQSettlementLocationEnterSettlement,
	
	eWQSettlementLocationCount
}
