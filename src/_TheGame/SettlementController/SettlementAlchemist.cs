/// <summary>
/// Settlement location that reports the alchemist as its ID.
/// </summary>
public class SettlementAlchemist : SettlementLocationController
{
	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationAlchemist;
	}
}
