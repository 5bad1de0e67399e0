/// <summary>
/// Editor field kinds: a natural number as 0, or dice maths as 1.
/// </summary>
public enum EditorFieldType
{
	NaturalNumber = 0,
	RealDiceMaths
}
