using UnityEngine;

/// <summary>
/// General helpers.
/// </summary>
public static class Utilities
{
	/// <summary>
	/// A copy of the vector that can be changed without touching the original.
	/// </summary>
	public static Vector3 Clone(Vector3 vector)
	{
		return new Vector3(vector.x, vector.y, vector.z);
	}
}
