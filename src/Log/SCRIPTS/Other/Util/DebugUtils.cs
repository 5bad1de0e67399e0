/*
 * Debug-only assertion and logging helpers. Every method carries Conditional("DEBUG"), so when
 * DEBUG is not defined, calls to them and their argument expressions are removed from the build. A
 * failed assertion logs through Debug.LogError and returns instead of throwing, so execution
 * continues past it. Messages with extra parameters are formatted by NSString.stringWithFormat
 * before logging.
 */
using UnityEngine;
using System.Diagnostics;

public class DebugUtils
{
	/// <summary>
	/// Empty body; a call only references its argument and does nothing.
	/// </summary>
	[Conditional("DEBUG")]
	public static void RG_UNUSED(object o)
	{	

	}
	
	[Conditional("DEBUG")]
	public static void RG_ASSERT(bool condition)
	{
		if (!(condition))
        {   
            UnityEngine.Debug.LogError("Assert failed");
        }
	}

	/// <summary>
	/// Passes for any non-null string, including an empty one.
	/// </summary>
	[Conditional("DEBUG")]
	public static void RG_ASSERT(string condition)
	{
		if (!(condition != null))
        {   
            UnityEngine.Debug.LogError("Assert failed");
        }
	}
	

	[Conditional("DEBUG")]
	public static void RG_ASSERT_(bool condition)
	{
		if (!(condition))
        {   
            UnityEngine.Debug.LogError("Assert failed");
        }
	}
	
	
	[Conditional("DEBUG")]
	public static void RG_ASSERT_(object condition)
	{
		if (!(condition != null))
        {   
            UnityEngine.Debug.LogError("Assert failed");
        }
	}
	

	/// <summary>
	/// Fails on null, and also on a DictionaryValueItem whose pointerValue() is null; a null o logs
	/// once, since the is test is false for null.
	/// </summary>
	[Conditional("DEBUG")]
	public static void RG_ASSERT_NN(object o)
	{
        if (o ==  null)
        {   
            UnityEngine.Debug.LogError("Assert failed");
        }
		
		if ((o is DictionaryValueItem) && (((DictionaryValueItem)o).pointerValue()== null ))
        {   
            UnityEngine.Debug.LogError("Assert failed");
        }
	}
	
	[Conditional("DEBUG")]
	public static void RG_ASSERT(bool condition, string message)
	{
		if (!(condition))
        {
            UnityEngine.Debug.LogError(message);
        }
	}
	
	[Conditional("DEBUG")]
	public static void RG_ASSERT(bool condition, string message, params object[] ps)
	{
		if (!(condition))
        {
            UnityEngine.Debug.LogError(NSString.stringWithFormat(message , ps));
        }
	}
	
	
	/// <summary>
	/// param1 is converted to text only when the check fails.
	/// </summary>
	[Conditional("DEBUG")]
	public static void RG_ASSERT(object condition, string message, object param1)
	{
		if (!(condition != null))
        {
            UnityEngine.Debug.LogError(message + " " +  param1.ToString());
        }
	}
	
	[Conditional("DEBUG")]
	public static void RG_ASSERT(object condition, string message)
	{
		if (condition == null)
        {
            UnityEngine.Debug.LogError(message);
        }
	}
	
	/// <summary>
	/// Zero fails; any nonzero value, negative included, passes.
	/// </summary>
	[Conditional("DEBUG")]
	public static void RG_ASSERT(int condition, string message)
	{
		if (!(condition != 0))
        {   
            UnityEngine.Debug.LogError(message);
        }
	}
	
	[Conditional("DEBUG")]
	public static void NSLog(string message, params object[] ps)
	{
        UnityEngine.Debug.Log(NSString.stringWithFormat(message , ps));
	}
	
	/// <summary>
	/// Logs an error unconditionally whenever the call is compiled in.
	/// </summary>
	[Conditional("DEBUG")]
	public static void RG_ASSERT_FAIL(string message, params object[] ps)
	{
		 UnityEngine.Debug.LogError(NSString.stringWithFormat(message , ps));
	}
	
	[Conditional("DEBUG")]
	public static void RG_LOG_VERBOSE(string message, params object[] ps)
	{        
         UnityEngine.Debug.Log(NSString.stringWithFormat(message , ps));
	}
	
	[Conditional("DEBUG")]
	public static void RG_LOG(string message, params object[] ps)
	{        
         UnityEngine.Debug.Log(NSString.stringWithFormat(message , ps));
	}
	
	
	[Conditional("DEBUG")]
	public static void RG_LOG_BETA(string message, params object[] ps)
	{        
         UnityEngine.Debug.Log(NSString.stringWithFormat(message , ps));
	}
}
