namespace Core.Enums
{
	/// <summary>
	/// Key of a skill parameter in SkillInitData.skillInputs; the value is a formula string, one
	/// entry per level separated by ';'.
	/// </summary>
	public enum SkillInputType
	{
		Damage,
		Heal,
		WorkTime,
		BoostStrength,
		MaxBonus,
		MaxStack,
		ExplosionRange,
		SecondaryExplosionRange,
		StunDuration,
		EntityId,
		EntityCount,
		EntitySpawnDelay,
		SendWaitTime,
		HeroPassiveASBonus,
		HeroPassiveDmgBonus,
		HeroPassiveHPBonus,
		HeroPassiveRangeBonus,
		HeroPassiveTargetCategories,
		HeroPassiveTargetFraction
	}
}
