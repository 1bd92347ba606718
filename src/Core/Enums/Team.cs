namespace Core.Enums
{
	/// <summary>
	/// Side of the map. The attacker plays West and the defender East; None is an unset side.
	/// </summary>
	public enum Team
	{
		None,
		West,
		East
	}
}
