/// <summary>
/// Talent parameter kinds; only a numerical string is defined.
/// </summary>
public enum eTalentParameterType
{
	eNumericalString = 0
}
