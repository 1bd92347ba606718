/*
 * Once a second after start, and then every updateInterval seconds, it samples live West-team
 * entities to track four things: the furthest advance from the path start, the lowest-x running
 * and attacking units, a progress fraction across the map's x span, and the path point at that x.
 * Sampling waits until the gameplay manager's attacker has entities. Inited turns true after the
 * first full pass.
 */
using Core.Factory;
using Core;
using System.Collections;
using UnityEngine;

public class GameProgressChecker : DestroyableSingleton<GameProgressChecker>
{
	public float Progress { get; private set; }
	public float ProgressInXPos { get; private set; }
	public Vector3 WaypointPosLerp { get; private set; }
	public float StartMapX { get; private set; }
	public float EndMapX { get; private set; }
	public Vector3 ClosestMovingEntityPos { get; private set; }
	public Vector3 ClosestAttackingEntityPos { get; private set; }
	public Vector3 FurthestEntity { get; private set; }
	public Core.InGameModels.Entity ClosestMovingEntity { get; set; }
	public bool Inited { get; private set; }

	private Coroutine _CheckCoroutine;
	public float updateInterval = 1f;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The sampling loop never ends by itself, so it is stopped here.
		if (_CheckCoroutine != null)
		{
			StopCoroutine(_CheckCoroutine);
			_CheckCoroutine = null;
		}
	}

	private void Start()
	{
		_CheckCoroutine = StartCoroutine(CheckCoroutine());
		// The map bounds come from the first and last path waypoints.
		Vector3[] waypoints = MainInGamePath.instance.waypoints;
		ProgressInXPos = waypoints[0].x;
		StartMapX = waypoints[0].x;
		EndMapX = waypoints.Last().x;
	}

	private IEnumerator CheckCoroutine()
	{
		Inited = false;
		yield return new WaitForSeconds(1f);
		while (DestroyableSingleton<GameplayManager>.instance == null || DestroyableSingleton<GameplayManager>.instance.AttackerPlayer == null || DestroyableSingleton<GameplayManager>.instance.AttackerPlayer.Entities == null || DestroyableSingleton<GameplayManager>.instance.AttackerPlayer.Entities.Count == 0)
		{
			yield return null;
		}
		while (true)
		{
			if (StaticSingleton<EntityFactory>.Instance == null)
			{
				yield return null;
				continue;
			}
			System.Collections.Generic.List<Core.InGameModels.Entity> westEntities = StaticSingleton<EntityFactory>.Instance.GetEntitiesOfTeam(Core.Enums.Team.West);
			Vector3[] waypoints = MainInGamePath.instance.waypoints;
			if (westEntities.Count == 0)
			{
				yield return new WaitForSeconds(0.2f);
				continue;
			}
			ClosestMovingEntity = null;
			// The last live entity in the list seeds the comparisons. If none is alive,
			// ClosestMovingEntity stays null and the positions keep their previous values.
			for (int j = westEntities.Count - 1; j >= 0; j--)
			{
				if ((bool)westEntities[j] && westEntities[j].gameObject != null && westEntities[j].State != Core.Enums.EntityState.Dead)
				{
					ClosestMovingEntity = westEntities[j];
					ClosestMovingEntityPos = ClosestMovingEntity.Position;
					break;
				}
			}
			// The attacking and furthest positions start from that seed. If nothing attacks
			// further left, the attacking position stays equal to the seed.
			ClosestAttackingEntityPos = ClosestMovingEntityPos;
			FurthestEntity = ClosestMovingEntityPos;
			for (int i = 0; i < westEntities.Count; i++)
			{
				if (westEntities[i] == null || westEntities[i].gameObject == null || westEntities[i].State == Core.Enums.EntityState.Dead)
				{
					continue;
				}
				// Furthest is measured by full 3D squared distance from the first waypoint, not by
				// x alone.
				if ((westEntities[i].Position - waypoints[0]).sqrMagnitude > (FurthestEntity - waypoints[0]).sqrMagnitude)
				{
					FurthestEntity = westEntities[i].Position;
				}
				if (westEntities[i].State == Core.Enums.EntityState.Run)
				{
					// Here closest means the smallest x among running entities.
					if (ClosestMovingEntityPos.x > westEntities[i].Position.x)
					{
						ClosestMovingEntityPos = westEntities[i].Position;
						ClosestMovingEntity = westEntities[i];
					}
				}
				if (westEntities[i].State == Core.Enums.EntityState.Attack)
				{
					if (ClosestAttackingEntityPos.x > westEntities[i].Position.x)
					{
						ClosestAttackingEntityPos = westEntities[i].Position;
					}
				}
			}
			// With start x 0 and end x 100, a furthest x of 25 gives 0.25. The value is not
			// clamped.
			Progress = (FurthestEntity.x - waypoints[0].x) / (waypoints.Last().x - waypoints[0].x);
			ProgressInXPos = FurthestEntity.x;
			// Below 1 the furthest x is left of the last waypoint, so a higher waypoint exists and
			// j + 1 stays in range.
			if (Progress < 1f)
			{
				int j;
				for (j = 0; j < waypoints.Length; j++)
				{
					if (waypoints[j].x > ProgressInXPos)
					{
						j--;
						break;
					}
				}
				// Left of the first waypoint, t comes out negative. Vector3.Lerp clamps it, so the
				// result is the first waypoint.
				if (j < 0)
				{
					j = 0;
				}
				float t = (ProgressInXPos - waypoints[j].x) / (waypoints[j + 1].x - waypoints[j].x);
				WaypointPosLerp = Vector3.Lerp(waypoints[j], waypoints[j + 1], t);
			}
			Inited = true;
			yield return new WaitForSeconds(updateInterval);
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (Application.isPlaying)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawCube(new Vector3(ProgressInXPos, 0f, 0f), new Vector3(1f, 1f, 10000f));
			Gizmos.color = Color.red;
			Gizmos.DrawCube(WaypointPosLerp, new Vector3(1f, 1000f, 1f));
		}
	}
}
