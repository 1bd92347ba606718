namespace Core.Enums
{
	/// <summary>
	/// What holds a MapGrid cell. Empty cells can be built on (callers also test them as Free);
	/// OutOfBuildArea and OutOfNavmesh cells are outside the building limits or off the navmesh;
	/// the rest are taken by a placed element.
	/// </summary>
	public enum MapGridFieldType
	{
		Empty,
		OutOfBuildArea,
		OutOfNavmesh,
		EntityBuildView,
		Growable,
		Decoration,

		Free = Empty
	}
}
