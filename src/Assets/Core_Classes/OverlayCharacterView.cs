using System;

// the inventory and character screen: the warrior's items of each quality, the party's stash and the warrior's characteristics
public class OverlayCharacterView : OverlayComponent, RGDragAreaDelegate
{
	private ELROREL.UILabel m_warriorName;
	private CharacterSheetView m_characterSheetView;
	private WQInventoryView m_greenInventoryView;
	private WQInventoryView m_blueInventoryView;
	private WQInventoryView m_orangeInventoryView;
	private WQInventoryView m_stashView;
	private RGDragArea m_dragArea;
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
			m_greenInventoryView.setBackingQuality(WQItemQuality.eWQItemQualityCommon);
			m_blueInventoryView.setBackingQuality(WQItemQuality.eWQItemQualitySuperior);
			m_orangeInventoryView.setBackingQuality(WQItemQuality.eWQItemQualityLegendary);
			m_dragArea.delegateVar = this;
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
			resetDragArea();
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
		resetDragArea();
	}

	// the sockets are the item views of the inventories, made anew with each refresh
	private void resetDragArea()
	{
		m_dragArea.deactivateDragArea();
		m_dragArea.activateDragArea();
	}

	private WQInventoryView getInventoryView(int inventoryID)
	{
		switch ((InventorySelect)inventoryID)
		{
			case InventorySelect.eInventorySelectGreen:
				return m_greenInventoryView;
			case InventorySelect.eInventorySelectBlue:
				return m_blueInventoryView;
			case InventorySelect.eInventorySelectOrange:
				return m_orangeInventoryView;
			case InventorySelect.eInventorySelectStash:
				return m_stashView;
		}
		return null;
	}

	// a warrior's inventory takes only the items of its quality that the warrior can equip; the stash takes anything
	private bool canPlaceItem(ItemInstance item, int inventoryID)
	{
		if (!GlobalMembersCharacterInventoryController.isPlayerInventory(inventoryID))
		{
			return true;
		}
		if (item.getItemQuality() != (WQItemQuality)(inventoryID + 1))
		{
			return false;
		}
		return item.canWarriorEquip(GlobalMembersCharacterInventoryController.m_currentWarrior);
	}

	// moves (or swaps) the item of one slot into another: what leaves the warrior is unequipped, what reaches him equipped
	private void moveItem(int fromID, int fromIndex, int toID, int toIndex)
	{
		WQInventoryView fromView = getInventoryView(fromID);
		WQInventoryView toView = getInventoryView(toID);
		if (fromView == null || toView == null || fromView.getInventory() == null || toView.getInventory() == null)
		{
			return;
		}

		ItemSlot fromSlot = fromView.getInventory().getItemSlot(fromIndex);
		ItemSlot toSlot = toView.getInventory().getItemSlot(toIndex);
		if (fromSlot == null || toSlot == null || fromSlot == toSlot || fromSlot.getItem() == null)
		{
			return;
		}

		ItemInstance item = fromSlot.getItem();
		ItemInstance other = toSlot.getItem();
		if (!canPlaceItem(item, toID) || (other != null && !canPlaceItem(other, fromID)))
		{
			return;
		}

		bool fromWarrior = GlobalMembersCharacterInventoryController.isPlayerInventory(fromID);
		bool toWarrior = GlobalMembersCharacterInventoryController.isPlayerInventory(toID);
		Unit warrior = Adventure.it().getParty().getWarriorUnit(GlobalMembersCharacterInventoryController.m_currentWarrior);
		UnitTalentInventory inventory = warrior != null ? (UnitTalentInventory)warrior.getTalent(UnitTalentInventory.getNameStatic()) : null;
		if (inventory == null && (fromWarrior || toWarrior))
		{
			return;
		}

		if (fromWarrior != toWarrior)
		{
			if (fromWarrior)
			{
				inventory.unequipItem(item);
			}
			else if (other != null)
			{
				inventory.unequipItem(other);
			}
		}

		ItemSlot.swapItems(fromSlot, toSlot);

		if (fromWarrior != toWarrior)
		{
			if (toWarrior)
			{
				inventory.equipItem(item, false);
			}
			else if (other != null)
			{
				inventory.equipItem(other, false);
			}
		}

		for (int inventoryID = 0; inventoryID <= (int)InventorySelect.eInventorySelectStash; ++inventoryID)
		{
			if (getInventoryView(inventoryID).getInventory() != null)
			{
				getInventoryView(inventoryID).refresh();
			}
		}
		m_characterSheetView.showUnitStats(warrior);
	}

	public void onItemTouchDown(RGDragSocket socket)
	{
	}

	public void onItemDragBegin(RGDragSocket socket)
	{
		GlobalMembersCharacterInventoryController.m_dragSourceInventoryID = (InventorySelect)socket.customID1;
		GlobalMembersCharacterInventoryController.m_socketID = socket.customID2;
	}

	public void onItemDragOverBegin(RGDragSocket socket)
	{
		socket.isHighlighted = true;
		socket.onSocketStatusChanged();
	}

	public void onItemDragOverEnd(RGDragSocket socket)
	{
		socket.isHighlighted = false;
		socket.onSocketStatusChanged();
	}

	public void onItemDragEndDropitemBegan(RGDragSocket socket, RGDragSocket began)
	{
		socket.isHighlighted = false;
		socket.onSocketStatusChanged();
		moveItem(began.customID1, began.customID2, socket.customID1, socket.customID2);
	}

	public void onItemDragEndNoDropitemBegan(RGDragSocket socket, RGDragSocket began)
	{
	}
}
