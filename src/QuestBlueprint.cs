// a dungeon of a quest: made by class name (Quests.dungeon_generator), it lays out the dungeon's deck
public abstract class QuestBlueprint
{
	public abstract NSMutableDictionary generateDeck(QuestMillSetup questSetup);
}
