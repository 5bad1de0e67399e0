using UnityEngine;
using Xunit;

// The world map as the tests drive it: its top state, a tap on a location, a quest's dungeon entered from its card, a new
// party arrived at the village, and the village's square: its warriors and places.
public static class MapRunner
{
	// the name of the map state on top of MapScreen's stack
	public static string TopState()
	{
		// m_stateStack is private and read by reflection; if the field is renamed, GetField
		// returns null and GetValue throws.
		System.Reflection.FieldInfo field = typeof(MapScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<IMetaGameState> stack = (StateStack<IMetaGameState>)field.GetValue(MapScreen.it());
		// An empty stack gives null rather than a name.
		return stack.getSize() > 0 ? stack.getState().getNameIMetaGameState() : null;
	}

	// A tap on the map where the location is drawn, as NGUI hands it on: a press puts NGUI in its mouse/touch scheme,
	// the touch's screen position, then OnClick on the map's focus object.
	public static void TapMapLocation(int locationID)
	{
		UICamera.currentScheme = UICamera.ControlScheme.Mouse;
		float x = 0, y = 0;
		MapLocationData.it().getMapLocation(locationID).getPosition(ref x, ref y);
		// World position to viewport, each axis running 0 to 1 across the camera's view.
		Vector3 viewport = ELROREL.Camera.getActiveCamera().unityCamera.WorldToViewportPoint(new Vector3(x, y, 0));
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		// Viewport to touch pixels, x by the touch width and y by the screen height: (0.5, 0.25)
		// on 1024 by 768 gives (512, 192).
		touch.pos = new Vector2(viewport.x * DeviceSettings.it().getTouchWidth(), viewport.y * Screen.height);
		// MapFocus's OnClick reads the position from currentTouch; it is cleared after so no later
		// tap inherits it.
		UICamera.currentTouch = touch;
		GameRunner.Tap("MapFocus");
		UICamera.currentTouch = null;
		GameRunner.Step(5);
	}

	// A tap on the location and on its quest card's button (the card naming the quest): the party travels there and
	// enters the quest's dungeon through the party select, with the warriors it has ready.
	public static void TravelFromTheQuestCardAndEnter(int locationID, string questName)
	{
		// The representations are keyed by the location ID as a string.
		MapLocationRepresentation place = (MapLocationRepresentation)MapScreen.it().getMapLocationRepresentations().objectForKey(locationID.ToString()).pointerValue();
		// The location must be shown before a tap can pick it.
		GameRunner.StepUntil(delegate { return place.getState() == MapLocationState.eMapLocationVisible; }, 300, "the place " + locationID + " shown");
		TapMapLocation(locationID);
		Assert.Equal(questName, GameObject.Find("m_redQuestName").GetComponent<UILabel>().text);
		GameRunner.Tap("m_redQuestButton");
		GameRunner.StepUntil(delegate { return GameObject.Find("m_readyButton") != null; }, 900, "the party select at " + locationID);
		// By the time the party select shows the party has arrived, so the current location is the
		// quest's.
		Assert.Equal(locationID, Adventure.it().getMapStatus().getCurrentLocationID());
		GameRunner.Tap("m_readyButton");
		// The wait asks for a state as well as an active dungeon, so the caller finds its first
		// state set.
		GameRunner.StepUntil(delegate { return Dungeon.isActive() && Dungeon.it().getState() != null; }, 300, "the dungeon at " + locationID);
	}

	// A new game as the opening screen makes it, the map as the code opens it, then the party travels to the
	// village (37) and arrives: the map hands the party to the settlement.
	public static void BootToSettlement(string partyName)
	{
		GameRunner.BootToOpeningScreen();
		NewPartyOnTheMap(partyName);

		TapMapLocation(37);
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.it().isInSettlement(); }, 900, "the settlement's square");
		GameRunner.Step(10);
	}

	// From the opening screen: a new game as the opening screen makes it, and the map as the code opens it, waiting for
	// the player
	public static void NewPartyOnTheMap(string partyName)
	{
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		GameRunner.NewAdventure(partyName);
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive(); }, 300, "the map");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		GameRunner.Step(10);
	}

	// A tap on the square's button for the place (a button's tag is the place).
	public static void EnterPlace(WQSettlementLocation place)
	{
		GameObject button = null;
		// The loop keeps the last match. Inactive buttons are passed over.
		foreach (UIButton candidate in UnityEngine.Object.FindObjectsOfType<UIButton>())
		{
			// The tag holds the place's enum value as text: a place whose value is 3 matches the
			// tag "3".
			if (candidate.name == "m_buttons" && candidate.gameObject.activeInHierarchy && candidate.gameObject.tag == ((int)place).ToString())
			{
				button = candidate.gameObject;
			}
		}
		Assert.True(button != null, "No button for " + place);
		// OnClick is sent straight to the button; DontRequireReceiver avoids an error when nothing
		// handles it.
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		// Any state but home on top means the place has opened.
		GameRunner.StepUntil(delegate { return TopSettlementState() != "home"; }, 120, "the place");
		GameRunner.Step(20);
	}

	// the name of the settlement state on top of SettlementScreen's stack
	public static string TopSettlementState()
	{
		System.Reflection.FieldInfo field = typeof(SettlementScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<ISettlementState> stack = (StateStack<ISettlementState>)field.GetValue(SettlementScreen.it());
		return stack.getSize() > 0 ? stack.getState().getNameISettlementState() : null;
	}

	// a tap on the warrior of that index on the square's warrior slide
	public static void TapWarrior(int index)
	{
		GameRunner.TapWarrior(GameObject.Find("m_GoAdventuringButton").transform.parent.FindChild("m_warriorSlide").gameObject, index);
	}

	// the place left by its back button; a settlement event that runs as the party comes back (from the temples, the
	// shrine, the runesmith or the training grounds) is read, its second choice taken and its reward taken
	public static void LeavePlace()
	{
		GameRunner.Tap("m_backButton");
		// Each step answers whatever event view is shown, so events that follow one another are
		// all answered inside this one wait. It ends only on the square with no event current.
		GameRunner.StepUntil(delegate
		{
			EventView shown = GameRunner.ShownEventView();
			if (shown is EventViewStandardTextDecision)
			{
				// Index 1 is the second of the two choices.
				GameRunner.TapEventButton("m_buttonsTwo", 1);
			}
			else if (shown is EventViewTextLarge)
			{
				GameRunner.Tap("m_button");
			}
			else if (shown is EventViewReceiveItem)
			{
				// The reward view has either an OK button or an add-to-stash button; whichever
				// exists is tapped.
				GameRunner.Tap(GameObject.Find("m_okButton") != null ? "m_okButton" : "m_addToStashButton");
			}
			return TopSettlementState() == "home" && GameRunner.CurrentEvent() == null;
		}, 300, "the square again");
		GameRunner.Step(20);
	}

	// leaving a settlement, the map offers a blue quest (an event) before the player is back on it: walked on from
	public static void StepUntilTheMapAnsweringTheBlueQuestOffer(string what)
	{
		GameRunner.StepUntil(delegate
		{
			// isActionCommitted stops the second choice being tapped again on every step while the
			// answered event plays out.
			if (TopState() == "new_blue_quest" && GameRunner.ShownEventView() is EventViewStandardTextDecision && !((IEventWithView)EventManager.it().getCurrentEvent()).isActionCommitted())
			{
				GameRunner.TapEventButton("m_buttonsTwo", 1);
			}
			return TopState() == "user_active";
		}, 600, what);
	}

	// the map's fast travel to the settlement of the region the overlay's button names: the party arrives on its square
	public static void FastTravelTo(string regionButton)
	{
		GameRunner.Tap("fastTravelButton");
		GameRunner.StepUntilShowing(OverlayComponentType.eOverlayFastTravel);
		GameRunner.Tap(regionButton);
		GameRunner.StepUntil(delegate { return SettlementScreen.isActive() && SettlementScreen.it().isInSettlement(); }, 900, "the square");
	}

	// the square left by its gate, past the blue quest the map offers
	public static void LeaveTheSettlement()
	{
		GameRunner.Tap("m_GoAdventuringButton");
		StepUntilTheMapAnsweringTheBlueQuestOffer("the map again");
		GameRunner.Step(10);
	}

	// a tap on the settlement and on its card's travel button: the party goes there (or in, when it is there) and arrives
	// on the square
	public static void ArriveAt(int settlementID)
	{
		TapMapLocation(settlementID);
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.isActive() && SettlementScreen.it().isInSettlement(); }, 900, "the square of " + settlementID);
	}

	// the quest update the settlement shows as the party arrives, read until it is gone
	public static void ReadTheQuestGiven(string questName)
	{
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewQuestUpdate; }, 300, "the quest update for " + questName);
		Assert.Equal(questName, ((EventViewQuestUpdate)GameRunner.ShownEventView()).m_questName.text);
		GameRunner.StepUntil(delegate { return GameRunner.CurrentEvent() == null; }, 300, "the quest update gone");
	}

	// the pages the map shows as the party comes out of a dungeon (its outro, a place discovered) read
	public static void StepUntilTheMapReadingItsPages()
	{
		GameRunner.StepUntil(delegate
		{
			if (GameRunner.ShownEventView() is EventViewTextLarge)
			{
				GameRunner.Tap("m_button");
			}
			return GameControl.it().getCurrentGameViewController() is MetaGameController && TopState() == "user_active";
		}, 900, "the map waiting for the player");
		GameRunner.Step(10);
	}

	// the quest's place travelled to and its dungeon entered from the quest's card, its pages read, its objective room won
	// and the way out taken (or, when its last page leaves the party in the dungeon, the escape from the menu), past the
	// victory and the combat report, back to the map
	public static void WinTheQuestAt(int locationID, string questName)
	{
		TravelFromTheQuestCardAndEnter(locationID, questName);
		GameRunner.SeedTheDice(1);
		GameRunner.StepUntil(delegate
		{
			if (GameRunner.ShownEventView() is EventViewTextLarge)
			{
				GameRunner.Tap("m_button");
			}
			return Dungeon.it().getState() is DungeonStatePlayerTurn && GameRunner.CurrentEvent() == null;
		}, 600, "the player's turn");
		DungeonRunner.WinTheObjectiveRoom(delegate
		{
			// Either the victory button shows, or the room is won with the party still in its
			// turn: combat_complete on the dungeon's blackboard and no event shown or queued.
			return GameObject.Find("m_victoriousContinueButton") != null || (Dungeon.it().getState() is DungeonStatePlayerTurn && GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("combat_complete").boolValue() && GameRunner.CurrentEvent() == null && !EventManager.it().hasEventsInQueue());
		}, "the victory");
		// With no victory button the party is still in the dungeon, and it leaves by the menu's
		// escape.
		if (GameObject.Find("m_victoriousContinueButton") == null)
		{
			DungeonRunner.EscapeByTheMenu();
		}
		DungeonRunner.ContinuePastTheVictoryAndTheReport();
		StepUntilTheMapReadingItsPages();
	}
}
