/// <summary>
/// Shows an end-of-dungeon XP report for each player warrior in up to four frames. showXPReports
/// creates the reports, starts their fill animations and moves each warrior's dungeon XP and gold
/// onto the matching adventure party unit. gameUpdate ticks every report. When a report signals its
/// animation finished, the tap-to-continue label appears, and only after that does
/// onContinuePressed mark the report finished for isReportFinished. Hiding the overlay removes and
/// forgets the reports.
/// </summary>
public class OverlayRewardXP : OverlayComponent, WarriorXPReportViewDelegate
{
	private NSArray<UIView> m_reportFrames;
	private ELROREL.UILabel m_tapToContinueLabel;

	public OverlayRewardXP()
	{
		m_reportViews = null;
		m_isReportFinished = false;
		m_reportAnimationFinished = false;
	}

	NSMutableArray m_reportViews;
	bool m_isReportFinished;
	bool m_reportAnimationFinished;

	public virtual void onContinuePressed()
	{
		if(m_reportAnimationFinished)
		{
			// Presses before a report animation has finished are ignored.
			m_isReportFinished = true;
		}
	}

	public virtual void showXPReports()
	{
		UnitGroup playerGroup = Dungeon.it().getPlayerUnitGroup();
		if(playerGroup == null)
		{
			return;
		}

		int numWarriors = playerGroup.getUnitCount();

		m_reportAnimationFinished = false;
		m_isReportFinished = false;
		// Hidden until a report reports its animation finished.
		m_tapToContinueLabel.alpha = 0;

		//Do for live warriors
		for(int i = 0; i < numWarriors; i++)
		{
			Unit currentUnit = playerGroup.getUnit(i);

			WarriorXPReportView report = (WarriorXPReportView)(new WarriorXPReportView()).initWithUnit(currentUnit);
			// Frames are indexed by warrior slot, so the group must not hold more units than there
			// are frames.
			UIView frame = m_reportFrames.objectAtIndex(i);
			frame.alpha = 1;

			report.setDelegate(this);
			// Duration is dungeon XP over 500 per level step; example: 1000 XP at level 1 gives
			// 1000 / (500 * 2) = 1 second.
			report.beginAnimation(currentUnit.getMetadata().getDungeonXP() / (500.0f * (currentUnit.getMetadata().getLevel() + 1)));
			frame.addSubview(report);
			m_reportViews.addObject(report);

			// Remove from dungeon-XP tracker - and add on to adventure controller
			WQWarriorType warriorType = currentUnit.getMetadata().getWarriorTypeID();
			Unit adventureUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(warriorType);
			adventureUnit.getMetadata().addDungeonXP(currentUnit.getMetadata().getDungeonXP());
			adventureUnit.getMetadata().addDungeonGold(currentUnit.getMetadata().getDungeonGold());

			// And finally!
			adventureUnit.getMetadata().transferFromDungeon();

			// Remove on higher difficulties
			if(Adventure.it().getDifficulty() == eDifficulty.eDifficultyHardcore)
			{
				// On hardcore, a warrior that is dead and not placed is removed from the party
				// after its XP transfer.
				if(!currentUnit.isAlive() && !currentUnit.isPlaced())
				{
					Adventure.it().getParty().killWarrior(warriorType);
				}
			}
		}

		Adventure.it().getParty().getStash().resetUsesOnAllItems();

		// And then the rest
		for(int i = numWarriors; i < 4; i++)
		{
			UIView frame = m_reportFrames.objectAtIndex(i);
			frame.alpha = 0;
		}
	}

	public virtual bool isReportFinished()
	{
		return m_isReportFinished;
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if(base.initWithViewofType(view, theType) != null)
	  {
	    this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
	    this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;

	    this.showAnimationDuration = 0.25f;
	    this.hideAnimationDuration = 0.25f;

	    //set the position
	    this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2, (this.m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);

	    this.isPortrait = false;

	    // Allocate and create the report views
	    m_reportViews = new NSMutableArray();
	  } //End method-scope

		return this;
	}

	void dealloc()
	{
		// Finalise
		m_reportViews.release();
		m_reportFrames.release();
		m_tapToContinueLabel.release();
		base.dealloc();
	}

	public override void gameUpdate(float timeStep)
	{
		base.gameUpdate(timeStep);	// hide/show animations

		// Do this regardless of if WE are animating...?
		foreach (WarriorXPReportView report in m_reportViews)
		{
			report.gameUpdate(timeStep);
		}
	}

	public override void onAnimationOutFinished()
	{
		foreach (UIView report in m_reportViews)
		{
			report.removeFromSuperview();
		}

		// Emptied so the next showXPReports starts with no leftover reports.
		m_reportViews.removeAllObjects();
		base.onAnimationOutFinished();
	}

	#region Warrior XP Report View Delegate

	public void onReportAnimationFinished()
	{
		m_reportAnimationFinished = true;
		m_tapToContinueLabel.alpha = 1;
	}

	#endregion
}
