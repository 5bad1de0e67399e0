/// <summary>
/// Settlement location that reports the alehouse as its ID.
/// </summary>
public class SettlementAlehouse : SettlementLocationController
{
	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationAlehouse;
	}
}
