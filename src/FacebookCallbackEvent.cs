/// <summary>
/// Callback signature that reports whether a Facebook request succeeded, together with a message
/// string.
/// </summary>
public delegate void FacebookCallbackEvent(bool success, string message);
