// Stand-in for UnityEngine.Debug: the log goes to the console and to the callback that
// Application.RegisterLogCallback set.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); Report (message, LogType.Log); }
		public static void LogWarning (object message) { Console.WriteLine ("Warning: " + message); Report (message, LogType.Warning); }
		public static void LogError (object message) { Console.Error.WriteLine ("Error: " + message); Report (message, LogType.Error); }
		public static void LogException (Exception exception) { Console.Error.WriteLine ("Exception: " + exception); Report (exception.Message, LogType.Exception); }

		static void Report (object message, LogType type)
		{
			var callback = Application.logCallback;
			if (callback == null)
				return;
			// as in Unity, what the callback throws stays in the engine and never reaches the logging code
			try { callback (message == null ? "Null" : message.ToString (), Environment.StackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine ("Exception in log callback: " + e); }
		}
		// pauses the editor; there is none
		public static void Break () { }
	}
}
