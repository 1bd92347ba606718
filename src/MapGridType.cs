/// <summary>
/// Cell layout of the build map grid.
/// </summary>
public enum MapGridType
{
	Hex,
	Quad,
	Circle
}
