/*
 * A friendly area buff. On activation a projectile flies from the attacker's shoot origin to the
 * chosen point. On arrival an explosion effect scaled to the range plays, and every same-team,
 * spell-targetable Mover inside the search rectangle gets two timed boosts: a Magic Barier marker
 * and a stacking damage reduction. Init must run before any cast, because it fills range,
 * strength, duration and stack cap from the level-scaled skill values. AI placement scores the
 * caster's own movers, while defender-side auto-aim picks the owner's most damaged eligible
 * entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels.Statistics;
using Core.InGameControllers;
using Core.Delegates;
using ZenleRix;
using QTree;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class MagicBarier : ScriptableSkill
    {
        public Transform areaTargetMarker;

        public float bulletFlySpeed = 10;
        public Transform explosion;
        public Transform bulletParticles;

        /// <summary>
        /// Stack cap passed with the damage-reduction boost, read in Init by truncating the
        /// level-scaled value to an int, so 3.9 becomes 3.
        /// </summary>
        private int maxStack;
        private float range;
        private float boostStrength;
        private float duration;

        public override Transform AreaTargetMarker
        {
            get { return areaTargetMarker; }
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // Each stat is scaled by CalcStr with Level - 1 as the step, so a level 1 skill passes
            // 0.
            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            boostStrength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
            maxStack = (int) CalcStr(GetScriptableVal(SkillInputType.MaxStack), Level - 1);
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted)
                return false;


            // Only hero owners let the AI cast this; for any other owner the method returns false
            // with a null position.
            if (EntityCategoryHelper.HasCategory(EntityOwner, EntityCategory.Hero))
            {
                Vector3 predictedSelectPos;
                // The candidates are the caster's own movers, since the barrier buffs allies. The
                // score is life, doubled for Spawn, doubled again for Towers and multiplied by 1.5
                // for Melee, so a melee unit with 100 life scores 150.
                var t = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner, myMovers, range,
                    x =>
                    {
                        float life = x.Life;
                        

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Spawn))
                            life *= 2;

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Towers))
                            life *= 2;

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
            // Defender-side owners aim at the entity of their own player with the lowest life
            // progress that passes CheckIfCanBeTarget. When none qualifies they aim at their own
            // position, and other teams use the base aim.
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                var leastLife = FindEntityWithLeastLifeProgress(Owner.Player, CheckIfCanBeTarget);

                if (leastLife == null)
                    return EntityOwner.Position;

                return leastLife.Position;
            }

            return base.AutoAIMPos();
        }
        
        protected override bool ActivateInternal(Vector3? pos)
        {
            base.ActivateInternal(pos);

            // pos.Value requires a target position; the flight and the buffs happen over later
            // frames in the coroutine, so activation reports success at once.
            StartCoroutine(SendBullet(pos.Value));

            return true;
        }

        IEnumerator SendBullet(Vector3 pos)
        {
            // If the attacker is gone before the coroutine's first step, nothing is spawned and no
            // buff is applied.
            if (AttackerOwner == null)
            {
                //killed before shooting
                yield break;
            }

            var bullet = FXPoolController
                .CreateFxEffect<Transform>(bulletParticles,
                    FXPoolController.Transform, AttackerOwner.FastShootOriginPos, Quaternion.identity);
            var bulletTargetPos = pos;
            bullet.LookAt(bulletTargetPos, Vector3.up);

            while (true)
            {
                var moveDir = bulletTargetPos - bullet.position;
                var moveDirLen = moveDir.magnitude;
                // Per-frame step: speed 10 at 0.02 s per frame moves 0.2 units. Once the remaining
                // distance is shorter than the step, the bullet snaps onto the target and the loop
                // ends, so it never overshoots.
                var offsetDirLen = bulletFlySpeed * Time.deltaTime;

                if (offsetDirLen > moveDirLen)
                {
                    bullet.position = bulletTargetPos;
                    break;
                }

                var offsetDir = (moveDir / moveDirLen) * offsetDirLen;

                bullet.position += offsetDir;

                yield return new WaitForEndOfFrame();

                // If the owner dies mid-flight the coroutine ends here, so no explosion or buff
                // follows.
                if (AttackerOwner == null)
                {
                    //killed while shooting
                    yield break;
                }
            }

            // The projectile goes back to its pool before the explosion is spawned at the same
            // point.
            bullet.GetComponent<PoolableEffect>().Release();

            var effect = FXPoolController
                .CreateFxEffect<Transform>(explosion, FXPoolController.Transform, bulletTargetPos,
                    Quaternion.identity);

            var scaleGroup = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (scaleGroup)
                scaleGroup.Scale(range);

            // The search uses the coroutine's pos argument, equal to bulletTargetPos, with range
            // as the rectangle size. The filter keeps only same-team, spell-targetable Movers, so
            // buildings and enemies get nothing.
            var entities = QuadTreeFinder.FindRect(pos.ToVec2XZ(), range,
                e => e.Team == Team && e.IsTargetableBySpell && e as Mover != null);

            foreach (var entity in entities)
            {
                // Both boosts share duration, owner, name and precomputed hash; only the
                // damage-reduction boost carries boostStrength and the maxStack value.
                var entityBoost = new EntityBoost(1, true, BoostType.MagicBarier, duration, Owner, this,
                    "Magic Barier", PrecomputedHashCode);

                entity.AddEntityBoost(entityBoost);
                
                var entityBoost2 = new EntityBoost(boostStrength, true, BoostType.DamageReduction, duration, Owner, this,
                    "Magic Barier", PrecomputedHashCode, maxStack);
                
                entity.AddEntityBoost(entityBoost2);
            }
        }

        private bool CheckIfCanBeTarget(Entity entity)
        {
            // Excludes buildings, obstacles and any entity with 10 life or less.
            return !entity.IsBuilding && !entity.IsObstacle && entity.Life > 10;
        }
    }
}
