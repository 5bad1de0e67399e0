using UnityEngine;
using Xunit;

// The world map as the tests drive it: its top state, a tap on a location, a new party arrived at the village, and the
// village's square: its warriors and places.
public static class MapRunner
{
	// the name of the map state on top of MapScreen's stack
	public static string TopState()
	{
		System.Reflection.FieldInfo field = typeof(MapScreen).GetField("m_stateStack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		StateStack<IMetaGameState> stack = (StateStack<IMetaGameState>)field.GetValue(MapScreen.it());
		return stack.getSize() > 0 ? stack.getState().getNameIMetaGameState() : null;
	}

	// A tap on the map where the location is drawn, as NGUI hands it on: a press puts NGUI in its mouse/touch scheme,
	// the touch's screen position, then OnClick on the map's focus object.
	public static void TapMapLocation(int locationID)
	{
		UICamera.currentScheme = UICamera.ControlScheme.Mouse;
		float x = 0, y = 0;
		MapLocationData.it().getMapLocation(locationID).getPosition(ref x, ref y);
		Vector3 viewport = ELROREL.Camera.getActiveCamera().unityCamera.WorldToViewportPoint(new Vector3(x, y, 0));
		UICamera.MouseOrTouch touch = new UICamera.MouseOrTouch();
		touch.pos = new Vector2(viewport.x * DeviceSettings.it().getTouchWidth(), viewport.y * Screen.height);
		UICamera.currentTouch = touch;
		GameRunner.Tap("MapFocus");
		UICamera.currentTouch = null;
		GameRunner.Step(5);
	}

	// A new game as the opening screen makes it, the map as the code opens it, then the party travels to the
	// village (37) and arrives: the map hands the party to the settlement.
	public static void BootToSettlement(string partyName)
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		GameRunner.NewAdventure(partyName);
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive(); }, 300, "the map");
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		GameRunner.Step(10);

		TapMapLocation(37);
		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return SettlementScreen.it().isInSettlement(); }, 900, "the settlement's square");
		GameRunner.Step(10);
	}

	// a tap on the warrior of that index on the square's warrior slide
	public static void TapWarrior(int index)
	{
		GameRunner.TapWarrior(GameObject.Find("m_GoAdventuringButton").transform.parent.FindChild("m_warriorSlide").gameObject, index);
	}

	// A tap on the square's button for the place (a button's tag is the place).
	public static void EnterPlace(WQSettlementLocation place)
	{
		GameObject button = null;
		foreach (UIButton candidate in GameObject.FindObjectsOfType<UIButton>())
		{
			if (candidate.name == "m_buttons" && candidate.gameObject.activeInHierarchy && candidate.gameObject.tag == ((int)place).ToString())
			{
				button = candidate.gameObject;
			}
		}
		Assert.True(button != null, "No button for " + place);
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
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
}
