/*
 * FrostBeamShoot extends the beam skill so that every entity the beam buffs is also slowed. Init
 * adds a duration and a strength to what the base class reads. ApplyBuff runs the base buff first
 * and then adds an attack speed reduction and a movement speed reduction, both named
 * "FrostBreath".
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using Assets.Scripts.InGameModels;
    using Core.Delegates;
    using Core.Enums;
    using Core.InGameControllers;
    using Core.InGameModels.Statistics;
    using UnityEngine;

	public class FrostBeamShoot : BeamShoot
	{
        private float buffDuration;
        private float boostStrength;

        /// <summary>
        /// The base Init runs first, so that Level and the scriptable values are set before these
        /// two stats are evaluated.
        /// </summary>
        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            //specific logic
            this.buffDuration = this.CalcStr(this.GetScriptableVal(SkillInputType.WorkTime), this.Level - 1);
            this.boostStrength = this.CalcStr(this.GetScriptableVal(SkillInputType.BoostStrength), this.Level - 1);
        }

        /// <summary>
        /// Two boosts are added for each call, one for attack speed and one for movement speed.
        /// Both use this skill's PrecomputedHashCode and a stack argument of 1.
        /// </summary>
        protected override void ApplyBuff(Entity entity) 
        {
            base.ApplyBuff(entity);

            // boostStrength is negated to make a reduction, so a BoostStrength of 30 becomes -30
            // as a percent.
            entity.AddEntityBoost(new EntityBoost(
                            -this.boostStrength, 
                            false, 
                            BoostValueType.Percent, 
                            BoostType.ASpeed, 
                            this.buffDuration, 
                            this.Owner, 
                            this,
                            "FrostBreath",
                            this.PrecomputedHashCode,
                            1));

            entity.AddEntityBoost(new EntityBoost(
                            -this.boostStrength, 
                            false, 
                            BoostValueType.Percent, 
                            BoostType.MSpeed, 
                            this.buffDuration, 
                            this.Owner, 
                            this,
                            "FrostBreath",
                            this.PrecomputedHashCode,
                            1));
        }
	}
}
