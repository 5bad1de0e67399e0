/// <summary>
/// Quest ids by fixed number; the named quests are six and seven.
/// </summary>
public enum WQQuest
{
	eWQQuestFirstQ06 = 6,
	eWQQuestWarriorPriestQ07 = 7,
}
