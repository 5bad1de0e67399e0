/// <summary>
/// The iPad idiom, under the name this constant carries.
/// </summary>
public static class AKUIUserInterfaceIdiom
{
	public const TargetIdiom AKUIUserInterfaceIdiomPad = TargetIdiom.iPad;
}
