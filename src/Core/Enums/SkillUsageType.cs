namespace Core.Enums
{
	/// <summary>
	/// How a skill is aimed: Manual skills are the entity's own attacks, the others are cast at an
	/// area, in a direction, or without a target.
	/// </summary>
	public enum SkillUsageType
	{
		Manual,
		AreaTarget,
		Directional,
		NoTarget
	}
}
