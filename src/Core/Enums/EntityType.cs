namespace Core.Enums
{
	/// <summary>
	/// Kind of building the build menu congratulates on; its name, upper-cased, forms the
	/// localization key.
	/// </summary>
	public enum EntityType
	{
		OffenseBuilding,
		DefenseBuilding,
		ResourceBuilding,
		DefenseWall,
		BaseObstacle,
		Trap,
		NeutralTrap
	}
}
