/// <summary>
/// Wraps any object in an NSValue by passing it to the NSObject base constructor; valueWithPointer
/// is a static shortcut for that constructor.
/// </summary>
public class NSValue : NSObject
{
	public NSValue(object o) : base(o) { }

	public static NSValue valueWithPointer(object o) { return new NSValue(o); }
}
