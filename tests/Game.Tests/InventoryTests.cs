/*
 * Each test boots its own game, builds a new party and opens the inventory overlay from the map
 * header (OpenInventory), or enters a dungeon, then drives the UI with input sent as NGUI
 * messages: taps, presses and drags delivered to the drag area at a socket's screen centre. The
 * assertions check both the model (the item in each slot, equipped flags, warrior properties, the
 * stash) and the labels drawn from it. Sockets, InventoryView and ItemIn resolve named views
 * through their UIOutletAssignment, so a slot index means the same in the view and in its
 * inventory. The dungeon tests read private overlay fields by reflection to reach the panels they
 * tap.
 */
using System;
using UnityEngine;
using Xunit;
using static DungeonRunner;

// The inventory screen: a warrior's items of each quality and the party's stash; items dragged between them are
// equipped and unequipped by the slot and class rules.
public class InventoryTests
{
	[Fact]
	public void TheInventoryOpensFromTheHeaderWithTheWarriorsItemsAndTheStash()
	{
		// OpenInventory asserts that the first warrior is selected, so the views shown before any
		// slide tap are the raider's.
		Party party = OpenInventory();
		Unit raider = party.getWarriorUnit(WQWarriorType.eWQWarriorFirst);

		Assert.Equal(raider.getName(), GameObject.Find("m_warriorName").GetComponent<global::UILabel>().text);
		// Sockets counts only the WQItemView subviews of the stash view, so this checks that there
		// is one socket per stash slot.
		Assert.Equal(party.getStash().getTotalSlots(), Sockets("m_stashView").Count);
		// The green view is the common-quality inventory (compared with eWQItemQualityCommon
		// below), and its slot 0 holds the worn hand axe.
		Assert.Equal(407, ItemIn("m_greenInventoryView", 0).getItemTemplateID());
		// StashIndexOf finds the helm by template ID, so the test does not depend on where the
		// stash placed it; ItemIn then reads the same slot through the view, which checks that the
		// view shows the party's own stash.
		Assert.Equal(164, ItemIn("m_stashView", StashIndexOf(party, 164)).getItemTemplateID());
		// the stash greys out what the raider can't use: the guard's round shield, not the helm
		Assert.True(Sockets("m_stashView")[StashIndexOf(party, 119)].isDisabled);
		Assert.False(Sockets("m_stashView")[StashIndexOf(party, 164)].isDisabled);
		// The label is text, so it is compared with the model's number converted to a string.
		Assert.Equal(raider.getProperty(eCharacterProperty.eToughness).ToString(), ToughnessLabel());

		// a press on an item shows its card
		Press(Sockets("m_greenInventoryView")[0]);
		// Press sends a press and a release with no move between them, which shows the card
		// instead of starting a drag.
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayItemCard); }, 60, "the item's card");
		Assert.Equal("Hand Axe", GameObject.Find("m_itemName").GetComponent<global::UILabel>().text);
		GameRunner.Tap("m_finishButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayItemCard); }, 60, "the card put away");

		// another warrior chosen on the slide: his name, his items, his characteristics
		Unit guard = party.getWarriorUnit(WQWarriorType.eWQWarriorDwarfIronbreaker);
		// The slide index is the guard's position in the full party array, not his enum value;
		// TapWarrior picks the icon at that position among the slide's WQWarriorView widgets.
		TapWarrior(party.getFullPartyArray().indexOfObject((int)WQWarriorType.eWQWarriorDwarfIronbreaker));
		Assert.Equal(guard.getName(), GameObject.Find("m_warriorName").GetComponent<global::UILabel>().text);
		UnitTalentInventory guardInventory = (UnitTalentInventory)guard.getTalent(UnitTalentInventory.getNameStatic());
		// Assert.Same requires the view to hold the guard's own inventory object after the slide
		// tap, not a copy of it.
		Assert.Same(guardInventory.getInventory(WQItemQuality.eWQItemQualityCommon), InventoryView("m_greenInventoryView").getInventory());
		Assert.Equal(guard.getProperty(eCharacterProperty.eToughness).ToString(), ToughnessLabel());

		GameRunner.Tap("m_closeButton");
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterView); }, 60, "the inventory closed");
	}

	[Fact]
	public void EquippingTheHelmAddsItsToughnessAndTakingItOffRestoresIt()
	{
		Party party = OpenInventory();
		Unit raider = party.getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		int toughness = raider.getProperty(eCharacterProperty.eToughness);
		// The index is read before the drag, while the helm is still in the stash.
		int stashIndex = StashIndexOf(party, 164);

		DragItem("m_stashView", stashIndex, "m_blueInventoryView", 0);
		ItemInstance helm = ItemIn("m_blueInventoryView", 0);
		Assert.Equal(164, helm.getItemTemplateID());
		Assert.True(helm.isEquipped());
		// The helm adds exactly 1, and the label must already show it after the single frame that
		// Drag steps.
		Assert.Equal(toughness + 1, raider.getProperty(eCharacterProperty.eToughness));
		Assert.Equal((toughness + 1).ToString(), ToughnessLabel());

		// (the helm sent the raider's felt cap to the stash's free slot: it goes back to another)
		DragItem("m_blueInventoryView", 0, "m_stashView", party.getStash().getNextFreeSlot().getIndex());
		// The target index is read when the call is made, so a free stash slot must exist at this
		// point.
		Assert.Null(ItemIn("m_blueInventoryView", 0));
		Assert.False(helm.isEquipped());
		// Taking the helm off brings toughness back to exactly its starting value.
		Assert.Equal(toughness, raider.getProperty(eCharacterProperty.eToughness));
		Assert.Equal(toughness.ToString(), ToughnessLabel());
	}

	[Fact]
	public void AnItemTheWarriorCannotEquipIsRefused()
	{
		// the round shield (119) is a common item only the guard may carry
		Party party = OpenInventory();
		int stashIndex = StashIndexOf(party, 119);
		// The axe is kept here so that Assert.Same can show it was neither replaced nor moved.
		ItemInstance handAxe = ItemIn("m_greenInventoryView", 0);

		DragItem("m_stashView", stashIndex, "m_greenInventoryView", 0);

		// A refused drop moves nothing: the shield keeps its stash slot and stays unequipped.
		Assert.Equal(119, ItemIn("m_stashView", stashIndex).getItemTemplateID());
		Assert.False(ItemIn("m_stashView", stashIndex).isEquipped());
		Assert.Same(handAxe, ItemIn("m_greenInventoryView", 0));
		Assert.True(handAxe.isEquipped());
	}

	[Fact]
	public void ATwoHandedWeaponSendsTheWornOneHandedWeaponToTheStash()
	{
		// the war maul (309, superior) takes the weapon hand and the off hand; the raider wears a hand axe (407)
		Party party = OpenInventory();
		ItemInstance handAxe = ItemIn("m_greenInventoryView", 0);
		Assert.Equal(407, handAxe.getItemTemplateID());
		Assert.True(handAxe.isEquipped());

		DragItem("m_stashView", StashIndexOf(party, 309), "m_blueInventoryView", 0);

		Assert.Equal(309, ItemIn("m_blueInventoryView", 0).getItemTemplateID());
		Assert.True(ItemIn("m_blueInventoryView", 0).isEquipped());
		// The axe's green slot is emptied, and the next lines find the axe in the stash through
		// its owning slot.
		Assert.Null(ItemIn("m_greenInventoryView", 0));
		Assert.False(handAxe.isEquipped());
		Assert.Same(party.getStash(), handAxe.getOwningItemSlot().getOwnerInventory());
	}

	[Fact]
	public void WithTheStashFullTheItemTakenOffStaysWithTheWarriorAndNothingIsLost()
	{
		// the raider wears the war maul in his blue slot, then the stash is filled: the helm dropped on the maul is worn,
		// the maul takes the helm's stash slot, and the felt cap the helm displaces stays, unworn, in its own slot
		Party party = OpenInventory();
		Unit raider = party.getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		UnitTalentInventory inventory = (UnitTalentInventory)raider.getTalent(UnitTalentInventory.getNameStatic());
		ItemInstance cap = inventory.getItemEquipped(WQItemSlot.eWQItemSlotHelmet);
		// The maul goes into blue slot 1, so the helm dropped there later has to displace it.
		DragItem("m_stashView", StashIndexOf(party, 309), "m_blueInventoryView", 1);
		ItemInstance maul = ItemIn("m_blueInventoryView", 1);
		// Free stash slots are filled one at a time until getNextFreeSlot returns null, leaving no
		// spare slot for any item the swap displaces.
		while (party.getStash().getNextFreeSlot() != null)
		{
			party.getStash().addItem(new ItemInstance(1, -1));
		}

		// The helm is still found, because filling the stash only used slots that were empty.
		DragItem("m_stashView", StashIndexOf(party, 164), "m_blueInventoryView", 1);
		ItemInstance helm = ItemIn("m_blueInventoryView", 1);
		Assert.Equal(164, helm.getItemTemplateID());
		Assert.True(helm.isEquipped());
		Assert.Same(helm, inventory.getItemEquipped(WQItemSlot.eWQItemSlotHelmet));
		// With no free slot, the maul can only have taken the stash slot the helm left.
		Assert.Same(party.getStash(), maul.getOwningItemSlot().getOwnerInventory());
		Assert.False(maul.isEquipped());
		// The displaced cap stays in the raider's common inventory, unworn, rather than being
		// lost.
		Assert.Same(inventory.getInventory(WQItemQuality.eWQItemQualityCommon), cap.getOwningItemSlot().getOwnerInventory());
		Assert.False(cap.isEquipped());

		// throwing the cap away leaves the helm worn
		Drag(Sockets("m_greenInventoryView")[cap.getOwningItemSlot().getIndex()], (UIView)GameObject.Find("m_trashSocket").GetComponent<UIOutletAssignment>().assignedTo);
		Assert.False(inventory.hasItemWithID(123));
		Assert.Same(helm, inventory.getItemEquipped(WQItemSlot.eWQItemSlotHelmet));
	}

	[Fact]
	public void AnItemDroppedOnTheBinIsThrownAwayUnlessItCannotBe()
	{
		Party party = OpenInventory();
		Unit raider = party.getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		UnitTalentInventory inventory = (UnitTalentInventory)raider.getTalent(UnitTalentInventory.getNameStatic());
		UIView bin = (UIView)GameObject.Find("m_trashSocket").GetComponent<UIOutletAssignment>().assignedTo;

		// the worn hand axe goes, and is no longer worn
		Drag(Sockets("m_greenInventoryView")[0], bin);
		Assert.Null(ItemIn("m_greenInventoryView", 0));
		Assert.False(inventory.hasItemWithID(407));
		// Throwing the worn axe away also clears the melee weapon slot.
		Assert.Null(inventory.getItemEquipped(WQItemSlot.eWQItemSlotMeleeWeapon));

		// the war maul can't be thrown away: it stays in the stash and the player is told
		int stashIndex = StashIndexOf(party, 309);
		Drag(Sockets("m_stashView")[stashIndex], bin);
		OverlayComponent mb = OverlayManager.it().getComponent(OverlayComponentType.eOverlayMessageBox);
		GameRunner.Step(5);
		// The refusal is only checked once the message box is showing; no button is tapped, so the
		// test ends with it still up.
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMessageBox); }, 30, "the message");
		// The maul is still in the same stash slot.
		Assert.Equal(309, ItemIn("m_stashView", stashIndex).getItemTemplateID());
	}

	// In a dungeon, a long press on the selected warrior's panel opens his character sheet
	[Fact]
	public void ALongPressOnTheSelectedWarriorShowsHisCharacterSheet()
	{
		EnterDungeon();
		// The state is matched by its name, polling each frame for up to 600 frames (20 seconds of
		// game time at 30 frames a second).
		GameRunner.StepUntil(delegate { return Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic(); }, 600, "the player's turn");
		// the warrior the player taps on the board
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		((DungeonStatePlayerTurn)Dungeon.it().getState()).selectUnit(warrior);
		// The overlay is fetched once; SelectedFriend reads its private selection array on every
		// poll.
		OverlaySelectedUnit selectedUnit = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		GameRunner.StepUntil(delegate { return SelectedFriend(selectedUnit) == warrior; }, 60, "the warrior's panel");

		// The friend panel is the gesture view at the eFriend index of the overlay's private
		// array.
		NSArray<UIView> gestureViews = (NSArray<UIView>)typeof(OverlaySelectedUnit).GetField("m_gestureViews", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(selectedUnit);
		GameObject panel = gestureViews.objectAtIndex((int)eSelectionType.eFriend).unityWidget.gameObject;
		// The overlay's state is part of the failure message, so a timeout shows what state it was
		// stuck in.
		GameRunner.StepUntil(delegate { return panel.activeInHierarchy; }, 120, "the warrior's panel shown (overlay " + selectedUnit.state + ")");
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		UICamera.currentTouch = touch;
		// A long press is a press held for 20 frames, about two-thirds of a second at 1/30 s a
		// frame, and then released.
		panel.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(20);
		panel.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		// currentTouch is cleared so that later input does not read this touch.
		UICamera.currentTouch = null;
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterSheet); }, 60, "the character sheet");

		OverlayCharacterSheet sheet = (OverlayCharacterSheet)OverlayManager.it().getComponent(OverlayComponentType.eOverlayCharacterSheet);
		UIView sheetView = (UIView)typeof(OverlayCharacterSheet).GetField("m_characterSheetView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sheet);
		string name = null;
		string wounds = null;
		// Inactive labels are included (true), so labels still hidden during the sheet's
		// transition are found.
		foreach (global::UILabel label in sheetView.unityWidget.GetComponentsInChildren<global::UILabel>(true))
		{
			if (label.name == "m_nameLabel")
			{
				name = label.text;
			}
			else if (label.name == "m_propertyLabels" && label.gameObject.tag == ((int)eCharacterProperty.eMaxWounds).ToString())
			{
				wounds = label.text;
			}
		}
		Assert.Equal(warrior.getName(), name);
		// The wounds label is matched by the tag holding eMaxWounds as an int, the same way
		// ToughnessLabel finds its label.
		Assert.Equal(warrior.getProperty(eCharacterProperty.eMaxWounds).ToString(), wounds);

		// The dismiss button is private, so it is read by reflection and clicked through its Unity
		// button.
		ELROREL.UIButton dismiss = (ELROREL.UIButton)typeof(OverlayCharacterSheet).GetField("m_dismissButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sheet);
		dismiss.unityButton.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return !OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterSheet); }, 60, "the sheet put away");
	}

	// In a dungeon a wounded warrior drinks the healing draught he carries: a tap on him, on the draught in his panel's
	// inventory talent view, then on himself to choose him and again to drink; the spent draught is thrown away when the
	// dungeon is idle
	[Fact]
	public void AWoundedWarriorDrinksHisHealingDraught()
	{
		EnterDungeon();
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		// the raider wears the draught every new warrior is given
		Unit warrior = Adventure.it().getParty().getWarriorUnit(WQWarriorType.eWQWarriorFirst);
		UnitTalentInventory inventory = (UnitTalentInventory)warrior.getTalent(UnitTalentInventory.getNameStatic());
		// Item 49 is the draught named in the comment above; the check fails if it is not worn.
		ItemInstance draught = inventory.getItemWithID(49);
		Assert.True(draught.isEquipped());
		IUnitTalent drink = draught.getTalentList()[0];
		Assert.Same(warrior, drink.getOwner());
		int maxWounds = warrior.getProperty(eCharacterProperty.eMaxWounds);
		// This leaves 3 below the maximum so the draught's 2 can be seen in full: with a maximum
		// of 10 the warrior goes to 7 and should end at 9.
		warrior.getGetHitTalent().setWounds(maxWounds - 3);

		Dungeon.it().tapWorldPos(warrior.getPosition());
		OverlaySelectedUnit selectedUnit = (OverlaySelectedUnit)OverlayManager.it().getComponent(OverlayComponentType.eOverlaySelectedUnit);
		// Index 0 of the private talent views is the inventory talent view that holds the draught.
		TappableTalentView inventoryView = ((NSArray<TappableTalentView>)typeof(OverlaySelectedUnit).GetField("m_talentViews", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(selectedUnit)).objectAtIndex(0);
		GameObject drinkButton = inventoryView.m_gestureView.unityWidget.gameObject;
		// The wait lasts until the view shows this very talent and its button is active, so the
		// click reaches the right draught.
		GameRunner.StepUntil(delegate { return inventoryView.getTalent() == drink && drinkButton.activeInHierarchy; }, 120, "the draught in the warrior's panel");
		drinkButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.Step(1);
		Assert.True(drink.isDisplayingOptions(), "the draught shows no target");
		// The first tap on the warrior picks him as the target, and once the choreographer is idle
		// the second tap confirms the drink.
		Dungeon.it().tapWorldPos(warrior.getPosition());
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior chosen");
		Dungeon.it().tapWorldPos(warrior.getPosition());
		StepPlayingAnimationEvents(delegate { return warrior.isIdle() && Dungeon.it().isIdle() && Choreographer.it().isIdle(); }, 300, "the drink's end");

		// the draught heals 2 (its talent's heal value)
		Assert.Equal(maxWounds - 3 + 2, warrior.getWounds());
		// The draught's last use is spent, but it is only removed once the dungeon is idle, hence
		// the frames stepped below.
		Assert.Equal(0, draught.getNumUsesRemaining());
		GameRunner.Step(2);
		Assert.False(inventory.hasItemWithID(49));
		// The drink talent also leaves the warrior's inventory talent list, not just the item.
		Assert.DoesNotContain(drink, warrior.getTalentList(WQTalentCategory.eWQTalentCategoryInventory));
	}

	private static Unit SelectedFriend(OverlaySelectedUnit selectedUnit)
	{
		// eFriend indexes the friendly unit in the overlay's private selection array.
		Unit[] units = (Unit[])typeof(OverlaySelectedUnit).GetField("m_selectedUnit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(selectedUnit);
		return units[(int)eSelectionType.eFriend];
	}

	// A new game on the map (as MapTests starts it), then the header's inventory button
	internal static Party OpenInventory()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		GameRunner.NewAdventure("Pack Party");
		// the party the tutorial's end gives a new game before its first dungeon
		Adventure.it().getParty().createNewWarriorSet();
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		// With a delay of 0.0f, the map is loaded straight away instead of playing the opening
		// screen's own flow.
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive() && GameObject.Find("m_inventoryButton") != null; }, 600, "the map's header");
		GameRunner.Step(10);

		GameRunner.Tap("m_inventoryButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCharacterView); }, 60, "the inventory");
		GameRunner.Step(2);
		// The inventory screen's selected warrior is a static field; the first warrior must be
		// selected for the raider-based asserts.
		Assert.Equal(WQWarriorType.eWQWarriorFirst, GlobalMembersCharacterInventoryController.m_currentWarrior);
		return Adventure.it().getParty();
	}

	/// <summary>
	/// Returns the lowest slot holding that template; if there is none, the Assert fails the test,
	/// so -1 is never returned to a caller.
	/// </summary>
	private static int StashIndexOf(Party party, int itemID)
	{
		InventoryFixedSize stash = party.getStash();
		for (int i = 0; i < stash.getTotalSlots(); ++i)
		{
			if (stash.getItemInSlot(i) != null && stash.getItemInSlot(i).getItemTemplateID() == itemID)
			{
				return i;
			}
		}
		Assert.True(false, "No item " + itemID + " in the stash");
		return -1;
	}

	private static WQInventoryView InventoryView(string name)
	{
		// GameObject.Find only finds active objects, so the named view must be showing.
		return (WQInventoryView)GameObject.Find(name).GetComponent<UIOutletAssignment>().assignedTo;
	}

	private static ItemInstance ItemIn(string viewName, int index)
	{
		return InventoryView(viewName).getInventory().getItemInSlot(index);
	}

	/// <summary>
	/// Non-socket subviews are skipped, so position i in the list is the socket for inventory slot
	/// i, which every index in the tests relies on.
	/// </summary>
	internal static System.Collections.Generic.List<WQItemView> Sockets(string viewName)
	{
		System.Collections.Generic.List<WQItemView> sockets = new System.Collections.Generic.List<WQItemView>();
		foreach (UIView view in InventoryView(viewName).subviews)
		{
			if (view is WQItemView)
			{
				sockets.Add((WQItemView)view);
			}
		}
		return sockets;
	}

	/// <summary>
	/// Returns null if no toughness label exists, which makes the caller's Assert.Equal fail.
	/// </summary>
	private static string ToughnessLabel()
	{
		foreach (global::UILabel label in GameObject.Find("m_characterSheetView").GetComponentsInChildren<global::UILabel>(true))
		{
			if (label.name == "m_propertyLabels" && label.gameObject.tag == ((int)eCharacterProperty.eToughness).ToString())
			{
				return label.text;
			}
		}
		return null;
	}

	private static void TapWarrior(int index)
	{
		GameRunner.TapWarrior(GameObject.Find("m_warriorSlide"), index);
	}

	// A drag as NGUI hands it to the screen's drag area: press on the item, move over the target slot, release there
	private static void DragItem(string fromView, int fromIndex, string toView, int toIndex)
	{
		Drag(Sockets(fromView)[fromIndex], Sockets(toView)[toIndex]);
	}

	private static void Drag(UIView fromSocket, UIView toSocket)
	{
		GameObject area = GameObject.Find("m_dragArea");
		Vector3 from = ScreenCentre(area, fromSocket);
		Vector3 to = ScreenCentre(area, toSocket);
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		UICamera.currentTouch = touch;
		// The touch starts at the source socket before the press, so the drag area picks up the
		// item there.
		touch.pos = from;
		area.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		// The touch is moved to the target before OnDrag, so the release that follows lands on the
		// target slot.
		touch.pos = to;
		area.SendMessage("OnDrag", SendMessageOptions.DontRequireReceiver);
		area.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		UICamera.currentTouch = null;
		// One frame is stepped so the views redraw before the caller asserts.
		GameRunner.Step(1);
	}

	internal static void Press(UIView socket)
	{
		GameObject area = GameObject.Find("m_dragArea");
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		touch.pos = ScreenCentre(area, socket);
		UICamera.currentTouch = touch;
		area.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		area.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		UICamera.currentTouch = null;
		GameRunner.Step(1);
	}

	private static Vector3 ScreenCentre(GameObject area, UIView socket)
	{
		Vector3[] corners = socket.unityWidget.localCorners;
		// Corners 0 and 2 are opposite corners, so their mean is the widget's centre, converted to
		// world space and then to screen space by the camera that renders the drag area's layer.
		Vector3 world = socket.unityWidget.transform.TransformPoint((corners[0] + corners[2]) * 0.5f);
		return NGUITools.FindCameraForLayer(area.layer).WorldToScreenPoint(world);
	}
}
