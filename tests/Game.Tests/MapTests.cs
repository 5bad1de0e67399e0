using System;
using UnityEngine;
using Xunit;
using static MapRunner;

// The world map: travel along the routes, discovery, the route rules.
public class MapTests
{
	[Fact]
	public void TravelAlongARouteMovesThePartyAndIsSaved()
	{
		BootToMap();
		MapStatus mapStatus = Adventure.it().getMapStatus();
		// A new party starts at its first dungeon, 85.
		Assert.Equal(85, mapStatus.getCurrentLocationID());

		TapMapLocation(37);
		Assert.Equal(37, mapStatus.getTargetLocationID());
		// From 85 the village is two weeks away.
		Assert.Equal(2, mapStatus.getWeeksToTravel());
		// the settlement's card alone, with its one Travel button
		Assert.Null(GameObject.Find("m_redQuestButton"));

		GameRunner.Tap("settlementTravelButton");
		GameRunner.StepUntil(delegate { return mapStatus.getCurrentLocationID() == 37; }, 600, "the party at the village");
		GameRunner.Step(5);

		// Arrival clears both the target and the weeks travelled.
		Assert.Equal(0, mapStatus.getTargetLocationID());
		Assert.Equal(0, mapStatus.getWeeksTravelled());
		Assert.Equal("settlement", TopState());
		// The save on disk is read back, not the live map status.
		NSMutableDictionary saved = SaveGameManager.it().loadGame(-1);
		Assert.Equal(37, saved.objectForKey(GlobalMembersMetaGameEnums.c_metaSaveKey[2]).objectForKey("m_currentLocation").intValue());
	}

	[Fact]
	public void AWonDungeonRevealsTheUndiscoveredPlaceNextToIt()
	{
		// the party comes out of its first dungeon (85) having won it, as the dungeon's end leaves the blackboard
		OpenMap(true);
		MapStatus mapStatus = Adventure.it().getMapStatus();
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayLocationDiscovered); }, 600, "the discovery notice");
		Assert.Equal("Settlement discovered", GameObject.Find("m_newDiscovery").GetComponent<global::UILabel>().text);
		WaitForThePlayer();

		Assert.Equal(MapLocationStatus.eMapLocationDiscovered, mapStatus.getLocationStatus(40));
		// Only the place next to the won dungeon is revealed; 60 stays hidden.
		Assert.Equal(MapLocationStatus.eMapLocationUndiscovered, mapStatus.getLocationStatus(60));

		// the new place is on the map and can be travelled to
		TapMapLocation(40);
		Assert.Equal(40, mapStatus.getTargetLocationID());
		Assert.Equal(3, mapStatus.getWeeksToTravel());
	}

	[Fact]
	public void APlaceWithNoRouteFromThePartyCannotBeTravelledTo()
	{
		// 95 is known from the start but no route leads there from 85: it is not drawn, so a tap there picks nothing
		BootToMap();
		MapStatus mapStatus = Adventure.it().getMapStatus();
		Assert.Equal(MapLocationStatus.eMapLocationDiscovered, mapStatus.getLocationStatus(95));

		TapMapLocation(95);
		GameRunner.Step(30);

		// -1 means no location is selected.
		Assert.Equal(-1, MapScreen.it().getSelectedLocation());
		Assert.Equal(0, mapStatus.getTargetLocationID());
		Assert.Equal(0, mapStatus.getWeeksToTravel());
		Assert.Equal(85, mapStatus.getCurrentLocationID());
		Assert.Equal("user_active", TopState());
	}

	[Fact]
	public void FastTravelTakesThePartyToAnotherRegionsSettlementAndDiscoversIt()
	{
		BootToMap();
		MapStatus mapStatus = Adventure.it().getMapStatus();
		Assert.Equal(MapLocationStatus.eMapLocationUndiscovered, mapStatus.getLocationStatus(15));

		GameRunner.Tap("fastTravelButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayFastTravel); }, 60, "the fast travel overlay");
		GameRunner.Tap("m_averlandButton");
		// Both conditions must hold, current at 15 and the target cleared, so the journey has
		// ended.
		GameRunner.StepUntil(delegate { return mapStatus.getCurrentLocationID() == 15 && mapStatus.getTargetLocationID() == 0; }, 300, "the party at the settlement");

		Assert.Equal(MapLocationStatus.eMapLocationDiscovered, mapStatus.getLocationStatus(15));
		// Fast travel takes no weeks.
		Assert.Equal(0, mapStatus.getWeeksToTravel());
	}

	// A new game as the opening screen makes it (the party starts at its first dungeon, 85), then the map as the code
	// opens it when the party leaves that dungeon.
	private static void BootToMap()
	{
		OpenMap(false);
		WaitForThePlayer();
	}

	private static void OpenMap(bool wonDungeon)
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController().isLoaded; }, 300, "the opening screen loaded");
		GameRunner.NewAdventure("Map Party");
		if (wonDungeon)
		{
			// This is set before the game view swap so the map opens finding the dungeon won.
			GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonTransitionTempFolder).setObjectforKey(true, "is_success");
		}
		GameViewOptions options = GameViewOptions.optionsWithName("Meta Game Controller");
		GameControl.it().swapGameView(new GameViewInit("MetaGameController", "StandardLoadingController", options), 0.0f);
		GameRunner.StepUntil(delegate { return MapScreen.isActive(); }, 300, "the map");
	}

	private static void WaitForThePlayer()
	{
		GameRunner.StepUntil(delegate { return TopState() == "user_active"; }, 600, "the map waiting for the player");
		GameRunner.Step(10);
	}
}
