/*
 * Fires as a SimpleShoot and pushes each entity it hits along the shooter's facing direction, with
 * strength and duration read for the current level.
 */
using UnityEngine;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using Core.Enums;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class PushShoot : SimpleShoot {
		public bool useCustomStrengthCurve;
		public AnimationCurve pushStrengthMultiplier = AnimationCurve.Linear(0, 1, 1, 1);
		float strength;
		float duration;

		public override sealed void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
			this.strength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
		}
		protected override sealed void OnHitEntity(Entity attacked) {
			if (!attacked.IsTargetableBySpell)
				return;
			var mover = attacked as Mover;
			// Bosses and non-movers are not pushed. The direction is the attacker's forward, not
			// the line from shooter to target, and the custom curve is passed only when
			// useCustomStrengthCurve is set.
			if (mover != null && !mover.IsBoss) {
				mover.ApplyExternalPushForce(strength, duration, AttackerOwner.RotationRoot.forward, useCustomStrengthCurve ? pushStrengthMultiplier : null);
			}
		}
	}
}
