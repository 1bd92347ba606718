using Core.Enums;
using UnityEngine;

/// <summary>
/// The lane of a battle map, as waypoints sorted by ascending x from the west end to the east end.
/// The West team starts at the first waypoint and heads for the last; the East team the other way
/// round. One instance lives in each battle map.
/// </summary>
public class MainInGamePath : MonoBehaviour
{
	public static MainInGamePath instance;

	public Vector3[] waypoints = new Vector3[0];

	/// <summary>
	/// Length of the lane along its waypoints.
	/// </summary>
	public float PathDistance
	{
		get
		{
			float distance = 0f;
			for (int i = 1; i < waypoints.Length; i++)
			{
				distance += Vector3.Distance(waypoints[i - 1], waypoints[i]);
			}
			return distance;
		}
	}

	/// <summary>
	/// Where a team's units come from: the first waypoint for West, the last for East.
	/// </summary>
	public static Vector3 MapStartPoint(Team team)
	{
		Vector3[] points = instance.waypoints;
		return team == Team.East ? points[points.Length - 1] : points[0];
	}

	/// <summary>
	/// Where a team's units head for: the last waypoint for West, the first for East.
	/// </summary>
	public static Vector3 MapEndPoint(Team team)
	{
		Vector3[] points = instance.waypoints;
		return team == Team.East ? points[0] : points[points.Length - 1];
	}

	/// <summary>
	/// Index of the last waypoint whose x is not greater than xPos; 0 before the first one.
	/// </summary>
	public int FindClosestWaypoint(float xPos)
	{
		int i = 0;
		while (i < waypoints.Length && waypoints[i].x <= xPos)
		{
			i++;
		}
		return Mathf.Max(0, i - 1);
	}

	/// <summary>
	/// Z of the lane at xPos, linear between the waypoints around it and held past the ends.
	/// </summary>
	public float FindClosestZPos(float xPos)
	{
		int index = FindClosestWaypoint(xPos);
		if (index + 1 >= waypoints.Length || xPos <= waypoints[index].x)
		{
			return waypoints[index].z;
		}
		float span = waypoints[index + 1].x - waypoints[index].x;
		if (span <= 0f)
		{
			return waypoints[index].z;
		}
		float t = (xPos - waypoints[index].x) / span;
		return Mathf.Lerp(waypoints[index].z, waypoints[index + 1].z, t);
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		for (int i = 1; i < waypoints.Length; i++)
		{
			Gizmos.DrawLine(waypoints[i - 1], waypoints[i]);
		}
	}
}
