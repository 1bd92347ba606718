/*
 * Spawns a per-level unit type in a pattern around the given position, all within the one
 * activation call. Init reads the level's unit id and count and precomputes local offsets. Spawn
 * plays the owner's summon effect once and then, for each offset, fits the point to the navmesh,
 * spawns one unit, plays its sound and effect and reports it to the owner. A unit on a team other
 * than the local player's is also sent to a map end point.
 */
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
	public class SpawnAfterDeath : ActivateAfterDeadBodyDisappear
	{
		public Transform spawnEffect;
		public AudioEvent summonAudio;
		public float spawnRadius = 2f;
		protected string unitToSpawn;
		protected int countOfUnits;
		protected Vector3[] spawnOffsets;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			// The id list is ';'-separated and indexed by level, so "A;B;C" at level 2 selects
			// "B".
			unitToSpawn = GetScriptableVal(SkillInputType.EntityId).Split(';')[Level - 1];
			countOfUnits = (int)CalcStr(GetScriptableVal(SkillInputType.EntityCount), Level - 1);
			spawnOffsets = new Vector3[countOfUnits];
			spawnOffsets[0] = Vector3.zero;

			if (spawnOffsets.Length > 2)
			{
				// With n units, unit 0 sits at the centre and the other n-1 are spread evenly on a
				// circle of spawnRadius: n = 4 gives a 120 degree step, so with radius 2 they land
				// near (0,0,2), (1.73,0,-1) and (-1.73,0,-1).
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
				// Two units replace the centre with a pair straddling it at half the radius:
				// radius 2 gives (0,0,1) and (0,0,-1). A single unit keeps only the centre.
				spawnOffsets[0] = (Vector3.forward * spawnRadius) * 0.5f;
				spawnOffsets[1] = -spawnOffsets[0];
			}

			FXPoolController.PreloadEffect(EntityOwner.EntityView.VfxSettings.customSummonVFX);
			FXPoolController.PreloadEffect(spawnEffect);
		}

		protected override bool ActivateInternal(Vector3? position)
		{
			base.ActivateInternal(position);
			// The position must be non-null, because reading Value on an empty nullable throws.
			Vector3 pos = position.Value;
			Spawn(pos);
			return true;
		}

		protected virtual void Spawn(Vector3 pos)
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
					FXPoolController.CreateFxEffect<Transform>(EntityOwner.EntityView.VfxSettings.customSummonVFX, FXPoolController.Transform, EntityOwner.Position,
						EntityOwner.Trans.rotation);
				}
			}

			for (int i = 0; i < countOfUnits; i++)
			{
				if (GameplayManager.instance != null && GameplayManager.instance.IsGameFinished)
				{
					break;
				}

				Vector3 position;
				Vector3 locOffset = pos + spawnOffsets[i];
				// NavMesh.Raycast returns true when the straight navmesh path from the owner stops
				// short of the target, and the unit is then placed where that path stops.
				if (NavMesh.Raycast(EntityOwner.Position, pos + spawnOffsets[i], out NavMeshHit hit, NavMesh.AllAreas))
				{
					position = hit.position;
				}
				else
				{
					position = locOffset;
				}

				// Only the first unit of the returned list is used.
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
			}
		}
	}
}
