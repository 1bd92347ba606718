/*
 * Adds poison to BeamShoot: each entity the beam buffs also gets a Poison boost and a
 * damage-over-time instance built from the level-scaled duration and damage.
 */
using Core.Enums;
using Core.InGameModels.Statistics;
using Assets.Scripts.InGameModels;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class PoisonBeamShoot : BeamShoot
    {
        private float buffDuration;
        private float poisonDamage;

        [SerializeField] private float poisonDamageFreq = 0.5f;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            buffDuration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
            poisonDamage = CalcStr(GetScriptableVal(SkillInputType.Damage), Level - 1);
        }

        protected override void ApplyBuff(Entity entity)
        {
            base.ApplyBuff(entity);

            var b = new EntityBoost(1, false, BoostType.Poison, buffDuration, Owner, this,
                "PoisonSpray", PrecomputedHashCode);

            entity.AddEntityBoost(b);

            // Per-tick damage is poisonDamage times the interval, so poisonDamage works as damage
            // per second. For example, 20 with interval 0.5 and duration 3 gives 6 ticks of 10, 60
            // in total; the stack value is 1.
            var dps = new DpsInstance(poisonDamage * poisonDamageFreq, DamageType,
                Mathf.FloorToInt(buffDuration / poisonDamageFreq), poisonDamageFreq, this, 1);

            entity.ApplyDpsInstance(dps);
        }
    }
}
