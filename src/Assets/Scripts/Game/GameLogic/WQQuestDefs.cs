/// <summary>
/// Quest states run 0 to 5; the aliases on the last two lines reuse those values, so eQuestAccepted
/// equals Started (3) and eQuestStatusUnlocked equals Discovered (2).
/// </summary>
public enum WQQuestStatus
{
	eWQQuestStatusNone = 0,
	eWQQuestStatusUndiscovered,
	eWQQuestStatusDiscovered,
	eWQQuestStatusStarted,
	eWQQuestStatusFailed,
	eWQQuestStatusCompleted,
	eWQQuestStatusAccepted = eWQQuestStatusStarted, eQuestAccepted = eWQQuestStatusStarted, eQuestCompleted = eWQQuestStatusCompleted,
	eQuestStatusUnlocked = eWQQuestStatusDiscovered, eQuestStatusCompleted = eWQQuestStatusCompleted
}
