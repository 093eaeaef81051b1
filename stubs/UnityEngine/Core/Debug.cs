// Stand-in for UnityEngine.Debug (engine not in the repository): every line goes to
// EngineHost.Logged ("Log: ...", "Warning: ...", "Error: ...", "Exception: ...") and to the console
// unless EngineHost.Quiet.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write("Log", message); }
		public static void Log(object message, Object context) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogException(Exception exception)
		{
			Write("Exception", exception.GetType().Name + ": " + exception.Message);
			if (!EngineHost.Quiet) Console.WriteLine(exception.StackTrace);
		}

		static void Write(string kind, object message)
		{
			string line = kind + ": " + (message == null ? "Null" : message.ToString());
			lock (EngineHost.Logged) EngineHost.Logged.Add(line);
			if (!EngineHost.Quiet) Console.WriteLine(line);
		}
	}
}
