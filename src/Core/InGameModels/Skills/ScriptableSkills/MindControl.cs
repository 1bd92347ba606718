/*
 * Temporarily converts enemy movers. A projectile flies from the attacker to the target point. On
 * arrival, every eligible opposing Mover in range gets a MindControl boost and has its Player
 * switched to the caster's player for duration seconds; after that, EndEffect hands each one back
 * to its OriginPlayer. Each cast's converted set is kept in controlledEntities. A newer cast
 * removes its entities from older sets, and the death handler removes dead entities, so a revert
 * only touches entities its cast still holds. Init must run before casting, because it creates the
 * list and subscribes to the static death event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.InGameModels.Statistics;
using Core.InGameControllers;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class MindControl : ScriptableSkill
    {
        public Transform areaTargetMarker;

        public float bulletFlySpeed = 10;
        public Transform castParticles;
        public Transform explosion;
        public Transform bulletParticles;

        private float range;
        /// <summary>
        /// One set per cast. These are the same set objects the EndEffect coroutines iterate, so
        /// changes here alter what each pending revert restores.
        /// </summary>
        private List<HashSet<Entity>> controlledEntities;
        private float duration;

        public override Transform AreaTargetMarker
        {
            get { return areaTargetMarker; }
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);

            controlledEntities = new List<HashSet<Entity>>();

            // Static event, so every entity death in the game reaches OnAnyEntityDie.
            Entity.onAnyEntityDie += OnAnyEntityDie;
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted)
                return false;

            if (EntityOwner.IsHero)
            {
                Vector3 predictedSelectPos;
                // AI candidates are prefiltered to enemy Movers that are spell-targetable, can be
                // mind controlled and are not charmed. The score is life, multiplied by 1.5 for
                // Melee.
                var t = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner,
                    enemyEntities.Where(x => x is Mover &&
                                             x.IsTargetableBySpell && x.CanBeMindControlled && !x.IsCharmed), range,
                    x =>
                    {
                        float life = x.Life;

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Melee))
                            life *= 1.5f;

                        return life;
                    }, out predictedSelectPos);

                if (t)
                {
                    position = predictedSelectPos;
                    return true;
                }
            }

            return false;
        }

        public override Vector3 AutoAIMPos()
        {
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                // Defender-side owners aim at the strongest attacker entity above 10 life. Failing
                // that they aim at the easternmost attacker entity, and then at their own
                // position.
                var strongest = FindStrongestEntity(GameplayManager.instance.PlayerAttacker,
                    CheckIfCanBeTarget);

                if (strongest == null)
                    strongest = FindFurthestEntityToEast(GameplayManager.instance.PlayerAttacker, null);

                if (strongest == null)
                    return EntityOwner.Position;

                return strongest.Position;
            }

            return base.AutoAIMPos();
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            var pos = position.Value;

            StartCoroutine(SendBullet(pos));

            return true;
        }

        private void OnAnyEntityDie(Entity entity)
        {
            // Removes the dead entity from every set that holds it, so no pending revert reassigns
            // its player.
            foreach (var w in controlledEntities)
            {
                if (w.Contains(entity))
                {
                    w.Remove(entity);
                }
            }
        }

        IEnumerator SendBullet(Vector3 pos)
        {
            FXPoolController.CreateFxEffect<Transform>(castParticles,
                FXPoolController.Transform, AttackerOwner.FastShootOriginPos, Quaternion.identity);

            var bullet = FXPoolController
                .CreateFxEffect<Transform>(bulletParticles,
                    FXPoolController.Transform, AttackerOwner.FastShootOriginPos, Quaternion.identity);
            var bulletTargetPos = pos;
            bullet.LookAt(bulletTargetPos, Vector3.up);

            // The caster is turned once toward the target at launch, and the same rotation later
            // orients the explosion effect.
            var lookVector = (pos - AttackerOwner.Position).normalized;
            var lookRotation = Quaternion.LookRotation(lookVector, Vector3.up);
            
            AttackerOwner.Trans.rotation = lookRotation;

            while (true)
            {
                var moveDir = bulletTargetPos - bullet.position;
                var moveDirLen = moveDir.magnitude;
                // Same stepping as the barrier bullet: speed 10 at 0.02 s per frame moves 0.2
                // units, and the bullet snaps to the target once the step exceeds the remaining
                // distance.
                var offsetDirLen = bulletFlySpeed * Time.deltaTime;

                if (offsetDirLen > moveDirLen)
                {
                    bullet.position = bulletTargetPos;
                    break;
                }

                var offsetDir = (moveDir / moveDirLen) * offsetDirLen;

                bullet.position += offsetDir;

                yield return new WaitForEndOfFrame();
            }

            bullet.GetComponent<PoolableEffect>().Release();

            var effect = FXPoolController
                .CreateFxEffect<Transform>(explosion, FXPoolController.Transform, bulletTargetPos,
                    lookRotation);

            var scaleGroup = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (scaleGroup)
                scaleGroup.Scale(range);

            // Wrapped in a HashSet so duplicates collapse and the same set can be shared with
            // controlledEntities and EndEffect. The team test uses OriginPlayer, so it checks each
            // unit's original side rather than its current one.
            var entities = new HashSet<Entity>(QuadTreeFinder.FindRect(pos.ToVec2XZ(), range,
                e => e.OriginPlayer.Team != EntityOwner.Team && e.IsTargetableBySpell && e as Mover != null &&
                     e.CanBeMindControlled && !e.IsCharmed));

            foreach (var entity in entities)
            {
                var entityBoost = new EntityBoost(1, true, BoostType.MindControl, duration, Owner, this,
                    "Mind Control", PrecomputedHashCode);

                entity.AddEntityBoost(entityBoost);
            }

            // Older sets drop the newly converted entities, so an older cast's EndEffect won't
            // hand back units this cast now holds. For example, a unit converted at 0 s and again
            // at 3 s with duration 5 stays converted until 8 s, not 5 s.
            foreach (var hashSet in controlledEntities)
            {
                hashSet.ExceptWith(entities);
            }

            
            controlledEntities.Add(entities);

            foreach (var e in entities)
            {
                // Ownership switches only after the boosts are added and the sets are updated.
                e.Player = EntityOwner.Player;
            }

            StartCoroutine(EndEffect(entities));
        }

        private IEnumerator EndEffect(HashSet<Entity> h)
        {
            // Restores OriginPlayer only for entities still in h; entities taken by later casts or
            // removed on death are left alone.
            yield return new WaitForSeconds(duration);

            foreach (var entity in h)
            {
                entity.Player = entity.OriginPlayer;
            }
        }

        private bool CheckIfCanBeTarget(Entity entity)
        {
            // Only entities above 10 life count as strongest-target candidates.
            return entity.Life > 10;
        }
    }
}
