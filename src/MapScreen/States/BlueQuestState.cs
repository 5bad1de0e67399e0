/// <summary>
/// Progress of a blue quest: undiscovered, discovered, or out of time.
/// </summary>
public enum BlueQuestState
{
	eBlueQuestUndiscovered = 0,
	eBlueQuestDiscovered,
	eBlueQuestOutOfTime,
}
