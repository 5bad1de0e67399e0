using UnityEngine;
using Xunit;
using static DungeonRunner;

// The dungeon saves the game as each of the player's turns begins: a dungeon left by Quit to Title is continued where it
// was, and the first dungeon counts as played.
public class DungeonSavesTests
{
	[Fact]
	public void TheFirstDungeonLeftMidFightByQuitToTitleContinuesWithTheSameTurnUnitsAndWounds()
	{
		// a new game from the menu, without the tutorial, into the first dungeon
		NewGameIntoTheFirstDungeon();

		// a monster beside a warrior, who strikes at it; the enemies' turns go on until it wounds one of the party, and the
		// player's next turn begins
		Unit warrior = Dungeon.it().getPlayerUnitGroup().getUnit(0);
		// One attack is made on a monster from table row 255, given 30 wounds.
		AttackOnce(warrior, SpawnMonsterNextTo(warrior, 255, 30));
		// At most 20 enemy turns are played. No turn is ended when a warrior is already wounded.
		for (int enemyTurns = 0; enemyTurns < 20 && !APartyWarriorIsWounded(); ++enemyTurns)
		{
			GameRunner.StepUntil(delegate { return GameObject.Find("m_endTurnButton") != null && GameObject.Find("m_endTurnButton").GetComponent<UIButton>().isEnabled; }, 100, "the end turn button");
			GameRunner.Tap("m_endTurnButton");
			// The enemy turn must start before the player's turn is waited for, or the wait would
			// end on the current player turn.
			StepUntilState(DungeonStateEnemyTurn.getNameStatic(), 100);
			StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 600);
		}
		Assert.True(APartyWarriorIsWounded(), "the monster's blows missed");
		// These are taken as the player's turn begins, which is when the dungeon saves. After the
		// reload they must match.
		int turn = Dungeon.it().getTurnCount();
		int groupCount = Dungeon.it().getUnitGroupCount();
		string party = PartyWoundsAndTiles();

		GameRunner.StepUntil(delegate { return GameObject.Find("m_optionsButton") != null; }, 30, "the in-game menu's button");
		GameRunner.Tap("m_optionsButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMainMenu); }, 100, "the in-game menu");
		GameRunner.Tap("dungeonQuitButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlayMessageBox); }, 100, "the message box");
		GameRunner.TapMessageBoxButton("OK");
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is OpeningScreenController; }, 300, "the title screen");
		GameRunner.StepUntilTheMenuShows();
		GameRunner.Tap("playButton");
		GameRunner.StepUntil(delegate { return OverlayManager.it().isComponentShowing(OverlayComponentType.eOverlaySelectSave); }, 100, "the save slots");
		// The summary frame's first child is slot 0, which holds this game.
		GameRunner.FindIn(GameObject.Find("m_summaryFrame").transform.GetChild(0), "m_continueButton").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		GameRunner.StepUntil(delegate { return GameControl.it().getCurrentGameViewController() is DungeonController && Dungeon.isActive() && Dungeon.it().getState() != null; }, 300, "the saved dungeon");
		StepUntilState(DungeonStatePlayerTurn.getNameStatic(), 100);

		Assert.Equal(turn, Dungeon.it().getTurnCount());
		Assert.Equal(groupCount, Dungeon.it().getUnitGroupCount());
		Assert.Equal(party, PartyWoundsAndTiles());
		// the first dungeon is played: once it is left, Continue opens the map instead of the opening intro
		Assert.True(SaveGameManager.it().loadGame(0).objectForKey("LoadedFirstDungeon").boolValue());
	}

	private static bool APartyWarriorIsWounded()
	{
		UnitGroup party = Dungeon.it().getPlayerUnitGroup();
		for (int i = 0; i < party.getUnitCount(); ++i)
		{
			// Wounds below the unit's eMaxWounds property count as wounded.
			if (party.getUnit(i).getWounds() < party.getUnit(i).getProperty(eCharacterProperty.eMaxWounds))
			{
				return true;
			}
		}
		return false;
	}

	// each warrior's name, wounds and tile
	private static string PartyWoundsAndTiles()
	{
		string text = "";
		UnitGroup party = Dungeon.it().getPlayerUnitGroup();
		for (int i = 0; i < party.getUnitCount(); ++i)
		{
			DungeonTile tile = ((StandST)party.getUnit(i).getStand()).getTile();
			// A warrior with no tile is written as "off the board", so a unit that lost its tile
			// still shows in the comparison.
			text += party.getUnit(i).getName() + " " + party.getUnit(i).getWounds() + (tile != null ? " at " + tile.getX() + "," + tile.getY() : " off the board") + "; ";
		}
		return text;
	}
}
