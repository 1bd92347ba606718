/*
 * Summons one decoy unit at a chosen point and forces nearby enemy attackers to attack it.
 * ActivateInternal plays the activation effect and starts the Spawn coroutine. Spawn creates the
 * unit, faces it toward the defender base, raises the owner's spawn event and then retargets each
 * enemy Attacker found within range. The AI uses it only from a hero and only when outnumbered,
 * aiming at the spot of highest Life-weighted enemy priority. AutoAIMPos aims defender-side casts
 * at the attacking player's strongest unit.
 */
using ZenleRix;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Core.Delegates;
using Core.InGameModels.Skills.ScriptableSkills;
using Core.Enums;
using System.Linq;
using QTree;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class CreateDecoy : SpawnEntity
    {
        private float range;

        public override bool CanSummonAnywhere { get { return true; } }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
        }

        public override bool ShouldBeUsedByAI (List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted) {
                return false;
            }

            var targetAllies = enemyEntities.Where(x => x is Attacker).ToList();

            // No cast unless the enemy attackers come close to matching our movers. With 10 enemy
            // attackers the limit is 13, so 14 or more own movers means no cast.
            if (myMovers.Count > targetAllies.Count * 1.3f) {
                return false;
            }

            if (EntityOwner.HasCategory(EntityCategory.Hero)) {
                Vector3 finalPos;
                Vector3 calibratedPos;
                var somethingIsNearby = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner, targetAllies, range, x =>
                {
                    // Priority is the enemy's Life, raised by half for melee units, so a 200-life
                    // melee unit scores 300.
                    float priority = x.Life;

                    if (x.HasCategory(EntityCategory.Melee)) {
                        priority *= 1.5f;
                    }

                    return priority;
                }, out finalPos, false);

                // The estimated point is used only if NavMeshSafe succeeds with 10, and the
                // calibrated point it returns replaces it.
                if (somethingIsNearby && finalPos.NavMeshSafe(10, out calibratedPos)) {
                    position = calibratedPos;
                    return true;
                }
            }

            return false;
        }

        public override Vector3 AutoAIMPos ()
        {
            // We can use AI against enemies only. For now, lets simplify this a bit
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team) {
                
                // Falls back in order: the strongest attacker unit above 10 life, then the
                // furthest-east attacker unit, then the caster's own position.
                var strengthestEntityInMap = FindStrongestEntity(GameplayManager.instance.PlayerAttacker, CheckIfCanBeTarget);

                if (strengthestEntityInMap == null) {
                    strengthestEntityInMap = FindFurthestEntityToEast (GameplayManager.instance.PlayerAttacker, null);
                }

                if (strengthestEntityInMap == null) {
                    return EntityOwner.Position;
                }

                return strengthestEntityInMap.Position;
            }

            return base.AutoAIMPos ();
        }

        #region ACTIVATE

        protected override bool ActivateInternal(Vector3? position)
        {
            // A position must be given, because Value on a null Vector3? throws.
            var pos = position.Value;
            SpawnOnActivateEffect(pos);
            StartCoroutine (Spawn (pos));
            return true;
        }

        protected override IEnumerator Spawn(Vector3 pos)
        {
            // Once the game has finished, stops all of this skill's coroutines and spawns nothing.
            if (GameplayManager.instance != null && GameplayManager.instance.IsGameFinished) {
                StopAllCoroutines();
                yield break;
            }

            var units = Owner.Player.SpawnPassiveUnits(unitToSpawn, 1, pos);

            // Make it look at the Defender's base by default
            units[0].Trans.LookAt(GameplayManager.instance.DefenderPlayer.transform.position, Vector3.up);

            AudioPool.instance.PlayEvent(summonAudio, units[0].Position);
            FXPoolController.CreateFxEffect(spawnEffect, FXPoolController.Transform, units[0].Position, Quaternion.identity);
            EntityOwner.OnSpawnAnotherEntity(units[0]); // Raise 'onSpawnEntity' event

            var candidates = QuadTreeFinder.FindRect(pos.ToVec2XZ(), range, x => x.Team != EntityOwner.Team && x.IsTargetableBySpell);

            foreach (var entity in candidates) {
                var attacker = entity as Attacker;

                if (attacker != null) {
                    // Skip this entity, because it's already attacking this decoy with a forced attack
                    if (attacker.AttackTarget == units[0] && attacker.IsOnForceAttack) {
                        continue;
                    }
                    attacker.ForceAttack(units[0]);
                }
            }

            // The attack sound is read from the decoy's view only after the frame ends.
            yield return new WaitForEndOfFrame();
            AudioPool.instance.PlayEvent(units[0].EntityView.AudioSettings.attack, units[0].Position);
        }

        #endregion
        private bool CheckIfCanBeTarget(Entity entity)
        {
            return entity.Life > 10;
        }
    }
}
