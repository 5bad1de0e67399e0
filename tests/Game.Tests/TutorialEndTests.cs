using System;
using UnityEngine;
using Xunit;
using static DungeonRunner;

// The end of the tutorial: its last room's fight won, the way out leads to the opening intro.
public class TutorialEndTests
{
	// A new game with the tutorial: the boss room revealed (its text, its monsters, the fight begun), every monster
	// beaten by the warrior's attacks; the room's completion events take the party out of the tutorial into the opening intro.
	[Fact]
	public void WinningTheBossRoomsFightEndsTheTutorialInTheOpeningIntro()
	{
		GameRunner.BootToOpeningScreen();
		GameRunner.StepUntil(delegate { return GameObject.Find("playButton") != null && GameObject.Find("m_menuView").GetComponent<UIWidget>().alpha >= 1.0f; }, 300, "the opening menu");
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayCreateParty); }, 100, "the create party screen");
		GameRunner.Tap("m_startButton");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && ShownView() is EventViewTextLarge; }, 400, "the tutorial dungeon's intro text");
		Assert.True(GlobalMembersBlackboard.getBlackboardFolder(GlobalMembersBlackboard.s_dungeonFolder).objectForKey("is_tutorial_dungeon").boolValue());
		GameRunner.Tap("m_button");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 300);

		// the boss room: the room whose reveal opens with the boss text
		DungeonRoom bossRoom = null;
		for (int r = 0; r < Dungeon.it().getRoomCount(); ++r)
		{
			NSArray reveal = (NSArray)Dungeon.it().getRoom(r).getDictionary().objectForKey("multiple_reveal");
			if (reveal != null && ((NSMutableDictionary)reveal.objectAtIndex(0)).objectForKey("id").intValue() == 312)
			{
				bossRoom = Dungeon.it().getRoom(r);
			}
		}
		Assert.True(bossRoom != null, "no boss room");
		int groupsBefore = Dungeon.it().getUnitGroupCount();
		Dungeon.it().revealRoom(bossRoom);
		GameRunner.StepUntil(delegate { return ShownView() is EventViewTextLarge && ((EventViewTextLarge)ShownView()).m_head.text == "The Chieftain"; }, 100, "the boss room's text");
		GameRunner.Tap("m_button");
		StepPlayingAnimationEvents(delegate { return Dungeon.it().getUnitGroupCount() > groupsBefore && CombatManager.it().getInCombat() && !EventManager.it().hasEventsInQueue() && CurrentEvent() == null && Dungeon.it().getState().getNameDungeonState() == DungeonStatePlayerTurn.getNameStatic(); }, 300, "the boss fight");

		// the monsters the quest names for the room (its MonsterTable row 189: sheet 505)
		Assert.Equal(505, Dungeon.it().getUnitGroup(groupsBefore).getCSID());

		// each monster brought beside the warrior and attacked until it falls
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		for (int g = groupsBefore; g < Dungeon.it().getUnitGroupCount(); ++g)
		{
			UnitGroup monsters = Dungeon.it().getUnitGroup(g);
			for (int i = 0; i < monsters.getUnitCount(); ++i)
			{
				Unit monster = monsters.getUnit(i);
				if (!monster.isPlaced())
				{
					continue;
				}
				DungeonTile beside = warrior.getRandomAdjacentEmptyTile();
				Assert.True(beside != null, "no empty tile beside " + warrior.getName());
				((StandST)monster.getStand()).removeFromBoard();
				((StandST)monster.getStand()).placeOnBoard(beside);
				for (int attempt = 0; attempt < 20 && monster.isPlaced(); ++attempt)
				{
					AttackOnce(warrior, monster);
				}
				Assert.False(monster.isPlaced(), "twenty attacks and the monster still stands");
			}
		}

		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningIntroController && ShownView() is EventViewTextLarge; }, 600, "the opening intro and its first event");
		Assert.False(Dungeon.isActive());
		Assert.Equal("The Road Begins", ((EventViewTextLarge)ShownView()).m_head.text);
	}

	private static IEvent CurrentEvent()
	{
		return EventManager.isActive() ? EventManager.it().getCurrentEvent() : null;
	}

	private static EventView ShownView()
	{
		IEventWithView withView = CurrentEvent() as IEventWithView;
		return withView == null || !withView.m_view.unityWidget.gameObject.activeInHierarchy ? null : withView.m_view;
	}
}
