/// <summary>
/// What a cell of the MapGrid holds: an empty cell, a cell outside the building limits, or the
/// element placed on it.
/// </summary>
public interface IMapGridField
{
	Core.Enums.MapGridFieldType GridFieldType { get; }
}
