/// <summary>
/// Talent parameter kinds: a plain integer or one of several choices.
/// </summary>
public enum eTalentParameterTypes
{
	eTalentParameterTypeInteger = 0,
	eTalentParameterTypeChoice
}
