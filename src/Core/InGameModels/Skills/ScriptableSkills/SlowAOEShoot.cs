/*
 * Adds a slow to SimpleAOEShoot's area bullets. Each entity they hit gets negative percent boosts
 * to attack and move speed for a level-based duration.
 */
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SlowAOEShoot : SimpleAOEShoot {
		float boostStrength;
		float duration;

		/// <summary>
		/// Hands OnHitEntity to every bullet that SendBullets launches.
		/// </summary>
		protected override System.Action<Entity> OnHitEntityCallback {
			get {
				return OnHitEntity;
			}
		}

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.boostStrength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
			this.duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
		}

		/// <summary>
		/// Traps and entities not targetable by spells are skipped. An entity that is both Attacker
		/// and Mover gets both slows; with a strength of 0.3, each boost has a value of -0.3.
		/// </summary>
		void OnHitEntity(Entity entity) {
			if (!entity.IsTargetableBySpell || entity.IsTrap)
				return;
			if (entity is Attacker) {
				var ab = new EntityBoost(-boostStrength, false, BoostValueType.Percent, BoostType.ASpeed, duration, Owner, this,
					"AOE Slow", PrecomputedHashCode, 1);

				entity.AddEntityBoost(ab);
			}

			if (entity is Mover) {
				var mb = new EntityBoost(-boostStrength, false, BoostValueType.Percent, BoostType.MSpeed, duration, Owner, this,
					"AOE Slow", PrecomputedHashCode, 1);

				entity.AddEntityBoost(mb);
			}
		}
	}
}
