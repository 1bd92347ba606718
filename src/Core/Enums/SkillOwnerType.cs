namespace Core.Enums
{
	/// <summary>
	/// What kind of object owns a skill (SkillOwner.OwnerType).
	/// </summary>
	public enum SkillOwnerType
	{
		Entity
	}
}
