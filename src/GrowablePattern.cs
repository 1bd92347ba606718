using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rule for where new growables appear on the base grid (GrowableInitData.growPatterns).
/// </summary>
[System.Serializable]
public abstract class GrowablePattern
{
	public abstract GrowablePatternType PatternType { get; }

	/// <summary>
	/// Grid positions where growables may appear now, given the elements on the grid.
	/// </summary>
	public abstract IEnumerable<Vector2Int> FindPatternPositions(List<MapGridElement> elements);
}
