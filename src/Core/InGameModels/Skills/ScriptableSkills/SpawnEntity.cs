/*
 * A castable skill that spawns a per-level unit type around a target position, one unit at a time
 * with a per-level delay between them. Init reads the unit id, count and delay for the current
 * level and precomputes local offsets, which both the spawn loop and the targeting marker use.
 * ActivateInternal starts the Spawn coroutine and reports success at once, so the cast counts
 * before every unit has appeared. Each step fits the point to the navmesh, spawns one unit, plays
 * its sound and effect, reports it to the owner and, for a team other than the local player's,
 * sets its move target to a map end point.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Delegates;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills.ScriptableSkills;
using ZenleRix;
using UnityEngine;
using UnityEngine.AI;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class SpawnEntity : ScriptableSkill
	{
		public Transform spawnEffect;

		public AudioEvent summonAudio;
		public Transform spawnPosMarkerPrefab;
		public float spawnRadius = 2f;

		public float singleMarkerScale = 1f;

		protected string unitToSpawn;
		protected int countOfUnits;
		protected float spawnDelay;
		protected Transform spawnPosMarker;
		protected Vector3[] spawnOffsets;

		public string EntityToSpawnCodeName
		{
			get { return unitToSpawn; }
		}

		public override Transform AreaTargetMarker
		{
			get
			{
				// The marker is built on first read and needs Init to have filled spawnOffsets. An
				// empty parent gets one prefab child per offset at that local position, scaled by
				// singleMarkerScale, and is left inactive. It is cached after that, and the getter
				// returns null while no prefab is assigned.
				if (spawnPosMarker == null && spawnPosMarkerPrefab)
				{
					GameObject go = new GameObject("SpawnEntityMarker");
					spawnPosMarker = go.transform;

					for (int i = 0; i < spawnOffsets.Length; i++)
					{
						Transform tr = Instantiate(spawnPosMarkerPrefab);
						tr.parent = spawnPosMarker;
						tr.localPosition = spawnOffsets[i];
						tr.localScale = Vector3.one * singleMarkerScale;
					}
					go.SetActive(false);
				}

				return spawnPosMarker;
			}
		}

		public override IEnumerable<Vector3> SummonPos
		{
			// These are local offsets relative to the cast point, not world positions.
			get { return spawnOffsets; }
		}

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			unitToSpawn = GetScriptableVal(SkillInputType.EntityId).Split(';')[Level - 1];
			countOfUnits = (int)CalcStr(GetScriptableVal(SkillInputType.EntityCount), Level - 1);
			// The delay is in seconds and is read per level, like the count.
			spawnDelay = CalcStr(GetScriptableVal(SkillInputType.EntitySpawnDelay), Level - 1);
			spawnOffsets = new Vector3[countOfUnits];
			spawnOffsets[0] = Vector3.zero;

			// The layout puts one unit at the centre and spreads the rest evenly on a ring for
			// three or more units, for example a 90 degree step for five units. Two units form a
			// mirrored pair at half the radius, and one unit stays at the centre.
			if (spawnOffsets.Length > 2)
			{
				float angle = 0f;
				float step = 360f / (spawnOffsets.Length - 1);
				for (int i = 1; i < spawnOffsets.Length; i++)
				{
					Vector3 spawnOffset = (Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward) * spawnRadius;
					spawnOffsets[i] = spawnOffset;
					angle += step;

				}
			}
			else if (spawnOffsets.Length == 2)
			{
				spawnOffsets[0] = (Vector3.forward * spawnRadius) * 0.5f;
				spawnOffsets[1] = -spawnOffsets[0];
			}

			FXPoolController.PreloadEffect(EntityOwner.EntityView.VfxSettings.customSummonVFX);
			FXPoolController.PreloadEffect(spawnEffect);
		}
		
		protected override bool ActivateInternal(Vector3? position)
		{
			// The position must be non-null, because reading Value on an empty nullable throws.
			Vector3 pos = position.Value;
			base.ActivateInternal(pos);
			// Returns true without waiting, so Activate stamps the activation time before the
			// coroutine finishes.
			StartCoroutine(Spawn(pos));
			return true;
		}

		protected virtual IEnumerator Spawn(Vector3 pos)
		{
			if (EntityOwner.EntityView.VfxSettings.customSummonVFX != null)
			{
				Transform spawnpoint = EntityOwner.EntityView.VfxSettings.customSummonVFXSpawnPoint;
				if (spawnpoint != null)
				{
					FXPoolController.CreateFxEffect<Transform>(EntityOwner.EntityView.VfxSettings.customSummonVFX, FXPoolController.Transform, spawnpoint.position,
						spawnpoint.rotation);
				}
				else
				{
					// Without a dedicated spawn point, the effect uses the owner's position and
					// its RotationRoot rotation.
					FXPoolController.CreateFxEffect<Transform>(EntityOwner.EntityView.VfxSettings.customSummonVFX, FXPoolController.Transform, EntityOwner.Position,
						EntityOwner.RotationRoot.rotation);
				}
			}
			for (int i = 0; i < countOfUnits; i++)
			{
				// A finished game ends the loop and stops every coroutine running on this
				// component.
				if (GameplayManager.instance != null && GameplayManager.instance.IsGameFinished)
				{
					StopAllCoroutines();
					break;
				}

				Vector3 position;
				Vector3 locOffset = pos + spawnOffsets[i];
				// If the navmesh path from the owner is blocked before the offset point, the unit
				// appears where the path stops.
				if (NavMesh.Raycast(EntityOwner.Position, pos + spawnOffsets[i], out NavMeshHit hit, NavMesh.AllAreas))
				{
					position = hit.position;
				}
				else
				{
					position = locOffset;
				}

				List<Mover> mover = Owner.Player.SpawnActiveUnits(unitToSpawn, 1, position);
				if (!LoadingScreen.instance.IsVisible)
				{
					Singleton<AudioPool>.instance.PlayEvent(summonAudio, mover[0].Position);
				}

				FXPoolController.CreateFxEffect<Transform>(spawnEffect, FXPoolController.Transform, mover[0].Position, Quaternion.identity);

				EntityOwner.OnSpawnAnotherEntity(mover[0]);

				if (Owner.Team != Player.LocalPlayer.Team)
				{
					mover[0].MoveTargetPosition = MainInGamePath.MapEndPoint(EntityOwner.Team);
				}

				// The wait also follows the last unit, so three units with a 0.5 s delay appear
				// over about 1 s and the coroutine ends 0.5 s later.
				yield return new WaitForSeconds(spawnDelay);
			}
		}
	}
}
