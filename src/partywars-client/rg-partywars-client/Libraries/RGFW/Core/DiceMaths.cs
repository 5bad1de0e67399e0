/*
 * Evaluates dice expressions, either rolling them or finding their lowest and highest possible
 * totals. evaluate normalises the text, then parseSum, parseProduct, parseFactor and parseNumber
 * read it left to right through one shared position index. Each level hands back a (low, high)
 * pair, which holds the rolled total twice when rolling. The shared instance exists only after
 * initialise; it() returns null before that.
 */
using System;

// Dice strings: sums and differences of terms, each term a product ('x' or '*') of factors,
// each factor a number or dice "nDm" ("D6" is "1D6"). e.g. "1D6", "2D6+1", "D3", "1D6x10", "4*2+1".
public class DiceMaths
{
	private static DiceMaths s_singleton = null;

	public static DiceMaths initialise()
	{
		if (s_singleton == null)
		{
			s_singleton = new DiceMaths();
		}
		return s_singleton;
	}

	public static DiceMaths it()
	{
		return s_singleton;
	}

	public int rand()
	{
		return RandomNumbers.NextNumber();
	}

	public int rollD6()
	{
		return rollDie(6);
	}

	public int getResultFromString(string diceString, DiceRollMode mode = DiceRollMode.eDiceRollResult)
	{
		int low = 0;
		int high = 0;
		// Result mode rolls; minimum and maximum modes read the low or high end of the bounds.
		evaluate(diceString, mode == DiceRollMode.eDiceRollResult, ref low, ref high);
		if (mode == DiceRollMode.eDiceRollMaximum)
		{
			return high;
		}
		return low;
	}

	public int getResultFromStringForUnit(Unit unit, string diceString, DiceRollMode mode = DiceRollMode.eDiceRollResult)
	{
		return getResultFromString(diceString, mode);
	}

	public int getResultFromStringForDungeon(string diceString, DiceRollMode mode = DiceRollMode.eDiceRollResult)
	{
		return getResultFromString(diceString, mode);
	}

	public void getResultBoundsFromString(string diceString, ref int minResult, ref int maxResult)
	{
		evaluate(diceString, false, ref minResult, ref maxResult);
	}

	private int rollDie(int sides)
	{
		if (sides < 1)
		{
			return 0;
		}
		return RandomNumbers.NextNumber(sides) + 1;
	}

	// When rolling, low and high both hold the rolled result; otherwise they are the bounds.
	private void evaluate(string diceString, bool roll, ref int low, ref int high)
	{
		low = 0;
		high = 0;
		if (string.IsNullOrEmpty(diceString))
		{
			return;
		}
		// Spaces are removed and letters are upper-cased, so "2d6 + 1" is read as "2D6+1" and 'x'
		// matches 'X'.
		string text = diceString.Replace(" ", string.Empty).ToUpperInvariant();
		int pos = 0;
		parseSum(text, ref pos, roll, ref low, ref high);
	}

	private void parseSum(string text, ref int pos, bool roll, ref int low, ref int high)
	{
		int sign = 1;
		if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
		{
			sign = (text[pos] == '-') ? -1 : 1;
			++pos;
		}
		parseProduct(text, ref pos, roll, ref low, ref high);
		// A leading minus negates the interval and swaps its ends: "-1D6" spans -6 to -1.
		if (sign < 0)
		{
			int oldLow = low;
			low = -high;
			high = -oldLow;
		}

		// Reading stops at any character that is not + or - here, so "2D6/2" counts as "2D6".
		while (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
		{
			bool subtract = (text[pos] == '-');
			++pos;
			int termLow = 0;
			int termHigh = 0;
			parseProduct(text, ref pos, roll, ref termLow, ref termHigh);
			if (subtract)
			{
				// Subtraction pairs opposite ends: "2D6-1D4" spans 2-4 = -2 to 12-1 = 11.
				low -= termHigh;
				high -= termLow;
			}
			else
			{
				low += termLow;
				high += termHigh;
			}
		}
	}

	private void parseProduct(string text, ref int pos, bool roll, ref int low, ref int high)
	{
		parseFactor(text, ref pos, roll, ref low, ref high);
		while (pos < text.Length && (text[pos] == 'X' || text[pos] == '*'))
		{
			++pos;
			int factorLow = 0;
			int factorHigh = 0;
			parseFactor(text, ref pos, roll, ref factorLow, ref factorHigh);
			int a = low * factorLow;
			int b = low * factorHigh;
			int c = high * factorLow;
			int d = high * factorHigh;
			// The least and greatest of the four corner products bound the result: "1D6x10" spans
			// 10 to 60.
			low = Math.Min(Math.Min(a, b), Math.Min(c, d));
			high = Math.Max(Math.Max(a, b), Math.Max(c, d));
		}
	}

	private void parseFactor(string text, ref int pos, bool roll, ref int low, ref int high)
	{
		int start = pos;
		int number = parseNumber(text, ref pos);
		if (pos < text.Length && text[pos] == 'D')
		{
			// No digits before 'D' means one die, as in "D3", but "0D6" keeps a count of 0.
			int count = (pos == start) ? 1 : number;
			++pos;
			int sides = parseNumber(text, ref pos);
			if (roll)
			{
				int total = 0;
				for (int i = 0; i < count; ++i)
				{
					total += rollDie(sides);
				}
				low = total;
				high = total;
			}
			else
			{
				// n dice of m sides span n to n·m, so "2D6" gives 2 to 12; zero sides give 0 to 0.
				low = (sides > 0) ? count : 0;
				high = count * sides;
			}
			return;
		}
		// An empty factor, such as the one after the '+' in "2+", reads as 0.
		low = number;
		high = number;
	}

	private int parseNumber(string text, ref int pos)
	{
		int value = 0;
		while (pos < text.Length && char.IsDigit(text[pos]))
		{
			value = value * 10 + (text[pos] - '0');
			++pos;
		}
		return value;
	}
}
