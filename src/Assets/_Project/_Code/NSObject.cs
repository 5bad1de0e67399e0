/*
 * Wraps any value and converts it on demand for the dictionary and number types built on it;
 * passing a wrapper to the constructor stores its inner value. The value readers are lenient: null
 * gives zero, false or null, text is parsed, and floats and doubles truncate. The IConvertible
 * members let Convert and formatting see the held value, and write hands it to the XML array
 * writer.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

public class NSObject : ArrayWriterInterface, IConvertible
{
	public enum eNSObjectType
	{
		TYPE_NAME_INT,
		TYPE_NAME_NUMBER,
		TYPE_NAME_BOOL,
		TYPE_NAME_STRING,
		TYPE_NAME_ENUM_TYPE_CHARACTER_STAT,
		TYPE_NAME_ENUM_TYPE_STATUS_STATE_TYPE,
	}

	protected object m_object;

	public NSObject() { }

	public NSObject(object o)
	{
		NSObject wrapped = o as NSObject;
		m_object = wrapped != null ? wrapped.GetObject() : o;
	}

	public object GetObject() { return m_object; }

	public object pointerValue() { return m_object; }

	public int intValue()
	{
		if (m_object == null) { return 0; }
		if (m_object is string) { return ExtensionMethods.Extensions.intValue((string)m_object); }
		// Floats and doubles are cast, which truncates toward zero: 2.9 gives 2 and -2.9 gives -2,
		// where Convert.ToInt32 would round to 3.
		if (m_object is float || m_object is double) { return (int)Convert.ToDouble(m_object, CultureInfo.InvariantCulture); }
		// Other values, booleans and enums included, go through Convert with the invariant
		// culture.
		return Convert.ToInt32(m_object, CultureInfo.InvariantCulture);
	}

	public uint unsignedIntValue() { return (uint)intValue(); }

	public float floatValue()
	{
		if (m_object == null) { return 0.0f; }
		if (m_object is string)
		{
			float f;
			// Commas are read as decimal points, so "1,5" gives 1.5; text that still fails to
			// parse gives zero.
			return float.TryParse(((string)m_object).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0.0f;
		}
		return Convert.ToSingle(m_object, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Reads through float, so precision beyond a float's is lost.
	/// </summary>
	public double doubleValue() { return floatValue(); }

	public bool boolValue()
	{
		if (m_object == null) { return false; }
		if (m_object is bool) { return (bool)m_object; }
		if (m_object is string)
		{
			string s = ((string)m_object).Trim().ToLowerInvariant();
			// Text counts as true when it is "true" or "yes" (any case, spaces trimmed) or a
			// non-zero number; "no" and "0" are false.
			return s == "true" || s == "yes" || floatValueOf(s) != 0.0f;
		}
		return Convert.ToDouble(m_object, CultureInfo.InvariantCulture) != 0.0;
	}

	public string stringValue()
	{
		if (m_object == null) { return null; }
		// Floats and doubles print in the invariant culture, so 1.5 gives "1.5" whatever the
		// device locale.
		if (m_object is float) { return ((float)m_object).ToString(CultureInfo.InvariantCulture); }
		if (m_object is double) { return ((double)m_object).ToString(CultureInfo.InvariantCulture); }
		return Convert.ToString(m_object, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A null value prints as empty text here, though stringValue answers null.
	/// </summary>
	public override string ToString() { return m_object == null ? string.Empty : stringValue(); }

	public void write(XElement target) { NSArray<object>.writeElement(target, m_object); }

	// the wrapped value answers Convert.ToInt32(o) and the like
	public TypeCode GetTypeCode() { return Convert.GetTypeCode(m_object); }
	/// <summary>
	/// ToBoolean, ToInt32, ToSingle and ToString use the lenient readers above; the other
	/// conversions go straight to Convert and its stricter rules.
	/// </summary>
	public bool ToBoolean(IFormatProvider provider) { return boolValue(); }
	public byte ToByte(IFormatProvider provider) { return Convert.ToByte(m_object, provider); }
	public char ToChar(IFormatProvider provider) { return Convert.ToChar(m_object, provider); }
	public DateTime ToDateTime(IFormatProvider provider) { return Convert.ToDateTime(m_object, provider); }
	public decimal ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(m_object, provider); }
	public double ToDouble(IFormatProvider provider) { return Convert.ToDouble(m_object, provider); }
	public short ToInt16(IFormatProvider provider) { return Convert.ToInt16(m_object, provider); }
	public int ToInt32(IFormatProvider provider) { return intValue(); }
	public long ToInt64(IFormatProvider provider) { return Convert.ToInt64(m_object, provider); }
	public sbyte ToSByte(IFormatProvider provider) { return Convert.ToSByte(m_object, provider); }
	public float ToSingle(IFormatProvider provider) { return floatValue(); }
	public string ToString(IFormatProvider provider) { return stringValue(); }
	public object ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType(m_object, conversionType, provider); }
	public ushort ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(m_object, provider); }
	public uint ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(m_object, provider); }
	public ulong ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(m_object, provider); }

	public static explicit operator NSObject(bool b) { return new NSObject(b); }
	public static explicit operator NSObject(int i) { return new NSObject(i); }
	public static explicit operator NSObject(uint i) { return new NSObject(i); }
	public static explicit operator NSObject(float f) { return new NSObject(f); }
	public static explicit operator NSObject(double d) { return new NSObject(d); }
	public static explicit operator NSObject(string s) { return new NSObject(s); }

	private static float floatValueOf(string s)
	{
		float f;
		// Unlike floatValue, commas aren't turned into points, so "0,5" fails to parse and counts
		// as zero.
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0.0f;
	}
}
