/// <summary>
/// Chooses whether a dice string is rolled or gives its lowest or highest total.
/// </summary>
public enum DiceRollMode
{
	eDiceRollResult,
	eDiceRollMinimum,
	eDiceRollMaximum,
}
