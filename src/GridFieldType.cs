/// <summary>
/// Names for a grid cell's type as the build view colours it: occupant is a cell an element can
/// move onto, that is an empty one.
/// </summary>
public static class GridFieldType
{
	public const Core.Enums.MapGridFieldType occupant = Core.Enums.MapGridFieldType.Empty;
}
