/*
 * Spawns a wave of units beside the owner and keeps the group refilled. The waitForSpawn and spawn
 * coroutine handles act as busy flags and are nulled when their coroutines finish. Activation
 * works only when neither coroutine is running and no spawned unit is alive. Each spawned unit's
 * death lowers the alive count. The first death while idle starts a wait of one CoolDown (scaling
 * a particle group if one exists), after which the missing units are spawned.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using ZenleRix;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class BaracksSpawnGoblins : ScriptableSkill
    {
        public Transform spawnEffect;
        public AudioEvent summonAudio;

        public ScriptedAnimationData positionYScriptedAnimation;
        
        public int countOfUnits;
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

            // The EntityId value holds one id per level, separated by semicolons, so level 1 reads
            // index 0.
            unitToSpawn = GetScriptableVal(SkillInputType.EntityId, false).Split(';')[Level - 1];
            // countOfUnits is both the size of a wave and the cap on living units.
            maxAliveUnits = countOfUnits = (int) CalcStr(GetScriptableVal(SkillInputType.EntityCount, false), Level - 1);
            spawnDelay = CalcStr(GetScriptableVal(SkillInputType.EntitySpawnDelay, false), Level - 1);
            currentAliveUnits = 0;

            // East-team spawns lean toward -X and others toward +X.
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
            // This check stops a manual cast from overlapping a refill or adding units on top of a
            // living group.
            if (waitForSpawn == null && spawn == null && currentAliveUnits == 0)
            {
                base.ActivateInternal(position);
                
                spawn = StartCoroutine(Spawn(countOfUnits));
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
                // Only a death while idle starts the delay. Later deaths just lower the count, and
                // the refill size is worked out after the wait.
                if (waitForSpawn == null && spawn == null)
                    waitForSpawn = StartCoroutine(DelaySpawn());

                currentAliveUnits--;
                // Unsubscribing ensures each unit's death is counted once.
                target.onStateChanged -= OnEntityStateChanged;
            }
        }

        IEnumerator DelaySpawn()
        {
            var remTime = CoolDown;
            if (scaleGroup != null)
            {
                while (remTime > 0)
                {
                    remTime -= Time.deltaTime;
                    // The scale rises from 0 to 1 as the remaining time falls. For example, with a
                    // CoolDown of 10 and 7.5 s left, the scale is 0.25.
                    var scale = Mathf.Lerp(0, 1, 1 - remTime / CoolDown);
                    scaleGroup.Scale(scale);
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(CoolDown);
            }

            // Resetting the activation time here makes the skill's cooldown count from the refill.
            LastActivationTime = Time.time;

            // The refill only tops the group up to the cap. For example, a cap of 5 with 3 alive
            // spawns 2.
            spawn = StartCoroutine(Spawn(Mathf.Min(countOfUnits, maxAliveUnits - currentAliveUnits)));

            // Yielding on the Coroutine waits until Spawn ends, so the handle is cleared only
            // after the refill is done.
            yield return spawn;
            waitForSpawn = null;
        }

        IEnumerator Spawn(int nb)
        {
            if (GameplayManager.instance != null && GameplayManager.instance.IsGameFinished)
            {
                // Once the game has ended, every coroutine on this component stops and nothing
                // spawns.
                StopAllCoroutines();
                yield break;
            }
            
            for (int i = 0; i < nb; i++)
            {
                var randomOffset = Randomizer.GetRandomVec2(Owner).ToVec3XZ();
                var randomDotSpawnDir = Vector3.Dot(randomOffset, spawnDir);
                // An offset pointing away from spawnDir is mirrored, so units always appear on the
                // spawnDir side of spawnRoot.
                if (randomDotSpawnDir < 0)
                    randomOffset = new Vector3(-randomOffset.x, 0, -randomOffset.z);
                // Each unit is placed 1.45 owner radii from spawnRoot along the random direction.
                var pos = spawnRoot + randomOffset.normalized * (EntityOwner.Radius * 1.45f);
                pos.NeutralizeY(spawnRoot);

                List<Mover> units = Owner.Player.SpawnUnitsForBarrack(unitToSpawn, pos, 1);
                // If a spawn fails, that slot is skipped without counting it or waiting.
                if (units.Count == 0)
                    continue;

                units[0].onStateChanged += OnEntityStateChanged;
                units[0].Trans.localScale = Vector3.one;
                var target = GameplayManager.instance.PlayerAttacker;
                // Each unit faces the attacking player's hero, or the player object when there is
                // no hero.
                units[0].Trans.LookAt(target.Hero != null ? target.Hero.Position : target.transform.position, Vector3.up);

                // The sound is not played while the loading screen is visible.
                if (!LoadingScreen.instance.IsVisible)
                    AudioPool.instance.PlayEvent(summonAudio, units[0].Position, float.PositiveInfinity);

                FXPoolController.CreateFxEffect(spawnEffect, FXPoolController.Transform, units[0].Position, Quaternion.identity);

                if (positionYScriptedAnimation != null)
                    StartCoroutine(ScriptedAnimation.Animate(units[0].gameObject, positionYScriptedAnimation));
                
                EntityOwner.OnSpawnAnotherEntity(units[0]);
                currentAliveUnits++;

                // The delay also runs after the last unit, so the wave ends spawnDelay seconds
                // after the final spawn.
                yield return new WaitForSeconds(spawnDelay);
            }

            spawn = null;
        }
    }
}
