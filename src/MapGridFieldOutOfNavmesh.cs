/// <summary>
/// A cell that is not on the navmesh, where nothing can stand. All such cells share one instance,
/// which has no grid position of its own.
/// </summary>
public class MapGridFieldOutOfNavmesh : IMapGridField
{
	private static readonly MapGridFieldOutOfNavmesh instance = new MapGridFieldOutOfNavmesh();

	private MapGridFieldOutOfNavmesh()
	{
	}

	public static MapGridFieldOutOfNavmesh GetInstance()
	{
		return instance;
	}

	public Core.Enums.MapGridFieldType GridFieldType
	{
		get { return Core.Enums.MapGridFieldType.OutOfNavmesh; }
	}
}
