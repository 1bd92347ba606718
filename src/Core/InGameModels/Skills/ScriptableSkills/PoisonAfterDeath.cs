/*
 * The Poison effect fired through ActivateAfterDeath. When activated, it applies the same Poison
 * boost and tick-based damage over time to enemy spell-targetable Movers within range, and it
 * scales the base activation effect to that range. Init must run first to read range, duration,
 * damage, interval and stack cap.
 */
using Core.Enums;
using Core.InGameModels.Statistics;
using Assets.Scripts.InGameModels;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class PoisonAfterDeath : ActivateAfterDeath, IHasDpsVisualEffect
    {
        /// <summary>
        /// Exposed through DpsVFX for IHasDpsVisualEffect.
        /// </summary>
        [SerializeField, Header("IHasDpsVisualEffect")] private Transform dpsVFX;
        private float tickInterval;
        private float range;
        private float duration;
        private float dmg;
        private int maxStack;

        public Transform DpsVFX
        {
            get { return dpsVFX; }
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
            dmg = CalcStr(GetScriptableVal(SkillInputType.Damage), Level - 1);
            tickInterval = CalcStr(GetScriptableVal(SkillInputType.SendWaitTime), Level - 1);
            maxStack = (int) CalcStr(GetScriptableVal(SkillInputType.MaxStack), Level - 1);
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

                // Whole ticks only: duration 3 at interval 0.5 gives 6 ticks of dmg each.
                var tickCount = Mathf.FloorToInt(duration / tickInterval);

                entity.ApplyDpsInstance(new DpsInstance(dmg, DamageType, tickCount, tickInterval, this, maxStack));
            }

            return true;
        }

        protected override Transform SpawnOnActivateEffect(Vector3 pos)
        {
            var effect = base.SpawnOnActivateEffect(pos);

            // When the spawned effect carries a ScalabeParticleSystemGroup, it is resized to
            // range, the same value used for the search area; otherwise it is returned unchanged.
            var ss = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (ss)
            {
                ss.Scale(range);
            }

            return effect;
        }
    }
}
