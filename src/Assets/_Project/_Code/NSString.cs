/*
 * Wraps a string, converting to and from string implicitly with null kept as null, and formats
 * printf-style text. stringWithFormat walks the format once, copying plain characters and, at each
 * %, parsing flags, width, precision and length letters before formatArgument renders the next
 * argument; the helpers unwrap NSObject values and coerce them leniently, so a bad number prints
 * as zero.
 */
using System;
using System.Globalization;
using System.Text;

public class NSString
{
	private string m_string;

	public NSString(string s) { m_string = s; }

	public override string ToString() { return m_string; }

	public static implicit operator string(NSString s) { return s == null ? null : s.m_string; }
	public static implicit operator NSString(string s) { return s == null ? null : new NSString(s); }

	// printf-style formats as the port writes them: %i %d %u %x %c %f %s with flags, width and
	// precision, and a bare % (the port's %@) that prints the next argument as an object.
	public static string stringWithFormat(string format, params object[] args)
	{
		if (format == null) { return null; }
		// A null argument array becomes one null argument, so "%s" then gives "(null)".
		if (args == null) { args = new object[] { null }; }

		StringBuilder result = new StringBuilder();
		int argIndex = 0;
		int i = 0;
		while (i < format.Length)
		{
			char c = format[i];
			if (c != '%')
			{
				result.Append(c);
				++i;
				continue;
			}
			if (i + 1 < format.Length && format[i + 1] == '%')
			{
				result.Append('%');
				i += 2;
				continue;
			}

			int start = i + 1;
			int j = start;
			bool zeroPad = false;
			bool leftAlign = false;
			while (j < format.Length && "-+ 0#".IndexOf(format[j]) >= 0)
			{
				if (format[j] == '0') { zeroPad = true; }
				if (format[j] == '-') { leftAlign = true; }
				++j;
			}
			int width = 0;
			while (j < format.Length && char.IsDigit(format[j])) { width = width * 10 + (format[j] - '0'); ++j; }
			int precision = -1;
			if (j < format.Length && format[j] == '.')
			{
				++j;
				precision = 0;
				while (j < format.Length && char.IsDigit(format[j])) { precision = precision * 10 + (format[j] - '0'); ++j; }
			}
			// Length letters such as the l in "%ld" are skipped; they don't change the output.
			while (j < format.Length && "lhqz".IndexOf(format[j]) >= 0) { ++j; }

			char conversion = j < format.Length ? format[j] : '\0';
			// With no argument left, the % is printed as it is and the text after it is copied as
			// plain text.
			if (argIndex >= args.Length)
			{
				result.Append('%');
				++i;
				continue;
			}

			string text;
			// A space flag, as in "% d", also sends the specifier down the bare-% path.
			bool spaceFlag = format.IndexOf(' ', start, j - start) >= 0;
			if ("idufsxXc@".IndexOf(conversion) >= 0 && conversion != '\0' && !spaceFlag)
			{
				text = formatArgument(conversion, args[argIndex++], precision);
				i = j + 1;
			}
			else
			{
				// a bare % prints the object; what followed it is plain text
				text = objectDescription(args[argIndex++]);
				result.Append(text);
				// Scanning resumes right after the %, so with 7, "%y" gives "7y" and "%5y" gives
				// "75y": width and letter are printed as text.
				i = start;
				continue;
			}

			// Width pads on the left, or on the right with -; 0 pads numbers with zeros after any
			// minus sign, so %05d of -42 gives "-0042", while strings keep spaces.
			if (text.Length < width)
			{
				if (leftAlign) { text = text.PadRight(width); }
				else if (zeroPad && conversion != 's' && conversion != '@') { text = padWithZeros(text, width); }
				else { text = text.PadLeft(width); }
			}
			result.Append(text);
		}
		return result.ToString();
	}

	private static string formatArgument(char conversion, object arg, int precision)
	{
		arg = unwrap(arg);
		switch (conversion)
		{
			case 'i':
			case 'd':
				// Numbers go through long, so fractions truncate: %d of 3.7 prints 3.
				return toLong(arg).ToString(CultureInfo.InvariantCulture);
			case 'u':
				// %u reinterprets a negative long as unsigned, so -1 prints 18446744073709551615.
				return ((ulong)toLong(arg)).ToString(CultureInfo.InvariantCulture);
			case 'x':
				return toLong(arg).ToString("x", CultureInfo.InvariantCulture);
			case 'X':
				return toLong(arg).ToString("X", CultureInfo.InvariantCulture);
			case 'c':
				return arg is char ? arg.ToString() : ((char)toLong(arg)).ToString();
			case 'f':
				// Precision sets the decimals, six by default: %.2f of 3.14159 gives "3.14" and %f
				// of 1 gives "1.000000".
				return toDouble(arg).ToString("F" + (precision < 0 ? 6 : precision), CultureInfo.InvariantCulture);
			default:
				return objectDescription(arg);
		}
	}

	private static object unwrap(object arg)
	{
		NSObject wrapped = arg as NSObject;
		return wrapped != null ? wrapped.GetObject() : arg;
	}

	private static long toLong(object arg)
	{
		if (arg == null) { return 0; }
		if (arg is bool) { return (bool)arg ? 1 : 0; }
		if (arg is float || arg is double) { return (long)Convert.ToDouble(arg, CultureInfo.InvariantCulture); }
		// Text parses only in integer form: "12" gives 12, but "1.5" and other unparseable text
		// give 0.
		if (arg is string) { long l; return long.TryParse((string)arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0; }
		if (arg is Enum) { return Convert.ToInt64(arg, CultureInfo.InvariantCulture); }
		return Convert.ToInt64(arg, CultureInfo.InvariantCulture);
	}

	private static double toDouble(object arg)
	{
		if (arg == null) { return 0.0; }
		if (arg is bool) { return (bool)arg ? 1.0 : 0.0; }
		if (arg is string) { double d; return double.TryParse((string)arg, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; }
		return Convert.ToDouble(arg, CultureInfo.InvariantCulture);
	}

	private static string objectDescription(object arg)
	{
		arg = unwrap(arg);
		if (arg == null) { return "(null)"; }
		if (arg is float) { return ((float)arg).ToString(CultureInfo.InvariantCulture); }
		if (arg is double) { return ((double)arg).ToString(CultureInfo.InvariantCulture); }
		// Booleans print as "1" or "0", matching how %d prints them.
		if (arg is bool) { return (bool)arg ? "1" : "0"; }
		return Convert.ToString(arg, CultureInfo.InvariantCulture);
	}

	private static string padWithZeros(string text, int width)
	{
		if (text.StartsWith("-")) { return "-" + text.Substring(1).PadLeft(width - 1, '0'); }
		return text.PadLeft(width, '0');
	}
}
