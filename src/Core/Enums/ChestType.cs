namespace Core.Enums
{
	/// <summary>
	/// What a chest entry of the init data gives.
	/// </summary>
	public enum ChestType
	{
		Chest,
		Card,
		Gold,
		Gems,
		Tickets,
		Shield
	}
}
