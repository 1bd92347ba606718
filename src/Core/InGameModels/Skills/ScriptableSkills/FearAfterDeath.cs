/*
 * Applies the same area fear as Fear, but as an ActivateAfterDeath skill. On activation, each
 * enemy, spell-targetable, non-immune Mover within range of the given position gets a Fear boost
 * for the level's duration, and ForceAttack is called on it with no target. The activation effect
 * is scaled to the radius, and the boosts are named after this class.
 */
using Assets.Scripts.InGameModels;
using UnityEngine;
using QTree;
using Core.Enums;
using Core.Delegates;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class FearAfterDeath : ActivateAfterDeath
    {
        #region FIELDS

        private float range;
        private float duration;

        #endregion
        #region CONSTRUCTORS

        public FearAfterDeath()
        {
        }

        #endregion
        #region MEMBERS

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // Public variables are defined ScriptableSkills
            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            // A position must be provided, because Value on a null Vector3? throws.
            var pos = position.Value;

            var candidates = QuadTreeFinder.FindRect(pos.ToVec2XZ(), range, e => e.Team != Team && e.IsTargetableBySpell && e as Mover != null && !e.IsImmuneToFear);

            foreach (var entity in candidates)
            {
                var debufo = new EntityBoost(1f, false, BoostType.Fear, duration, Owner, this, nameof(FearAfterDeath), PrecomputedHashCode);
                entity.AddEntityBoost(debufo);
                (entity as Attacker).ForceAttack(null);
            }

            return true;
        }

        protected override Transform SpawnOnActivateEffect(Vector3 pos)
        {
            var effect = base.SpawnOnActivateEffect(pos);
            // Scaling happens only if the effect carries the scalable particle group.
            var scalableEffectGroup = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (scalableEffectGroup)
            {
                scalableEffectGroup.Scale(range);
            }

            return effect;
        }
        #endregion

    }
}
