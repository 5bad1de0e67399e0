using System;
using UnityEngine;
using Xunit;
using static DungeonRunner;

// The tutorial's rooms and its end: its last room's fight won, the way out leads to the opening intro.
public class TutorialEndTests
{
	// A new game with the tutorial, its rooms revealed in turn as the warrior reaches them: the corridor is done without a
	// fight (the number of warriors in the dungeon is kept); the goblins' room holds a wizard who joins the party once the
	// fight begins, and a loose stone that notes who steps on it; the boss room (its text, its monsters, the fight begun)
	// is won by the warrior's attacks, and its completion events take the party out of the tutorial into the opening intro.
	[Fact]
	public void WinningTheBossRoomsFightEndsTheTutorialInTheOpeningIntro()
	{
		GameRunner.BootToOpeningScreen();
		// The menu must have faded in fully (alpha 1) before play is tapped.
		GameRunner.StepUntil(delegate { return GameObject.Find("playButton") != null && GameObject.Find("m_menuView").GetComponent<UIWidget>().alpha >= 1.0f; }, 300, "the opening menu");
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCreateParty); }, 100, "the create party screen");
		GameRunner.Tap("m_startButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && GameRunner.ShownEventView() is EventViewTextLarge; }, 400, "the tutorial dungeon's intro text");
		Assert.True(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("is_tutorial_dungeon").boolValue());
		GameRunner.Tap("m_button");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);
		Party party = Adventure.it().getParty();
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);

		// the corridor: its text, then, with no fight there, its completion events
		RevealAndReadPage(RoomWithDiscoverEvent(283), "A Narrow Way");
		// The corridor counts as done once party_size is written and no event is queued or
		// running, since that is the mark its completion events leave.
		GameRunner.StepUntil(delegate { return !EventManager.it().hasEventsInQueue() && GameRunner.CurrentEvent() == null && GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("party_size").GetObject() != null; }, 100, "the corridor done");
		Assert.Equal(1, GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("party_size").intValue());

		// the goblins' room: its goblins come, the fight begins, and the wizard standing there (not the player's, not
		// theirs) joins the party with his kit
		DungeonRoom goblinRoom = RoomWithDiscoverEvent(528);
		// Groups that the reveal adds start at this index. The first of them must be the neutral
		// wizard's.
		int groupsBefore = Dungeon.it().getUnitGroupCount();
		Dungeon.it().revealRoom(goblinRoom);
		Assert.Equal(ePlayerType.ePlayerNeutral, Dungeon.it().getUnitGroup(groupsBefore).getUnit(0).getPlayerType());
		StepPlayingAnimationEvents(delegate { return !EventManager.it().hasEventsInQueue() && GameRunner.CurrentEvent() == null && Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic(); }, 300, "the goblins' room's events");
		Assert.True(CombatManager.it().getInCombat());
		Unit wizard = party.getWarriorUnit(WQWarriorType.eWQWarriorGreyWizard);
		Assert.True(wizard != null, "the wizard did not join");
		Assert.Equal(2, Dungeon.it().getPlayerUnitGroup().getUnitCount());
		Unit wizardInDungeon = Dungeon.it().getPlayerUnitGroup().getUnit(1);
		Assert.Equal("Magnus Streed", wizardInDungeon.getName());
		Assert.True(wizardInDungeon.isPlaced());
		Assert.Contains(WQWarriorType.eWQWarriorGreyWizard, new WQWarriorType[] { party.getCurrentDungeonParty(0), party.getCurrentDungeonParty(1), party.getCurrentDungeonParty(2), party.getCurrentDungeonParty(3) });
		// Once the wizard has joined, no neutral unit is left in the room.
		Assert.Null(goblinRoom.getFirstUnitForPlayerType(ePlayerType.ePlayerNeutral));
		DungeonRunner.BeatTheMonsters(warrior, groupsBefore);

		// a loose stone in that room (its blueprint's tile event): the warrior, beside it, steps onto it
		DungeonTile stone = goblinRoom.getLocalTile(1, 1);
		// A nonzero event ID means the stone's tile event has not fired yet.
		Assert.NotEqual(0, stone.getEventID());
		((StandST)warrior.getStand()).removeFromBoard();
		((StandST)warrior.getStand()).placeOnBoard(goblinRoom.getLocalTile(1, 2).getUnit() == null ? goblinRoom.getLocalTile(1, 2) : goblinRoom.getLocalTile(0, 1));
		warrior.setPosition(((StandST)warrior.getStand()).getTile().getPosition());
		// Four steps are enough to reach the stone from either starting tile.
		warrior.setStepsRemaining(4);
		// The first tap selects the warrior. The first tap on the stone only turns him, and once
		// he is idle the second tap moves him onto it.
		Dungeon.it().tapWorldPos(warrior.getPosition());
		GameRunner.Step(2);
		Dungeon.it().tapWorldPos(stone.getPosition());
		GameRunner.StepUntil(delegate { return Choreographer.it().isIdle(); }, 60, "the warrior turning");
		Dungeon.it().tapWorldPos(stone.getPosition());
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge && ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text == "A Loose Stone"; }, 200, "the stone's page");
		Assert.Equal(stone, ((StandST)warrior.getStand()).getTile());
		Assert.Equal((int)warrior.getWarriorTypeID(), GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_eventGlobals).objectForKey("selected_warrior").intValue());
		// The tile's event ID is cleared to 0 once it fires, so the stone fires only once.
		Assert.Equal(0, stone.getEventID());
		GameRunner.Tap("m_button");

		// the boss room: the room whose reveal opens with the boss text
		DungeonRoom bossRoom = null;
		for (int r = 0; r < Dungeon.it().getRoomCount(); ++r)
		{
			NSArray reveal = (NSArray)Dungeon.it().getRoom(r).getDictionary().objectForKey("multiple_reveal");
			// Only the first reveal event is compared, because the boss room's reveal opens with
			// event 312.
			if (reveal != null && ((NSMutableDictionary)reveal.objectAtIndex(0)).objectForKey("id").intValue() == 312)
			{
				bossRoom = Dungeon.it().getRoom(r);
			}
		}
		Assert.True(bossRoom != null, "no boss room");
		groupsBefore = Dungeon.it().getUnitGroupCount();
		RevealAndReadPage(bossRoom, "The Chieftain");
		StepPlayingAnimationEvents(delegate { return Dungeon.it().getUnitGroupCount() > groupsBefore && CombatManager.it().getInCombat() && !EventManager.it().hasEventsInQueue() && GameRunner.CurrentEvent() == null && Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic(); }, 300, "the boss fight");

		// the monsters the quest names for the room (its MonsterTable row 189: sheet 505)
		Assert.Equal(505, Dungeon.it().getUnitGroup(groupsBefore).getCSID());
		DungeonRunner.BeatTheMonsters(warrior, groupsBefore);

		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningIntroController && GameRunner.ShownEventView() is EventViewTextLarge; }, 600, "the opening intro and its first event");
		Assert.False(Dungeon.isActive());
		Assert.Equal("The Road Begins", ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text);
	}

	// the tutorial room whose discovery events include that event
	private static DungeonRoom RoomWithDiscoverEvent(int eventID)
	{
		for (int r = 0; r < Dungeon.it().getRoomCount(); ++r)
		{
			NSArray events = (NSArray)Dungeon.it().getRoom(r).getDictionary().objectForKey("multiple_reveal");
			// Rooms with no multiple_reveal entry are skipped.
			for (int i = 0; events != null && i < events.count(); ++i)
			{
				if (((NSMutableDictionary)events.objectAtIndex(i)).objectForKey("id").intValue() == eventID)
				{
					return Dungeon.it().getRoom(r);
				}
			}
		}
		// Assert.Fail throws, so the return below is never reached; it is there only because the
		// method must return a value.
		Assert.Fail("no room with event " + eventID);
		return null;
	}

	private static void RevealAndReadPage(DungeonRoom room, string title)
	{
		Dungeon.it().revealRoom(room);
		// The page is found by its title, then dismissed with m_button so the next step starts
		// with no page shown.
		GameRunner.StepUntil(delegate { return GameRunner.ShownEventView() is EventViewTextLarge && ((EventViewTextLarge)GameRunner.ShownEventView()).m_head.text == title; }, 100, "the page " + title);
		GameRunner.Tap("m_button");
	}
}
