/*
 * Runs the end-of-combat overlay. onCombatCompleteWithState builds one hidden report view per unit
 * in the player's group and stacks them down the reports frame. onAnimationInFinished fades the
 * reports in one after another and arms a delay timer. Each frame after that, gameUpdate steps a
 * small state machine: it marks dead warriors, reveals kills in 0.25 second steps, shows the
 * continue button and waits for onContinueTapped. It then moves dungeon XP and gold onto the party
 * units and tells the reward state it is finished. A negative m_delayTimer keeps the overlay idle,
 * and a positive one holds the machine until the timer reaches zero.
 */
using UnityEngine;

public class OverlayCombatComplete : OverlayComponent
{

    private UIView                  m_reportsFrame;
    private ELROREL.UIButton                     m_continueButton;
    private NSMutableArray          m_reportViews;
    private DungeonEventRewardXP    m_state;
	/// <summary>
	/// Seconds left before gameUpdate runs the next state step. Negative pauses the whole update,
	/// and zero means a step every frame.
	/// </summary>
	private float 					m_delayTimer;
	private int						m_groupIndex;
	private int						m_iconCounterTemp;
    /// <summary>
    /// The reveal steps, in order. gameUpdate moves through them, except eWaitForUser, which only
    /// onContinueTapped leaves.
    /// </summary>
    private enum eCombatCompleteState
    {
        eShowDeadWarriors,
        eShowKills,
        eWaitForUser,
        eAwardXP,
        eComplete
    };
	private eCombatCompleteState m_ccState;

    public OverlayCombatComplete()
    {
    }

    public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
    {
        if (base.initWithViewofType(view, theType) != null)
        {
            this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
            this.showAnimationDuration = 0.25f;
            this.hideAnimationDuration = 0.25f;
            // Centres the overlay in the core view; a 1024 wide core view and a 600 wide overlay
            // give x = 212.
            this.targetTransform = new Vector2((m_coreView.bounds.size.width - this.view.bounds.size.width) / 2, (m_coreView.bounds.size.height - this.view.bounds.size.height) / 2);
            this.isPortrait = false;
            this.m_reportViews = new NSMutableArray();
			// Negative keeps gameUpdate idle until a combat report has been built and animated in.
			this.m_delayTimer = -1.0f;
			this.m_state = null;
        }
        return this;
    }

    public override void onAnimationInFinished()
    {
		// Each report fades in over 0.8 s, starting 0.4 s after the previous one. With three
		// reports the fades start at 0, 0.4 and 0.8 s and the last one ends at 1.6 s. The timer
		// becomes 1.2 + 0.8 = 2.0 s, so the state machine starts only after every fade has
		// finished.
		float delay = 0.0f;
		foreach (UIView reportView in m_reportViews)
        {
            // The closure captures this local rather than the loop variable.
            UIView viewCopy = reportView;
			UIView.animateWithDurationdelayoptionsanimationscompletion(0.8f, delay, UIViewAnimationOption.TransitionNone,
                                                            ()=>
            {
                viewCopy.alpha = 1;
            },completion:null);
            delay += 0.4f;
		}
        m_delayTimer = delay + 0.8f;
        base.onAnimationInFinished();
    }

    public override void onAnimationOutFinished()
    {
        foreach (UIView reportView in this.m_reportViews)
        {
            reportView.removeFromSuperview();
        }
        // Report views are rebuilt on every onCombatCompleteWithState call, so they are all
        // dropped once the overlay has faded out.
        this.m_reportViews.removeAllObjects();
        base.onAnimationOutFinished();
    }

    public virtual void onCombatCompleteWithState(DungeonEventRewardXP state)
    {
        m_state = state;
		this.m_ccState = eCombatCompleteState.eShowDeadWarriors;
        // The continue button stays invisible until the kill reveal is done.
        this.m_continueButton.alpha = 0f;
        // The timer stays negative here; onAnimationInFinished arms it once the fade-ins are
        // scheduled.
        this.m_delayTimer = -1f;
        UnitGroup unitGroup = Dungeon.it().getPlayerUnitGroup();
        if (unitGroup == null)
        {
            // With no player group no reports are built, and m_state still holds the new state.
            return;
        }
        int numUnits = unitGroup.getUnitCount();
        UIView lastView = null;
        float gap = 0;
        for (int i = 0; i < numUnits; ++i)
        {
            Unit unit = unitGroup.getUnit(i);
            WarriorCombatReportView reportView = new WarriorCombatReportView().initWithUnit(unit);
            // Each new report goes below the previous one in draw order.
            if (lastView != null)
            {
                this.m_reportsFrame.insertSubviewbelowSubview(reportView, lastView);
            }
            else
            {
                this.m_reportsFrame.addSubview(reportView);
            }
            reportView.postInitialise();
            lastView = reportView;
            // A death only counts on a non-zero difficulty, and only for a unit that is neither
            // alive nor placed.
            reportView.warriorIsDead = Adventure.it().getDifficulty() > 0 && !unit.isAlive() && !unit.isPlaced();
            CGRect reportFrame = reportView.bounds;
            int reportHeight = (int)reportFrame.size.height;
            // The gap is worked out from the first report's height so the rows fill the frame. A
            // frame height of 300, a report height of 80 and three units give (300 - 240) / 2 =
            // 30, so the rows sit at 0, 110 and 220. With a single unit the gap stays 0.
            if (gap == 0 && numUnits > 1)
            {
                CGRect reportsFrameBox = this.m_reportsFrame.bounds;
                int reportsHeight = (int)reportsFrameBox.size.height;
                gap = (reportsHeight - (reportHeight * numUnits)) / (numUnits - 1);
            }
            Matrix3D transform = reportView.transform;
            transform.ty = i * (reportHeight + gap);
            reportView.setTransform(transform);

            reportView.setAlpha(0.0f);
            this.m_reportViews.addObject(reportView);
            reportView.release();
        }
        this.m_groupIndex = 0;
        this.m_iconCounterTemp = 0;
    }

    public virtual void onContinueTapped()
    {
        // Taps count only while waiting for the user; every other state ignores them.
        switch (m_ccState)
        {
            case eCombatCompleteState.eWaitForUser:
                m_ccState = eCombatCompleteState.eAwardXP;
                this.m_continueButton.alpha = 0;
                break;
            default:
                break;
        }
    }

    public override void dealloc()
    {
        this.m_reportViews.release();
        this.m_reportsFrame.release();
        this.m_continueButton.release();
        base.dealloc();
    }

    public override void gameUpdate(float timeStep)
    {
        base.gameUpdate(timeStep);
        
        // A negative timer means no report is active, so the report views are not updated either.
        if (this.m_delayTimer < 0f)
        {
            return;
        }
        foreach (WarriorCombatReportView reportView in this.m_reportViews)
        {
            reportView.update(timeStep);
        }
        // Zero means no delay is pending. Otherwise the timer counts down, and the state step runs
        // only on the frame it reaches zero, where it is clamped to 0.
        if (this.m_delayTimer != 0f)
        {
            this.m_delayTimer -= timeStep;
            if (this.m_delayTimer > 0f)
            {
                return;
            }
            this.m_delayTimer = 0f;
        }
        switch (m_ccState)
        {
            // Dead warriors have their deaths shown first, and a 0.5 s pause follows only if at
            // least one was found.
            case eCombatCompleteState.eShowDeadWarriors:
                bool deadWarriors = false;
                foreach (WarriorCombatReportView reportView in this.m_reportViews)
                {
                    if (reportView.warriorIsDead)
                    {
                        reportView.showWarriorDead();
                        deadWarriors = true;
                    }
                }
                if (deadWarriors)
                {
                    this.m_delayTimer = 0.5f;
                }
				this.m_ccState = eCombatCompleteState.eShowKills;
                break;

			// Each pass asks every living warrior's report to reveal one more kill. The state ends
			// on the first pass where none has any kills left.
			case eCombatCompleteState.eShowKills:
				bool stillKilling = false;
				foreach (WarriorCombatReportView reportView in this.m_reportViews)
				{
					if (reportView.warriorIsDead)
					{
						continue;
					}
					// The non-short-circuit or makes sure every report still gets its showNextKill
					// call after one of them returns true.
					stillKilling |= reportView.showNextKill();
				}
				if (!stillKilling)
				{
				    // no more kills
                    UIView.animateWithDurationanimations(0.25f, ()=>
                    {
				        this.m_continueButton.alpha = 1;
                    });
					// The next step runs after 1 s. The state is already eWaitForUser, so the
					// continue button works straight away.
					this.m_delayTimer = 1.0f;
					this.m_ccState = eCombatCompleteState.eWaitForUser;
				}
				else
				{
					this.m_delayTimer = 0.25f;
					AudioManager.it().playSFX("sword_miss", eAudioChannel.eAudioChannelUI, false);
				}
				break;

            case eCombatCompleteState.eWaitForUser:
            break;
    
            // Adds each dungeon unit's XP and gold onto the party unit of the same warrior type.
            // XP is dropped for a unit that died on a non-zero difficulty, the same test as
            // warriorIsDead. Gold is always added before transferFromDungeon.
            case eCombatCompleteState.eAwardXP:
            {
                UnitGroup unitGroup;
                unitGroup = Dungeon.it().getPlayerUnitGroup();
                if (unitGroup != null)
                {
                    int numUnits = unitGroup.getUnitCount();
                    for (int i = 0; i < numUnits; ++i)
                    {
                        Unit unit = unitGroup.getUnit(i);
                        WQWarriorType warriorType = unit.getMetadata().getWarriorTypeID();
                        Unit partyUnit = Adventure.it().getParty().getWarriorUnitFromAdventure(warriorType);
                        if (Adventure.it().getDifficulty() == 0 || unit.isAlive() || unit.isPlaced())
                        {
                            partyUnit.getMetadata().addDungeonXP(unit.getMetadata().getDungeonXP());
                        }
                        partyUnit.getMetadata().addDungeonGold(unit.getMetadata().getDungeonGold());
                        partyUnit.getMetadata().transferFromDungeon();
                    }
                }
                this.m_ccState = eCombatCompleteState.eComplete;
            }
            break;

            // Notifies the reward state, then sets the timer negative, so gameUpdate stops until
            // the next onCombatCompleteWithState.
            case eCombatCompleteState.eComplete:
            {
                m_state.onCombatCompleteFinished();
		        m_delayTimer = -1;
                m_state = null;
                m_ccState = eCombatCompleteState.eWaitForUser;
            }
            break;
                    
            default:
            break;
        }
    }
}
