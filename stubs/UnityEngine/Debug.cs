// Stand-in for UnityEngine.Debug and LogType: writes log lines to the console (stdout), warnings/errors/exceptions with a
// prefix, and raises StandIn.LogMessage and Application.logMessageReceived. DrawLine/DrawRay draw nothing.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public class Debug
	{
		public static bool isDebugBuild { get { return StandIn.IsDebugBuild; } }

		/// <summary>
		/// This stub only stores the flag, while Unity uses it to show or hide the developer
		/// console of a development build; ClearDeveloperConsole below likewise does nothing here.
		/// </summary>
		public static bool developerConsoleVisible { get; set; }

		static string Text(object message)
		{
			if (message == null) return "Null";
			return message.ToString();
		}

		internal static void Write(LogType type, string message)
		{
			string prefix;
			switch (type)
			{
				case LogType.Warning: prefix = "Warning: "; break;
				case LogType.Error: prefix = "Error: "; break;
				case LogType.Assert: prefix = "Assert: "; break;
				case LogType.Exception: prefix = "Exception: "; break;
				default: prefix = string.Empty; break;
			}
			if (!StandIn.Quiet || type != LogType.Log) Console.Out.WriteLine(prefix + message);
			StandIn.RaiseLog(message, type);
		}

		public static void Log(object message) { Write(LogType.Log, Text(message)); }
		public static void Log(object message, Object context) { Write(LogType.Log, Text(message)); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }

		public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }

		public static void LogError(object message) { Write(LogType.Error, Text(message)); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Text(message)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

		public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "Null" : exception.ToString()); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		/// <summary>
		/// These always run, while Unity marks LogAssertion, LogAssertionFormat and the Assert
		/// overloads below [Conditional("UNITY_ASSERTIONS")], so calls to them are removed from
		/// builds without that symbol.
		/// </summary>
		public static void LogAssertion(object message) { Write(LogType.Assert, Text(message)); }
		public static void LogAssertion(object message, Object context) { Write(LogType.Assert, Text(message)); }
		public static void LogAssertionFormat(string format, params object[] args) { Write(LogType.Assert, string.Format(format, args)); }

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, Object context) { Assert(condition); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message)); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
		public static void Assert(bool condition, object message, Object context) { Assert(condition, message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }

		// A pause of the editor: the player has none.
		public static void Break() { }

		public static void ClearDeveloperConsole() { }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		internal static string StackTraceText(int skip)
		{
			return new StackTrace(skip, false).ToString();
		}
	}
}
