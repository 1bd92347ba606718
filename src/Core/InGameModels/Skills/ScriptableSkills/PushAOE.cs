/*
 * Pushes away every pushable enemy mover near a point, with strength, duration and range read from
 * the scriptable values for the current level. The AI casts it when more than two pushable enemy
 * movers are within the owner's radius plus range. In that case it leaves the position empty, so
 * ActivateInternal centres the push on the owner. Each push points outward from the centre, and
 * the activation effect is scaled to the range.
 */
using QTree;
using UnityEngine;
using Core.Enums;
using Core.InGameModels.Skills;
using System.Collections.Generic;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class PushAOE : ScriptableSkill {
		public bool useCustomStrengthCurve;
		/// <summary>
		/// Used only when useCustomStrengthCurve is set; otherwise null is passed to the push. The
		/// default is a flat curve at 1.
		/// </summary>
		public AnimationCurve pushStrengthMultiplier = AnimationCurve.Linear(0, 1, 1, 1);
		float range;
		float strength;
		float duration;

		public override sealed void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
			this.strength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
			this.duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
		}
		public override sealed bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position) {
			position = null;

			if (!CanBeCasted) return false;

			// Three or more candidates are needed. PreValidator measures distance from the owner,
			// since the AI picks no position.
			return enemyEntities.FindAll(PreValidator).Count > 2;
		}

		private bool PreValidator(Entity target) {
			if (!target.IsTargetableBySpell)
				return false;
			var mover = target as Mover;
			if (mover == null || !mover.CanBePushed)
				return false;
			// Owner radius plus range, squared on the next line for comparison with sqrMagnitude:
			// a radius of 1 and a range of 4 give 25.
			float maxSqrRange = EntityOwner.Radius + range;
			maxSqrRange *= maxSqrRange;
			if ((target.Position - EntityOwner.Position).sqrMagnitude > maxSqrRange)
				return false;
			return true;
		}

		/// <summary>
		/// Unlike PreValidator, it drops same-team entities and has no distance check; distance is
		/// left to the quad-tree query.
		/// </summary>
		private bool LateValidator(Entity target) {
			if (target.Team == this.Team || !target.IsTargetableBySpell)
				return false;
			var mover = target as Mover;
			return mover != null && mover.CanBePushed;
		}

		protected override sealed bool ActivateInternal(Vector3? position) {
			base.ActivateInternal(position);
			// Falls back to the owner's position, which is what the AI path relies on.
			var pos = position.HasValue ? position.Value : EntityOwner.Position;
			var entities = QuadTreeFinder.FindRect(pos.ToVec2XZ(), EntityOwner.Radius + range, LateValidator);
			// Each push direction is the normalized offset from the centre, so units move outward.
			// The cast to Mover relies on LateValidator having admitted only movers.
			foreach (var entity in entities) {
				(entity as Mover).ApplyExternalPushForce(strength, duration, (entity.Position - pos).normalized, useCustomStrengthCurve ? pushStrengthMultiplier : null);
			}
			return true;
		}

		protected override sealed Transform SpawnOnActivateEffect(Vector3 pos) {
			var explo = base.SpawnOnActivateEffect(pos);
			// Scales the base activation effect to the range when the effect carries a
			// ScalabeParticleSystemGroup.
			var scalableVfx = explo.GetComponent<ScalabeParticleSystemGroup>();
			if (scalableVfx) {
				scalableVfx.Scale(this.range);
			}
			return explo;
		}
	}
}
