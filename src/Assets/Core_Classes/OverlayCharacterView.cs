using System;

// the inventory and character screen: the warrior's items of each quality, the party's stash and the warrior's characteristics
public class OverlayCharacterView : OverlayComponent
{
	private ELROREL.UILabel m_warriorName;
	private CharacterSheetView m_characterSheetView;
	private WQInventoryView m_greenInventoryView;
	private WQInventoryView m_blueInventoryView;
	private WQInventoryView m_orangeInventoryView;
	private WQInventoryView m_stashView;
	private UIView m_tutorialHighlight;
	private ELROREL.UIButton m_closeButton;

	private bool m_displaying;

	public OverlayCharacterView()
	{
	}

	public override OverlayComponent initWithViewofType(UIView view, OverlayComponentType theType)
	{
		if (base.initWithViewofType(view, theType) != null)
		{
			this.name = "Character View";
			this.showAnimation = OverlayAnimation.eOverlayAnimationFade;
			this.hideAnimation = OverlayAnimation.eOverlayAnimationFade;
			this.showAnimationDuration = 0.25f;
			this.hideAnimationDuration = 0.25f;
			this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, (this.m_coreView.bounds.size.height - this.view.bounds.size.height) / 2f);
			this.isPortrait = false;

			m_characterSheetView.setupOutletCollection();
			m_tutorialHighlight.alpha = 0.0f;
			m_displaying = false;
		}
		return this;
	}

	public virtual void startDisplaying()
	{
		m_displaying = true;
		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterView);
	}

	public override void show()
	{
		base.show();

		GlobalMembersCharacterInventoryController.m_currentWarrior = getWarriorToShow();
		refresh();
	}

	public virtual void onClosePressed()
	{
		m_displaying = false;
	}

	public virtual void setEnableTutorialHighlight(bool enable)
	{
		m_tutorialHighlight.alpha = enable ? 1.0f : 0.0f;
	}

	public override void gameUpdate(float timeStep)
	{
		base.gameUpdate(timeStep);

		if (!m_displaying)
		{
			return;
		}

		if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.JoystickButton1))
		{
			onClosePressed();
			return;
		}

		OverlayManager.it().showComponent(OverlayComponentType.eOverlayCharacterView);
	}

	// the selected warrior: the friend selected in a dungeon, the warrior chosen in a settlement, else the first of the party
	private WQWarriorType getWarriorToShow()
	{
		if (Dungeon.isActive())
		{
			DungeonState state = Dungeon.it().getState();
			if (state != null && state.getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic())
			{
				Unit unit = ((DungeonStatePlayerTurn)state).getSelectedUnit(eSelectionType.eFriend);
				if (unit != null)
				{
					return unit.getWarriorTypeID();
				}
			}
		}
		else if (SettlementScreen.isActive() && SettlementScreen.it().getSelectedWarrior() != WQWarriorType.eWQWarriorNone)
		{
			return SettlementScreen.it().getSelectedWarrior();
		}

		NSMutableArray<int> party = Adventure.it().getParty().getReleventPartyArray();
		if (party.count() > 0)
		{
			return (WQWarriorType)party.objectAtIndex(0);
		}
		return WQWarriorType.eWQWarriorNone;
	}

	private void refresh()
	{
		m_stashView.setInventory(Adventure.it().getParty().getStash());

		Unit warrior = Adventure.it().getParty().getWarriorUnit(GlobalMembersCharacterInventoryController.m_currentWarrior);
		if (warrior == null)
		{
			m_warriorName.text = string.Empty;
			return;
		}

		m_warriorName.text = warrior.getName();
		m_characterSheetView.showUnitStats(warrior);

		UnitTalentInventory inventory = (UnitTalentInventory)warrior.getTalent(UnitTalentInventory.getNameStatic());
		if (inventory != null)
		{
			m_greenInventoryView.setInventory(inventory.getInventory(WQItemQuality.eWQItemQualityCommon));
			m_blueInventoryView.setInventory(inventory.getInventory(WQItemQuality.eWQItemQualitySuperior));
			m_orangeInventoryView.setInventory(inventory.getInventory(WQItemQuality.eWQItemQualityLegendary));
		}
	}
}
