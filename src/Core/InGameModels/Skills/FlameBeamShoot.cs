/*
 * Extends the beam skill so each buffed entity also burns: it gets a Burn debuff for the work time
 * plus a damage-over-time instance. Init reads the burn duration and burn damage for the level.
 */
using UnityEngine;
using ZenleRix;
using Core.Enums;
using Core.InGameModels.Skills.ScriptableSkills;
using Core.InGameModels.Statistics;
using Core;

namespace Core.InGameModels.Skills
{
	public class FlameBeamShoot : BeamShoot
    {
        #region FILEDS

        private float buffDuration;
        private float burnDamage;

        [SerializeField] private float burnDamageFreq = .5f;
		#endregion

		#region CONSTRUCTORS
		public FlameBeamShoot(){
        }

		#endregion
		#region MEMBERS
		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);
            buffDuration = CalcStr(GetScriptableVal(Enums.SkillInputType.WorkTime), Level - 1);
            burnDamage = CalcStr(GetScriptableVal(Enums.SkillInputType.Damage), Level - 1);
        }

        protected override void ApplyBuff(Entity entity)
        {
            base.ApplyBuff(entity);

            // Burn debuff
            var debuff = new EntityBoost(1f, false, Statistics.BoostType.Burn, buffDuration, Owner, this, "FlameBreath", PrecomputedHashCode);
            entity.AddEntityBoost(debuff);

            // Damage over time
            var tics = Mathf.FloorToInt(buffDuration / burnDamageFreq);
            entity.ApplyDpsInstance(new Assets.Scripts.InGameModels.DpsInstance(burnDamage * burnDamageFreq, DamageType, tics, burnDamageFreq, this, 1));
        }

		#endregion
	}
}
