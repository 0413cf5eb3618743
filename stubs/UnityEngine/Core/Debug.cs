// Stand-in for the engine's Debug: log lines go to the console (stdout) and to
// Application.logMessageReceived, as the engine's player log does.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		private static readonly object s_lock = new object();

		public static bool isDebugBuild { get { return EngineLoop.IsDebugBuild; } }

		public static void Log(object message) { write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { write(LogType.Log, message, null); }
		public static void LogFormat(string format, params object[] args) { write(LogType.Log, string.Format(format, args), null); }
		public static void LogFormat(Object context, string format, params object[] args) { write(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { write(LogType.Warning, message, null); }
		public static void LogWarningFormat(string format, params object[] args) { write(LogType.Warning, string.Format(format, args), null); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { write(LogType.Warning, string.Format(format, args), null); }
		public static void LogError(object message) { write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { write(LogType.Error, message, null); }
		public static void LogErrorFormat(string format, params object[] args) { write(LogType.Error, string.Format(format, args), null); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { write(LogType.Error, string.Format(format, args), null); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) return;
			write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
		}

		public static void Assert(bool condition) { if (!condition) write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) write(LogType.Assert, message, null); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) write(LogType.Assert, message, null); }

		/// <summary>Pauses the editor; a player ignores it.</summary>
		public static void Break() {}

		public static void DrawLine(Vector3 start, Vector3 end) {}
		public static void DrawLine(Vector3 start, Vector3 end, Color color) {}
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) {}
		public static void DrawRay(Vector3 start, Vector3 dir) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) {}

		private static void write(LogType type, object message, string stack_trace)
		{
			string text = message == null ? "Null" : message.ToString();
			string line;
			switch (type)
			{
				case LogType.Warning: line = "Warning: " + text; break;
				case LogType.Error: line = "Error: " + text; break;
				case LogType.Assert: line = "Assert: " + text; break;
				case LogType.Exception: line = text + (string.IsNullOrEmpty(stack_trace) ? "" : Environment.NewLine + stack_trace); break;
				default: line = text; break;
			}
			lock (s_lock)
			{
				Console.Out.WriteLine(line);
				Console.Out.Flush();
			}
			// Apart from exceptions, listeners get an empty stack trace here. By default the
			// engine passes the script stack of the logging call for logs, warnings and errors as
			// well.
			Application.raise_log(text, stack_trace ?? string.Empty, type);
		}
	}
}
