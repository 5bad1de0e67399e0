// the settlement's square: the party's warriors, the places to go (the general ones and those of the selected warrior) and the way out
public class SettlementHomeController : UIViewController, WQWarriorSlideDelegate, WQLocationPanelDelegate
{
	public ELROREL.UIButton m_GoAdventuringButton;
	private ELROREL.UILabel m_settlementName;
	private WQWarriorSlide m_warriorSlide;
	private UIView m_generalLocationsView;
	private UIView m_warriorLocationsView;

	private WQLocationsPanel m_generalLocations;
	private WQLocationsPanel m_warriorLocations;
	private SettlementStateHome m_homeState;

	public SettlementHomeController()
	{
	}

	/// <summary>
	/// Loads the view, puts one locations panel in each of the two container views, makes this
	/// object the delegate of both panels and of the warrior slide, and shows the current map
	/// location's name. A warrior is chosen when none is selected, then refresh builds the panels,
	/// so they are filled before the controller is returned.
	/// </summary>
	public virtual object initSettlementHome(SettlementStateHome homeState)
	{
		base.initWithNibNamebundle(null, null);

		m_homeState = homeState;

		m_generalLocations = (WQLocationsPanel)new WQLocationsPanel().initWithNibNamebundle(null, null);
		m_generalLocations.delegateVar = this;
		m_generalLocationsView.addSubview(m_generalLocations.view);

		m_warriorLocations = (WQLocationsPanel)new WQLocationsPanel().initWithNibNamebundle(null, null);
		m_warriorLocations.delegateVar = this;
		m_warriorLocationsView.addSubview(m_warriorLocations.view);

		m_warriorSlide.slideDelegate = this;

		m_settlementName.text = Adventure.it().getMapStatus().getCurrentLocation().getDisplayName();

		// With no warrior selected, the first entry of the full party array becomes the selection;
		// an empty party leaves it at eWQWarriorNone, and refresh then builds the warrior panel
		// for that value.
		if (SettlementScreen.it().getSelectedWarrior() == WQWarriorType.eWQWarriorNone)
		{
			NSMutableArray<int> party = Adventure.it().getParty().getFullPartyArray();
			if (party.count() > 0)
			{
				SettlementScreen.it().setSelectedWarrior((WQWarriorType)party.objectAtIndex(0));
			}
		}

		refresh();
		return this;
	}

	public virtual void refresh()
	{
		// The selected warrior comes from the settlement screen, so it is kept when this
		// controller is made again.
		WQWarriorType warriorType = SettlementScreen.it().getSelectedWarrior();

		// The slide is refreshed before its selection is set; the general panel is always built
		// without a warrior.
		m_warriorSlide.refresh();
		m_warriorSlide.setSelectedWarrior(warriorType);

		m_generalLocations.setupForNonSpecific();
		m_warriorLocations.setupForSpecific(warriorType);
	}

	public virtual void onGoAdventuringPressed()
	{
		// Leaving is sent as the named meta-game action "settlement_leave", and the sound plays
		// after the action is handed off.
		MetaGameActionManager.it().onAction(new MetaGameActionBasic("settlement_leave"));
		AudioManager.it().playSFX(GlobalMembersMetaGameEnums.s_hud_option, eAudioChannel.eAudioChannelUI);
	}

	public void onWarriorChanged(WQWarriorType warriorType)
	{
		// A change to no warrior is ignored, so the previous selection and its panel stay as they
		// were.
		if (warriorType == WQWarriorType.eWQWarriorNone)
		{
			return;
		}

		SettlementScreen.it().setSelectedWarrior(warriorType);
		// Only the warrior panel is rebuilt here, because the general panel does not take a
		// warrior.
		m_warriorLocations.setupForSpecific(warriorType);
	}

	public bool getShowGameCenterInWarriorList()
	{
		// Game Center is kept out of the warrior list, and its selection callback does nothing.
		return false;
	}

	public void onGameCenterSelected()
	{
	}

	public void onLocationPressed(WQSettlementLocation locationID)
	{
		// A press from either panel arrives here and is passed to the home state unchanged.
		m_homeState.onSettlementLocationEnterRequested(locationID);
	}
}
