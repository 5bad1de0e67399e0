// the teleporter takes the party between the settlements of Stirland and Reikland and sends it out on the map there
public class SettlementTeleporter : SettlementLocationController
{
	/// <summary>
	/// Map location IDs of the two teleport destinations; getDestinationID returns 0 when neither
	/// applies.
	/// </summary>
	private const int kStirlandLocationID = 37;
	private const int kReiklandLocationID = 95;

	private ELROREL.UIButton m_teleportButton;//IBOutlet

	public override WQSettlementLocation getSettlementLocationID()
	{
		return WQSettlementLocation.eWQSettlementLocationTeleporter;
	}

	public override void onPush()
	{
		base.onPush();

		// The button works only where a destination exists, and a disabled button is drawn at half
		// opacity.
		m_teleportButton.enabled = getDestinationID() != 0;
		m_teleportButton.alpha = m_teleportButton.enabled ? 1.0f : 0.5f;
	}

	public virtual void onTeleportPressed(object sender)
	{
		int destinationID = getDestinationID();
		if (destinationID == 0)
		{
			return;
		}

		MapStatus mapStatus = Adventure.it().getMapStatus();
		// The current location is set first, then quests are generated at the destination and the
		// vendors are regenerated.
		mapStatus.setCurrentLocation(destinationID);
		Adventure.it().getQuestGenerationStatus().generateNewQuestsAtLocation(destinationID);
		mapStatus.regenerateVendors();

		// The leave flag is set before popState, so it is already in place when the pop happens.
		SettlementScreen.it().setLeaveImmediately(true);
		SettlementScreen.it().popState();
	}

	private int getDestinationID()
	{
		WQMapRegion currentRegion = Adventure.it().getMapStatus().getCurrentLocation().getRegionID();
		// The first region leads to Reikland's location and Reikland leads to Stirland's; for
		// example, standing in Reikland returns 37. Any other region gets 0, which disables the
		// button.
		if (currentRegion == WQMapRegion.eWQMapRegionFirst)
		{
			return kReiklandLocationID;
		}
		else if (currentRegion == WQMapRegion.eWQMapRegionReikland)
		{
			return kStirlandLocationID;
		}
		return 0;
	}
}
