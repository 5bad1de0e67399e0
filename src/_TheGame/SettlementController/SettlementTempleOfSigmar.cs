/// <summary>
/// Settlement location that reports the Temple of Sigmar as its ID.
/// </summary>
public class SettlementTempleOfSigmar : SettlementLocationController
{
	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationTempleOfSigmar;
	}
}
