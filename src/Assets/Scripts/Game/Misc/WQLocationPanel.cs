/// <summary>
/// Callback contract invoked with a WQSettlementLocation value when a location is pressed.
/// </summary>
public interface WQLocationPanelDelegate
{
	void onLocationPressed(WQSettlementLocation locationID);
}
