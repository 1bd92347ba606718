namespace Core.Enums
{
	/// <summary>
	/// Why the server refused to log the user in (the "error" of GetUser's answer). Unknown stands for
	/// any answer that names none of the others (a timeout, say).
	/// </summary>
	public enum LoginFailReason
	{
		Unknown,
		MissingUser,
		Attacked,
		Banned,
		MaintenanceSever
	}
}
