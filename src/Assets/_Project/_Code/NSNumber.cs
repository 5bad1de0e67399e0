/// <summary>
/// Wraps a number for dictionary storage; the factories box the given int, uint, float, double or
/// bool as it is, except numberWithUnsignedInt(int), which reinterprets the bits, so -1 becomes
/// 4294967295. Reading back uses NSObject's conversions; int converts implicitly, float explicitly.
/// </summary>
public class NSNumber : NSObject
{
	public NSNumber(object o) : base(o) { }

	public static NSNumber numberWithInt(int i) { return new NSNumber(i); }
	public static NSNumber numberWithUnsignedInt(uint i) { return new NSNumber(i); }
	public static NSNumber numberWithUnsignedInt(int i) { return new NSNumber((uint)i); }
	public static NSNumber numberWithFloat(float f) { return new NSNumber(f); }
	public static NSNumber numberWithDouble(double d) { return new NSNumber(d); }
	public static NSNumber numberWithBool(bool b) { return new NSNumber(b); }

	public static explicit operator float(NSNumber n) { return n.floatValue(); }
	public static implicit operator int(NSNumber n) { return n.intValue(); }
	public static explicit operator NSNumber(DictionaryValueItem item) { return ReferenceEquals(item, null) ? null : new NSNumber(item.GetObject()); }
}
