namespace Core.Enums
{
	/// <summary>
	/// Player-wide bonus granted by game or enemy settings.
	/// </summary>
	public enum GlobalBonusType
	{
		Mana,
		ManaRegen
	}
}
