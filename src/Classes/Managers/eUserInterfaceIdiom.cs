/// <summary>
/// The iPad idiom, exposed under the name PAD.
/// </summary>
public static class eUserInterfaceIdiom
{
	public const TargetIdiom PAD = TargetIdiom.iPad;
}
