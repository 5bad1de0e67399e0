/// <summary>
/// Kind of value a talent creation property holds: int, float or animation.
/// </summary>
public enum WQTalentCreationProperty
{
	eWQTalentCreationPropertyInt = 0,
	eWQTalentCreationPropertyFloat,
	eWQTalentCreationPropertyAnimation
}
