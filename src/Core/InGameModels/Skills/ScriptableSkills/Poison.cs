/*
 * An enemy area poison. On activation, every opposing, spell-targetable Mover inside the range
 * rectangle gets a Poison boost and a damage-over-time instance. Its tick count is duration
 * divided by the tick interval, rounded down. Init must run first to load range, duration,
 * per-tick damage, interval and stack cap from the level-scaled values. Hero AI places it over
 * enemy movers, and defender auto-aim picks the attacker entity with the lowest life progress.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels.Statistics;
using Assets.Scripts.InGameModels;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class Poison : ScriptableSkill, IHasDpsVisualEffect
    {
        /// <summary>
        /// Exposed through the DpsVFX property for IHasDpsVisualEffect.
        /// </summary>
        [SerializeField, Header("IHasDpsVisualEffect")] private Transform dpsVFX;
        public Transform areaTargetMarker;

        private float tickInterval;
        private float range;
        private float duration;
        private float dmg;
        private int maxStack;

        public Transform DpsVFX
        {
            get { return dpsVFX; }
        }

        public override Transform AreaTargetMarker
        {
            get { return areaTargetMarker; }
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
            dmg = CalcStr(GetScriptableVal(SkillInputType.Damage), Level - 1);
            // The SendWaitTime value is reused as the seconds between damage ticks.
            tickInterval = CalcStr(GetScriptableVal(SkillInputType.SendWaitTime), Level - 1);
            maxStack = (int) CalcStr(GetScriptableVal(SkillInputType.MaxStack), Level - 1);
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted)
                return false;

            if (EntityCategoryHelper.HasCategory(EntityOwner, EntityCategory.Hero))
            {
                Vector3 predictedSelectPos;
                var t = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner,
                    enemyEntities.Where(x => x is Mover), range,
                    x =>
                    {
                        // The score starts at 1 rather than at life, so every mover weighs the
                        // same except Melee at 1.5.
                        float life = 1;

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
                // Falls back from the attacker entity with the least life progress above 10 life,
                // to the easternmost attacker entity, and then to the owner's position.
                var leastLife = FindEntityWithLeastLifeProgress(GameplayManager.instance.PlayerAttacker,
                    CheckIfCanBeTarget);

                if (leastLife == null)
                    leastLife = FindFurthestEntityToEast(GameplayManager.instance.PlayerAttacker, null);

                if (leastLife == null)
                    return EntityOwner.Position;

                return leastLife.Position;
            }

            return base.AutoAIMPos();
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            var pos = position.Value;

            var entities = QuadTreeFinder.FindRect(pos.ToVec2XZ(), range,
                e => e.Team != Team && e.IsTargetableBySpell && e as Mover != null);

            foreach (var entity in entities)
            {
                var entityBoost = new EntityBoost(1, false, BoostType.Poison, duration, Owner, this,
                    "Poison", PrecomputedHashCode);

                entity.AddEntityBoost(entityBoost);

                // Only whole ticks count: duration 5 with interval 0.6 gives 8 ticks, leaving 0.2
                // s with no tick. dmg is passed as the per-tick amount, along with maxStack.
                var tickCount = Mathf.FloorToInt(duration / tickInterval);

                entity.ApplyDpsInstance(new DpsInstance(dmg, DamageType, tickCount, tickInterval, this, maxStack));
            }

            // Returns true whether or not any entity was found.
            return true;
        }

        private bool CheckIfCanBeTarget(Entity entity)
        {
            return entity.Life > 10;
        }
    }
}
