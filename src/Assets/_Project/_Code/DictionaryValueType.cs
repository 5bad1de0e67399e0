/// <summary>
/// Kinds of value a dictionary entry holds: int, float, bool, string.
/// </summary>
public enum DictionaryValueType
{
	DictionaryValueTypeInt,
	DictionaryValueTypeFloat,
	DictionaryValueTypeBool,
	DictionaryValueTypeString,
}
