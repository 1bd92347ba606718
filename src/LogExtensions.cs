using UnityEngine;

/// <summary>
/// Logging from any object: the message is prefixed with the object's type, formatted with the
/// arguments when there are any, and a Unity object is passed along as the log's context.
/// </summary>
public static class LogExtensions
{
	public static void Log(this object source, string message, params object[] args)
	{
		Debug.Log(Format(source, message, args), source as Object);
	}

	public static void LogWarn(this object source, string message, params object[] args)
	{
		Debug.LogWarning(Format(source, message, args), source as Object);
	}

	public static void LogError(this object source, string message, params object[] args)
	{
		Debug.LogError(Format(source, message, args), source as Object);
	}

	private static string Format(object source, string message, object[] args)
	{
		string text = args != null && args.Length > 0 ? string.Format(message, args) : message;
		return "[" + (source != null ? source.GetType().Name : "null") + "] " + text;
	}
}
