/*
 * Converts between plain values and boxed numbers. ValueToNSNumber returns its argument as is.
 * Each NSNumberToValue overload, chosen by the type of its ref output, converts the boxed value
 * with the matching System.Convert call, and a null number gives zero or false.
 */
using UnityEngine;
using System;

public static class GlobalMembersNSNumberHelper
{
	internal static ValueType ValueToNSNumber(ValueType value)
	{
		return value;
	}
	internal static void NSNumberToValue(ValueType number, ref bool output)
	{
		// Convert.ToBoolean gives true for any nonzero number and false for zero.
		output = Convert.ToBoolean(number);
	}
	internal static void NSNumberToValue(ValueType number, ref int output)
	{
		// Convert rounds fractions to the nearest even integer (2.5 gives 2, 3.5 gives 4). Like
		// every integer overload here, it throws OverflowException when the value does not fit.
		output = Convert.ToInt32(number);
	}
	internal static void NSNumberToValue(ValueType number, ref float output)
	{
		output = Convert.ToSingle(number);
	}
	internal static void NSNumberToValue(ValueType number, ref double output)
	{
		output = Convert.ToDouble(number);
	}
	internal static void NSNumberToValue(ValueType number, ref short output)
	{
		output = Convert.ToInt16(number);
	}
	internal static void NSNumberToValue(ValueType number, ref sbyte output)
	{
		output = Convert.ToSByte(number);
	}
	internal static void NSNumberToValue(ValueType number, ref long output)
	{
		output = Convert.ToInt64(number);
	}
	internal static void NSNumberToValue(ValueType number, ref byte output)
	{
		output = Convert.ToByte(number);
	}
	internal static void NSNumberToValue(ValueType number, ref ushort output)
	{
		output = Convert.ToUInt16(number);
	}
	internal static void NSNumberToValue(ValueType number, ref uint output)
	{
		output = Convert.ToUInt32(number);
	}
	internal static void NSNumberToValue(ValueType number, ref ulong output)
	{
		output = Convert.ToUInt64(number);
	}
}
