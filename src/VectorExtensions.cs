using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Moves between the ground plane (x, z of the world) and 2D vectors, distances on the ground, and
/// snapping points onto the navigation mesh.
/// </summary>
public static class VectorExtensions
{
	/// <summary>
	/// (x, y, z) to (x, z): the point on the ground plane.
	/// </summary>
	public static Vector2 ToVec2XZ(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.z);
	}

	public static Vector2 ToVec2XY(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.y);
	}

	/// <summary>
	/// (x, y) to (x, 0, y): a ground point back in the world, at height 0.
	/// </summary>
	public static Vector3 ToVec3XZ(this Vector2 vector)
	{
		return new Vector3(vector.x, 0f, vector.y);
	}

	/// <summary>
	/// (x, y) to (x, height, y).
	/// </summary>
	public static Vector3 ToVec3XZAndY(this Vector2 vector, float height)
	{
		return new Vector3(vector.x, height, vector.y);
	}

	public static Vector3 ToVec3XY(this Vector2 vector)
	{
		return new Vector3(vector.x, vector.y, 0f);
	}

	/// <summary>
	/// Puts the point at the height of reference, keeping its place on the ground plane.
	/// </summary>
	public static void NeutralizeY(ref this Vector3 position, Vector3 reference)
	{
		position.y = reference.y;
	}

	/// <summary>
	/// Squared length on the ground plane, height left out.
	/// </summary>
	public static float SqrMagnitudeXZ(this Vector3 vector)
	{
		return vector.x * vector.x + vector.z * vector.z;
	}

	/// <summary>
	/// Squared distance to other on the ground plane, height left out.
	/// </summary>
	public static float SqrMagnitudeXZ(this Vector3 vector, Vector3 other)
	{
		float x = vector.x - other.x;
		float z = vector.z - other.z;
		return x * x + z * z;
	}

	public static float MagnitudeXZ(this Vector3 vector)
	{
		return Mathf.Sqrt(vector.SqrMagnitudeXZ());
	}

	/// <summary>
	/// The nearest point of the navigation mesh within maxDistance; false (and the point itself)
	/// when there is none.
	/// </summary>
	public static bool NavMeshSafe(this Vector3 position, float maxDistance, out Vector3 result)
	{
		NavMeshHit hit;
		if (NavMesh.SamplePosition(position, out hit, maxDistance, NavMesh.AllAreas))
		{
			result = hit.position;
			return true;
		}

		result = position;
		return false;
	}

	/// <summary>
	/// The nearest edge point of the navigation mesh; false (and the point itself) when there is
	/// none.
	/// </summary>
	public static bool NavMeshClosestEdge(this Vector3 position, out Vector3 result)
	{
		NavMeshHit hit;
		if (NavMesh.FindClosestEdge(position, out hit, NavMesh.AllAreas))
		{
			result = hit.position;
			return true;
		}

		result = position;
		return false;
	}
}
