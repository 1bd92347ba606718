using System.Text;
using UnityEngine;

/// <summary>
/// Keeps every log message of the session in memory, so a support ticket can carry the whole log.
/// </summary>
public static class LogCatcher
{
	private static readonly StringBuilder fullLog = new StringBuilder();
	private static bool isRegistered;

	/// <summary>
	/// The log so far, one message a line, each prefixed by its type; errors and exceptions carry
	/// their stack trace.
	/// </summary>
	public static StringBuilder FullLog
	{
		get
		{
			Register();
			return fullLog;
		}
	}

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	private static void Register()
	{
		if (isRegistered)
		{
			return;
		}
		isRegistered = true;
		Application.logMessageReceived += OnLogMessageReceived;
	}

	private static void OnLogMessageReceived(string condition, string stackTrace, LogType type)
	{
		lock (fullLog)
		{
			fullLog.Append('[').Append(type).Append("] ").AppendLine(condition);
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				fullLog.AppendLine(stackTrace);
			}
		}
	}
}
