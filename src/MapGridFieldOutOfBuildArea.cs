/// <summary>
/// A cell on the navmesh but outside the base's building limits. All such cells share one
/// instance, which has no grid position of its own.
/// </summary>
public class MapGridFieldOutOfBuildArea : IMapGridField
{
	private static readonly MapGridFieldOutOfBuildArea instance = new MapGridFieldOutOfBuildArea();

	private MapGridFieldOutOfBuildArea()
	{
	}

	public static MapGridFieldOutOfBuildArea GetInstance()
	{
		return instance;
	}

	public Core.Enums.MapGridFieldType GridFieldType
	{
		get { return Core.Enums.MapGridFieldType.OutOfBuildArea; }
	}
}
