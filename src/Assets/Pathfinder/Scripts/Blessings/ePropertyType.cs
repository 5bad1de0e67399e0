/// <summary>
/// Two property kinds; the first is fixed at 0, the second is 1.
/// </summary>
public enum ePropertyType
{
	ePropertyTypeComboBoxEffect = 0,
	ePropertyTypeMaskPercentage
}
