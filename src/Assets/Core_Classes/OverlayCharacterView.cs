/*
 * Shows one warrior's name, stats and three inventories (common, superior and legendary) beside
 * the party's stash, and lets items be dragged between slots or onto a bin. The current warrior is
 * kept in GlobalMembersCharacterInventoryController.m_currentWarrior: show picks it through
 * getWarriorToShow, and the warrior slide changes it through onWarriorChanged. Every drag socket
 * carries an inventory id in customID1 and a slot index in customID2. The drop handler turns these
 * into a moveItem or trashItem call, and both end by redrawing through refreshItems.
 * startDisplaying sets m_displaying, and gameUpdate re-requests the component each frame until the
 * close button, Escape or joystick button 1 clears it.
 */
using System;

// the inventory and character screen: the warrior's items of each quality, the party's stash and the warrior's characteristics
public class OverlayCharacterView : OverlayComponent, RGDragAreaDelegate, WQWarriorSlideDelegate, OverlayChangeNameDelegate
{
	private ELROREL.UILabel m_warriorName;
	private CharacterSheetView m_characterSheetView;
	private WQInventoryView m_greenInventoryView;
	private WQInventoryView m_blueInventoryView;
	private WQInventoryView m_orangeInventoryView;
	private WQInventoryView m_stashView;
	private RGDragArea m_dragArea;
	private WQWarriorSlide m_warriorSlide;
	/// <summary>
	/// The bin socket carries the trash id, which the drop handler checks before anything else.
	/// </summary>
	private RGDragSocket m_trashSocket;
	private UIView m_tutorialHighlight;
	private ELROREL.UIButton m_closeButton;

	/// <summary>
	/// Set by startDisplaying and cleared by onClosePressed; it gates the per-frame show request.
	/// </summary>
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
			// Centres the overlay on both axes inside the core view.
			this.targetTransform = new UnityEngine.Vector2((this.m_coreView.bounds.size.width - this.view.bounds.size.width) / 2f, (this.m_coreView.bounds.size.height - this.view.bounds.size.height) / 2f);
			this.isPortrait = false;

			m_characterSheetView.setupOutletCollection();
			// Each quality view is bound to the quality it displays; canPlaceItem separately ties
			// an inventory id to its quality.
			m_greenInventoryView.setBackingQuality(WQItemQuality.eWQItemQualityCommon);
			m_blueInventoryView.setBackingQuality(WQItemQuality.eWQItemQualitySuperior);
			m_orangeInventoryView.setBackingQuality(WQItemQuality.eWQItemQualityLegendary);
			// This object receives all drag and drop callbacks from the drag area.
			m_dragArea.delegateVar = this;
			m_warriorSlide.slideDelegate = this;
			m_trashSocket.customID1 = (int)InventorySelect.eInventorySelectTrash;
			// The tutorial highlight stays invisible until setEnableTutorialHighlight turns it on.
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

		// The current warrior is chosen before the slide refreshes so that the slide's selection
		// matches it.
		GlobalMembersCharacterInventoryController.m_currentWarrior = getWarriorToShow();
		// Inside a dungeon the slide lists only the dungeon party; elsewhere it lists the whole
		// party.
		m_warriorSlide.mode = Dungeon.isActive() ? WQWarrioSlideMode.eWQWarriorSlideModeDungeonParty : WQWarrioSlideMode.eWQWarriorSlideModeFullParty;
		m_warriorSlide.refresh();
		m_warriorSlide.setSelectedWarrior(GlobalMembersCharacterInventoryController.m_currentWarrior);
		refresh();
	}

	public void onWarriorChanged(WQWarriorType warriorType)
	{
		// Choosing no warrior, or the warrior already shown, does not trigger a refresh.
		if (warriorType == WQWarriorType.eWQWarriorNone || warriorType == GlobalMembersCharacterInventoryController.m_currentWarrior)
		{
			return;
		}

		GlobalMembersCharacterInventoryController.m_currentWarrior = warriorType;
		refresh();
	}

	/// <summary>
	/// The warrior list shows no Game Center entry, so onGameCenterSelected has nothing to do.
	/// </summary>
	public bool getShowGameCenterInWarriorList()
	{
		return false;
	}

	public void onGameCenterSelected()
	{
	}

	public virtual void onClosePressed()
	{
		// Clears the flag only; from then on gameUpdate stops re-requesting the component.
		m_displaying = false;
	}

	// a tap on the warrior's name lets the player rename him
	public virtual void onWarriorNamePressed()
	{
		Unit warrior = Adventure.it().getParty().getWarriorUnit(GlobalMembersCharacterInventoryController.m_currentWarrior);
		if (warrior == null)
		{
			return;
		}

		OverlayChangeName changeName = (OverlayChangeName)OverlayManager.it().getComponent(OverlayComponentType.eOverlayChangeName);
		// This object is set as the rename overlay's delegate, so onChangeNameFinished refreshes
		// the shown name.
		changeName.changeNameDelegate = this;
		changeName.setupForUnit(warrior);
	}

	public void onChangeNameFinished()
	{
		refresh();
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

		// A back key closes the overlay and returns before the show request, so nothing re-shows
		// it in that frame.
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
		// In a dungeon, only a friend selected during the player's turn counts; any other dungeon
		// state falls through to the first party member, and the settlement is not checked.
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

		// With an empty party the result is eWQWarriorNone, which refresh shows as a blank name.
		NSMutableArray<int> party = Adventure.it().getParty().getReleventPartyArray();
		if (party.count() > 0)
		{
			return (WQWarriorType)party.objectAtIndex(0);
		}
		return WQWarriorType.eWQWarriorNone;
	}

	private void refresh()
	{
		// The stash is set even when no warrior is found.
		m_stashView.setInventory(Adventure.it().getParty().getStash());
		m_stashView.matchWarriorType(GlobalMembersCharacterInventoryController.m_currentWarrior);

		Unit warrior = Adventure.it().getParty().getWarriorUnit(GlobalMembersCharacterInventoryController.m_currentWarrior);
		if (warrior == null)
		{
			// With no warrior, the name is blanked while the stats sheet and the quality views
			// keep what they showed before.
			m_warriorName.text = string.Empty;
			resetDragArea();
			return;
		}

		m_warriorName.text = warrior.getName();
		m_characterSheetView.showUnitStats(warrior);

		// A warrior without the inventory talent leaves the three quality views on their previous
		// inventories.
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

	/// <summary>
	/// Maps an inventory id to its view. The trash id and any unknown id give null, and callers
	/// treat null as nothing to do.
	/// </summary>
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
		// The stash, or any non-player inventory, accepts any item.
		if (!GlobalMembersCharacterInventoryController.isPlayerInventory(inventoryID))
		{
			return true;
		}
		// An inventory accepts only items whose quality value is its id plus one; for example, id
		// 0 takes only quality value 1.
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
		// Dropping onto the same slot, or dragging an empty slot, moves nothing.
		if (fromSlot == null || toSlot == null || fromSlot == toSlot || fromSlot.getItem() == null)
		{
			return;
		}

		ItemInstance item = fromSlot.getItem();
		ItemInstance other = toSlot.getItem();
		// A swap must work both ways: the target accepts the dragged item, and the source accepts
		// whatever comes back from the target.
		if (!canPlaceItem(item, toID) || (other != null && !canPlaceItem(other, fromID)))
		{
			return;
		}

		bool fromWarrior = GlobalMembersCharacterInventoryController.isPlayerInventory(fromID);
		bool toWarrior = GlobalMembersCharacterInventoryController.isPlayerInventory(toID);
		Unit warrior = Adventure.it().getParty().getWarriorUnit(GlobalMembersCharacterInventoryController.m_currentWarrior);
		UnitTalentInventory inventory = warrior != null ? (UnitTalentInventory)warrior.getTalent(UnitTalentInventory.getNameStatic()) : null;
		// Any move into or out of a warrior inventory needs the inventory talent; stash-to-stash
		// moves do not.
		if (inventory == null && (fromWarrior || toWarrior))
		{
			return;
		}

		// Equipment changes only when an item crosses between the warrior and the stash. For
		// example, dragging a stash item onto a warrior slot holding X unequips X first, swaps the
		// two, then equips the stash item.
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

		// Redraws every inventory view and the stats, since equipping changes what the sheet
		// shows.
		refreshItems(warrior);
	}

	// an item dropped on the bin is thrown away (unequipped first), unless it can't be
	private void trashItem(int fromID, int fromIndex)
	{
		WQInventoryView fromView = getInventoryView(fromID);
		if (fromView == null || fromView.getInventory() == null)
		{
			return;
		}

		ItemSlot fromSlot = fromView.getInventory().getItemSlot(fromIndex);
		if (fromSlot == null || fromSlot.getItem() == null)
		{
			return;
		}

		ItemInstance item = fromSlot.getItem();
		// An item that cannot be discarded stays where it is, and a message box explains why.
		if (!item.getItemTemplate().isTrashable())
		{
			OverlayMessageBox messageBox = (OverlayMessageBox)OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
			messageBox.prepareToDisplayMessagewithTitledelegate(Localisation.GetLocalisedString("YOU_CANNOT_DISCARD"), Localisation.GetLocalisedString("YOU_CANNOT_DISCARD_TITLE"), null);
			messageBox.displayWithCenterButton(Localisation.GetLocalisedString("LOC_OK"));
			return;
		}

		Unit warrior = Adventure.it().getParty().getWarriorUnit(GlobalMembersCharacterInventoryController.m_currentWarrior);
		// Only items taken from a warrior inventory are unequipped; stash items are deleted
		// directly.
		if (GlobalMembersCharacterInventoryController.isPlayerInventory(fromID) && warrior != null)
		{
			((UnitTalentInventory)warrior.getTalent(UnitTalentInventory.getNameStatic())).unequipItem(item);
		}
		fromSlot.clearSlotAndDeleteItem();

		refreshItems(warrior);
	}

	private void refreshItems(Unit warrior)
	{
		// Walks the ids from 0 up to the stash's id and redraws each view that has an inventory.
		for (int inventoryID = 0; inventoryID <= (int)InventorySelect.eInventorySelectStash; ++inventoryID)
		{
			if (getInventoryView(inventoryID).getInventory() != null)
			{
				getInventoryView(inventoryID).refresh();
			}
		}
		m_stashView.matchWarriorType(GlobalMembersCharacterInventoryController.m_currentWarrior);
		m_characterSheetView.showUnitStats(warrior);
	}

	// a press on an item shows its card; dragging the item away puts the card away
	public void onItemTouchDown(RGDragSocket socket)
	{
		WQInventoryView inventoryView = getInventoryView(socket.customID1);
		if (inventoryView == null || inventoryView.getInventory() == null)
		{
			return;
		}

		// customID2 is the slot index within the inventory that customID1 selects.
		ItemInstance item = inventoryView.getInventory().getItemInSlot(socket.customID2);
		if (item != null)
		{
			((OverlayItemCard)OverlayManager.it().getComponent(OverlayComponentType.eOverlayItemCard)).displayWithItemInstance(item.getItemTemplateID());
		}
	}

	public void onItemDragBegin(RGDragSocket socket)
	{
		OverlayItemCard itemCard = (OverlayItemCard)OverlayManager.it().getComponent(OverlayComponentType.eOverlayItemCard);
		if (itemCard.isDisplaying())
		{
			// An item card left open from the press is closed as soon as the drag starts.
			itemCard.onFinishPressed();
		}
		// Records the drag source in the shared controller state.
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
		// Here socket is the drop target and began is the drag source; a drop on the bin deletes
		// the item, and any other drop moves or swaps it.
		if (socket.customID1 == (int)InventorySelect.eInventorySelectTrash)
		{
			trashItem(began.customID1, began.customID2);
			return;
		}
		moveItem(began.customID1, began.customID2, socket.customID1, socket.customID2);
	}

	/// <summary>
	/// A drop that lands on no socket changes nothing, and the item stays in its slot.
	/// </summary>
	public void onItemDragEndNoDropitemBegan(RGDragSocket socket, RGDragSocket began)
	{
	}
}
