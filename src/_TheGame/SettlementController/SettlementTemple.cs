/// <summary>
/// Settlement location that reports the temple as its ID.
/// </summary>
public class SettlementTemple : SettlementLocationController
{
	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationTemple;
	}
}
