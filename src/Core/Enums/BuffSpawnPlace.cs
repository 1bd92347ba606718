namespace Core.Enums
{
	/// <summary>
	/// Where a skill's buff effect is attached on the entity it affects.
	/// </summary>
	public enum BuffSpawnPlace
	{
		Character,
		OverHead,
		ShootTarget
	}
}
