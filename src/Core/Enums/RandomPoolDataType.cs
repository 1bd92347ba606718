namespace Core.Enums
{
	/// <summary>
	/// Which roll a QuickRandom pool of an entity serves.
	/// </summary>
	public enum RandomPoolDataType
	{
		CriticAttack,
		MissAttack,
		StunAttack,
		Dodge
	}
}
