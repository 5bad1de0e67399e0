/// <summary>
/// Slides in from the left and shows which map region the party is in, plus red-quest progress for
/// three regions. show finds the current location's region in the database and writes its name. It
/// fills each region's completed/total label, dims every region but the current one to 0.7 alpha,
/// and then sets up MapFocus on this panel. hide destroys MapFocus before the base hide runs. The
/// fast travel button passes a fast_travel action to the meta game, and the overlay is not modal.
/// </summary>
public class OverlayRegionInfo : OverlayComponent, MessageBoxDelegate
{
	public OverlayRegionInfo()
	{
	}

	private ELROREL.UILabel m_regionName;
	private ELROREL.UILabel m_stirlandName;
	private ELROREL.UILabel m_stirlandQuestsCompleted;
	private ELROREL.UILabel m_reiklandName;
	private ELROREL.UILabel m_reiklandQuestsCompleted;
	private ELROREL.UILabel m_averlandName;
	private ELROREL.UILabel m_averlandQuestsCompleted;

	public virtual void onFastTravelPressed()
	{
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("fast_travel"));
	}

	private void dealloc() //override
	{
		base.dealloc();
	}

	//@Override
	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		base.initWithViewofType(view, theType);

		this.name = "Region Info";
		this.showAnimation = OverlayAnimation.eOverlayAnimationSlideFromLeft;
		this.hideAnimation = OverlayAnimation.eOverlayAnimationSlideFromLeft;
		this.showAnimationDuration = 0.25f;
		this.hideAnimationDuration = 0.25f;
		targetTransform = new UnityEngine.Vector2(-UIViewController.getFullscreenExtraHalfWidth(), 0);

		return this;
	}

	//@Override
	public override void show()
	{
		base.show();

		// show what region we are in
		MapStatus mapStatus = Adventure.it().getMapStatus();
		// Without map status no labels are filled and MapFocus is not set up, though base.show has
		// already run.
		if (mapStatus == null)
		{
			return;
		}

		int locationID = mapStatus.getCurrentLocationID();
		// Column 0 of the result is the region id, compared against each WQMapRegion below; column
		// 1 is the region name.
		SQLResult result = new SQLResult(Database.it().queryDatabase(NSString.stringWithFormat("SELECT MapRegion.id, MapRegion.name FROM MapRegion INNER JOIN MapLocation ON MapLocation.map_region_id=MapRegion.id WHERE MapLocation.id=%i", locationID)));
		int highlightRegion = (int)result.intForColumnIndex(0);
		m_regionName.text = result.stringForColumnIndex(0, 1);

		// The three arrays are parallel, so index i pairs a region with its count label and name
		// label; the loop bound of 3 must match their lengths.
		WQMapRegion[] regions = new WQMapRegion[] { WQMapRegion.eWQMapRegionFirst, WQMapRegion.eWQMapRegionReikland, WQMapRegion.eWQMapRegionAverland };
		ELROREL.UILabel[] completeLabels = new ELROREL.UILabel[] { m_stirlandQuestsCompleted, m_reiklandQuestsCompleted, m_averlandQuestsCompleted };
		ELROREL.UILabel[] regionNames = new ELROREL.UILabel[] { m_stirlandName, m_reiklandName, m_averlandName };

		for (int i = 0; i < 3; ++i)
		{
			int total = GlobalMembersQuestHelper.getRedQuestCountForRegion(regions[i]);
			int complete = GlobalMembersQuestHelper.getCompleteQuestsForRegion(regions[i]);

			// For example, 2 complete out of 5 red quests reads 2/5; the current region's labels
			// show at full alpha and the others at 0.7.
			completeLabels[i].text = NSString.stringWithFormat("%i/%i", complete, total);
			completeLabels[i].alpha = (highlightRegion == (int)regions[i]) ? 1.0f : 0.7f;
			regionNames[i].alpha = (highlightRegion == (int)regions[i]) ? 1.0f : 0.7f;
		}

        MapFocus.initialise(this.view.unityPanel.transform);
	}

	//@Override
	public override void hide()
	{
        // MapFocus is destroyed before the base hide, undoing the setup done at the end of show.
        MapFocus.destroy();
		base.hide();
	}

	public void onMessageBoxButtonSelected(eMessageBoxButtonIndex response)
	{
	}

	public override bool IsModal()
	{
		return false;
	}
}
