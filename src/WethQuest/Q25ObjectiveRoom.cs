/// <summary>
/// Three objective rooms, fire, ice and lair; eNumValues is their count, 3.
/// </summary>
public enum Q25ObjectiveRoom
{
	eQ25Fire = 0,
	eQ25Ice,
	eQ25Lair,

	eNumValues
}
