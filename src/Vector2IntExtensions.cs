using UnityEngine;

/// <summary>
/// Grid positions: a position never set holds the default (0, 0), which counts as empty.
/// </summary>
public static class Vector2IntExtensions
{
	extension(Vector2Int position)
	{
		/// <summary>
		/// True while the position is still the default one, so it names no cell taken yet.
		/// </summary>
		public bool IsEmpty
		{
			get { return position.x == 0 && position.y == 0; }
		}
	}
}
