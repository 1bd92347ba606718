/*
 * A one-time spawner for a tutorial that spawns a single wave and never refills it.
 * activateTimeCount allows exactly one successful activation. Unit deaths lower the alive count
 * and remove the handler, but start no respawn.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using ZenleRix;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class BaracksSpawnGoblinsTutorial01 : ScriptableSkill
	{
		public Transform spawnEffect;
		public AudioEvent summonAudio;
		/// <summary>
		/// This counter is used up by the first successful activation, and every later call then
		/// returns false.
		/// </summary>
		private int activateTimeCount = 1;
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

			unitToSpawn = GetScriptableVal(SkillInputType.EntityId, false).Split(';')[Level - 1];
			// The EntityCount value for this level sets how many units the single wave spawns.
			maxAliveUnits = (int)CalcStr(GetScriptableVal(SkillInputType.EntityCount, false), Level - 1);
			spawnDelay = CalcStr(GetScriptableVal(SkillInputType.EntitySpawnDelay, false), Level - 1);
			currentAliveUnits = 0;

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
			// Besides the one-shot counter, the wave must not be spawning and no earlier unit may
			// be alive.
			if (activateTimeCount > 0 && spawn == null && currentAliveUnits == 0)
			{
				activateTimeCount--;
				base.ActivateInternal(position);

				spawn = StartCoroutine(Spawn(maxAliveUnits));

				return true;
			}
			return false;
		}

		void OnEntityStateChanged(Entity target, EntityState before, EntityState after)
		{
			if (!gameObject.activeInHierarchy)
				return;
			if (before != EntityState.Dead && after == EntityState.Dead)
			{
				// Unsubscribing ensures each unit's death lowers the count only once.
				target.onStateChanged -= OnEntityStateChanged;
				currentAliveUnits--;
			}
		}

		IEnumerator Spawn(int nb)
		{
			for (int i = 0; i < nb; i++)
			{
				// The offset is flipped toward spawnDir, and the unit is then placed 1.45 owner
				// radii out from spawnRoot.
				var randomOffset = Randomizer.GetRandomVec2(Owner).ToVec3XZ();
				var randomDotSpawnDir = Vector3.Dot(randomOffset, spawnDir);
				if (randomDotSpawnDir < 0)
					randomOffset = new Vector3(-randomOffset.x, 0, -randomOffset.z);
				var pos = spawnRoot + randomOffset.normalized * (EntityOwner.Radius * 1.45f);
				pos.NeutralizeY(spawnRoot);

				List<Mover> units = Owner.Player.SpawnUnitsForBarrack(unitToSpawn, pos, 1);
				// A failed spawn is skipped with no count and no delay.
				if (units.Count == 0)
					continue;

				units[0].onStateChanged += OnEntityStateChanged;
				units[0].Trans.localScale = Vector3.one;
				var target = GameplayManager.instance.PlayerAttacker;
				units[0].Trans.LookAt(target.Hero != null ? target.Hero.Position : target.transform.position, Vector3.up);

				if (!LoadingScreen.instance.IsVisible)
					AudioPool.instance.PlayEvent(summonAudio, units[0].Position, float.PositiveInfinity);

				FXPoolController.CreateFxEffect(spawnEffect, FXPoolController.Transform, units[0].Position, Quaternion.identity);

				if (positionYScriptedAnimation != null)
					StartCoroutine(ScriptedAnimation.Animate(units[0].gameObject, positionYScriptedAnimation));
				
				EntityOwner.OnSpawnAnotherEntity(units[0]);
				currentAliveUnits++;

				// The delay runs after every unit, including the last.
				yield return new WaitForSeconds(spawnDelay);
			}

			// Clearing the handle marks the wave as done.
			spawn = null;
		}
	}
}
