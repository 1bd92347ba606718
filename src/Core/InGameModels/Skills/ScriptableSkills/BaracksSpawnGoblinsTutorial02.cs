/*
 * A tutorial spawner that spawns a wave of maxAliveUnits units on every activation, one at a time
 * with spawnDelay between them. It does not track deaths or the alive count, so waves from
 * repeated casts add up. The only limit is that a new wave can't start while one is still
 * spawning.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using ZenleRix;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class BaracksSpawnGoblinsTutorial02 : ScriptableSkill
	{
		public Transform spawnEffect;
		public AudioEvent summonAudio;

		public ScriptedAnimationData positionYScriptedAnimation;
		
		private string unitToSpawn;
		private float spawnDelay;
		private int maxAliveUnits;
		private int currentAliveUnits;

		private Coroutine waitForSpawn;
		private Coroutine spawn;

		private Vector3 spawnDir;
		private Vector3 spawnRoot;

		private ScalabeParticleSystemGroup scaleGroup;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);

			// The EntityId value holds one id per level, separated by semicolons, and index Level
			// - 1 is used.
			unitToSpawn = GetScriptableVal(SkillInputType.EntityId, false).Split(';')[Level - 1];
			maxAliveUnits = (int) CalcStr(GetScriptableVal(SkillInputType.EntityCount, false), Level - 1);
			spawnDelay = CalcStr(GetScriptableVal(SkillInputType.EntitySpawnDelay, false), Level - 1);

			spawnDir = owner.Player.Team == Team.East ? new Vector3(-1, 0, 0) : new Vector3(1, 0, 0);
			spawnRoot = EntityOwner.SpawnUnitPosition;
			
			scaleGroup = EntityOwner.EntityView.GetComponentInChildrenFromSkin<ScalabeParticleSystemGroup>();
		}

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
			position = null;
            if (EntityCategoryHelper.HasCategory(EntityOwner, EntityCategory.Spawn) && CanBeCasted)
                return true;

			return false;
        }

        protected override bool ActivateInternal(Vector3? position)
		{
			// Activation is refused while a wave is still spawning. Units that are alive do not
			// block it.
			if (waitForSpawn == null && spawn == null)
			{
				base.ActivateInternal(position);

				spawn = StartCoroutine(Spawn(maxAliveUnits));

				return true;
			}
			return false;
		}

		IEnumerator Spawn(int nb)
		{
			for (int i = 0; i < nb; i++)
			{
				var randomOffset = Randomizer.GetRandomVec2(Owner).ToVec3XZ();
				var randomDotSpawnDir = Vector3.Dot(randomOffset, spawnDir);
				// An offset pointing away from spawnDir is mirrored so it lands on the spawnDir
				// side.
				if (randomDotSpawnDir < 0)
					randomOffset = new Vector3(-randomOffset.x, 0, -randomOffset.z);
				// The unit is placed 1.45 owner radii from spawnRoot.
				var pos = spawnRoot + randomOffset.normalized * (EntityOwner.Radius * 1.45f);
				pos.NeutralizeY(spawnRoot);

				// Each call asks for a single unit, and a failed spawn skips the slot without
				// waiting.
				List<Mover> units = Owner.Player.SpawnUnitsForBarrack(unitToSpawn, pos, 1);
				if (units.Count == 0)
					continue;

				units[0].Trans.localScale = Vector3.one;
				var target = GameplayManager.instance.PlayerAttacker;
				// The unit faces the attacking player's hero, or the player object when there is
				// no hero.
				units[0].Trans.LookAt(target.Hero != null ? target.Hero.Position : target.transform.position, Vector3.up);

				if (!LoadingScreen.instance.IsVisible)
					AudioPool.instance.PlayEvent(summonAudio, units[0].Position, float.PositiveInfinity);

				FXPoolController.CreateFxEffect(spawnEffect, FXPoolController.Transform, units[0].Position, Quaternion.identity);

				if (positionYScriptedAnimation != null)
					StartCoroutine(ScriptedAnimation.Animate(units[0].gameObject, positionYScriptedAnimation));

				EntityOwner.OnSpawnAnotherEntity(units[0]);

				// The wait also follows the last unit, so the spawn handle clears spawnDelay
				// seconds after the final spawn.
				yield return new WaitForSeconds(spawnDelay);
			}

			spawn = null;
		}
	}
}
