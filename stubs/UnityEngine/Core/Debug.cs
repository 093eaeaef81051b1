// Stand-in for UnityEngine.Debug (engine not in the repository): every line goes to
// EngineHost.Logged ("Log: ...", "Warning: ...", "Error: ...", "Exception: ...") and to the console
// unless EngineHost.Quiet.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception)
		{
			Write("Exception", exception.GetType().Name + ": " + exception.Message);
			if (EngineHost.Quiet || exception.StackTrace == null) return;
			foreach (string line in exception.StackTrace.Split('\n'))
				if (!line.Contains("System.Reflection") && !line.Contains("InvokeStub_")) Console.WriteLine(line.TrimEnd());
		}

		static void Write(string kind, object message)
		{
			string line = kind + ": " + (message == null ? "Null" : message.ToString());
			lock (EngineHost.Logged) EngineHost.Logged.Add(line);
			if (!EngineHost.Quiet) Console.WriteLine(line);
		}
	}
}
