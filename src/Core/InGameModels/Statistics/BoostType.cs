namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// The entity statistic a boost changes; each entity keeps one Statistic per type it has.
	/// </summary>
	public enum BoostType
	{
		Life,
		LifeRegen,
		Armor,
		DamageReduction,
		DamageAmplification,
		Stunned,
		Fear,
		MindControl,
		MagicBarier,
		Freeze,
		Bleeding,
		Poison,
		Burn,
		Attack,
		ASpeed,
		AttackRange,
		AttackRangeAngle,
		Empower,
		Haste,
		MSpeed,
		Vampirism
	}
}
