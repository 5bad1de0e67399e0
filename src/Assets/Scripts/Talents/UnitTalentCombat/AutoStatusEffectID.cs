/// <summary>
/// Holds a single fixed status effect id, eFullyAware, as an int constant.
/// </summary>
public static class AutoStatusEffectID
{
	public const int eFullyAware = 663;
}
