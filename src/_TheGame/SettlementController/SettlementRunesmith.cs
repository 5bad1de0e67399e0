/// <summary>
/// Settlement location that reports the dwarf runesmith as its ID.
/// </summary>
public class SettlementRunesmith : SettlementLocationController
{
	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationDwarfRunesmith;
	}
}
