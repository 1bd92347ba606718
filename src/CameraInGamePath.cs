/*
 * Holds a path as an array of waypoints assumed to run in ascending x, and maps any x position to
 * a path index or an interpolated z. The latest instance to wake is published through the static
 * instance field until it is destroyed. In the editor it draws the path and a vertical marker at
 * the scene camera's x.
 */
using UnityEngine;

public class CameraInGamePath : MonoBehaviour
{
	public static CameraInGamePath instance;

	public Vector3[] waypoints;

	public void OnDrawGizmosSelected()
	{
		if (waypoints != null && waypoints.Length > 0)
		{
			Gizmos.DrawSphere(waypoints[0], 0.5f);
			for (int i = 1; i < waypoints.Length; i++)
			{
				Gizmos.color = Color.cyan;
				Gizmos.DrawLine(waypoints[i - 1], waypoints[i]);
				Gizmos.DrawSphere(waypoints[i], 0.5f);
			}
			Camera current = Camera.current;
			if ((bool)current)
			{
				Gizmos.color = Color.black;
				float z = FindClosestZPos(current.transform.position.x);
				Gizmos.DrawLine(new Vector3(current.transform.position.x, -10000f, z), new Vector3(current.transform.position.x, 10000f, z));
			}
		}
	}

	/// <summary>
	/// Returns the last waypoint with x ≤ xPos, clamped into range. For x = 0, 10, 20: xPos 15
	/// gives 1, xPos −5 gives 0, and xPos 25 gives 2.
	/// </summary>
	public int FindClosestWaypoint(float xPos)
	{
		int i = 0;
		for (; i < waypoints.Length; i++)
		{
			if (waypoints[i].x > xPos)
			{
				i--;
				break;
			}
		}
		if (i == waypoints.Length)
		{
			i = waypoints.Length - 1;
		}
		if (i == -1)
		{
			i = 0;
		}
		return i;
	}

	public float FindClosestZPos(float xPos)
	{
		int waypointIndex = FindClosestWaypoint(xPos);
		// At or past the last waypoint there is no next segment, so the last waypoint's z is used
		// as it is.
		if (waypointIndex + 1 >= waypoints.Length)
		{
			return waypoints[waypointIndex].z;
		}
		// For waypoints (0, z 0) and (10, z 4), xPos 5 gives t = 0.5 and z = 2. Mathf.Lerp clamps
		// t, so an x left of the path yields the first z.
		float t = (xPos - waypoints[waypointIndex].x) / (waypoints[waypointIndex + 1].x - waypoints[waypointIndex].x);
		return Mathf.Lerp(waypoints[waypointIndex].z, waypoints[waypointIndex + 1].z, t);
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
