/// <summary>
/// Personal goal event kinds are numbered 1 to 4, with EventLast at 5 marking the end.
/// </summary>
public enum WQPersonalGoalEvent
{
	eWQPersonalGoalEventCategory = 0,	

	eWQPersonalGoalFirst = 1,
	eWQPersonalGoalEventKillUnit = 1,
	eWQPersonalGoalBuyItem = 2,
	eWQPersonalGoalSellItem = 3,
	eWQPersonalGoalUseTalent = 4,
	eWQPersonalGoalEventLast = 5,
}
