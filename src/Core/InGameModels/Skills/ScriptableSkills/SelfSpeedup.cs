/*
 * Speeds up the owning mover for a level-based duration by applying three boosts: haste, plus
 * attack-speed and move-speed bonuses scaled from its base speeds.
 */
using Core.Enums;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SelfSpeedup : ScriptableSkill {
		float duration;
		float speedup;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
			this.speedup = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
		}
		protected override bool ActivateInternal(Vector3?pos) {
			// The haste boost carries a fixed value of 1, and all three boosts share
			// PrecomputedHashCode.
			var eb = new EntityBoost(1f, true, BoostType.Haste, duration, Owner, this
				, "Speedup"
				, PrecomputedHashCode, 1);

			MoverOwner.Controller.HandleEntityBoost(eb);

			// Bonuses scale from base speeds, not current ones. A speedup of 0.3 on a base attack
			// speed of 2 gives 0.6, and move speed works the same way.
			var asSpeedUp = speedup * MoverOwner.BaseAttackSpeed;
			var asEb = new EntityBoost(asSpeedUp, true, BoostType.ASpeed, duration, Owner, this,
				"ASSpeedup"
				, PrecomputedHashCode, 1);

			MoverOwner.Controller.HandleEntityBoost(asEb);

			var msSpeedUp = speedup * MoverOwner.BaseMoveSpeed;
			var msEb = new EntityBoost(msSpeedUp, true, BoostType.MSpeed, duration, Owner, this,
				"MSSpeedup"
				, PrecomputedHashCode, 1);

			MoverOwner.Controller.HandleEntityBoost(msEb);

			return true;
		}
	} 
}
