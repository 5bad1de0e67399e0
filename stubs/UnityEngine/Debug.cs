// Stand-in for the Unity engine (UnityEngine): state only, renders nothing.
using System;

namespace UnityEngine
{
	// Each message is one line on standard output.
	public static class Debug
	{
		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(prefix + text);
			Console.Out.Flush();
		}

		public static void Log(object message)
		{
			Write("", message);
		}

		/// <summary>
		/// The context is ignored here; in Unity it marks the object the message refers to in the
		/// Editor.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			string text = exception.GetType().FullName + ": " + exception.Message;
			string trace = exception.StackTrace;
			if (!string.IsNullOrEmpty(trace))
				text += " (" + trace + ")";
			Write("Error: ", text);
		}

		public static void LogException(Exception exception, Object context)
		{
			LogException(exception);
		}
	}
}
