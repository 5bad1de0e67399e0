// UIKit's name for the idiom DeviceSettings answers
public static class UIUserInterfaceIdiom
{
	public const TargetIdiom Phone = TargetIdiom.iPhone;
}
