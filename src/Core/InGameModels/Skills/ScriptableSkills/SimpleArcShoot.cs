/*
 * Fires entity-targeted bullets from the attacker's shoot origins at its attack target. One hit's
 * share of attack, plus an optional level-based skill bonus, is split across the origins. Every
 * bullet of a cast carries the same damage array and the attacker's current hit attribute. Each
 * bullet also calls OnHitEntity, an empty hook for subclasses.
 */
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameModels.Skills;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SimpleArcShoot : ScriptableSkill {
		public EntityTargetBullet bulletPrefab;

		float skillBonusDmg;
		List<Transform> shootOrigins = new List<Transform>();

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			// Read for Level - 1. A bonus of zero or below leaves bullets with attack damage only.
			this.skillBonusDmg = CalcStr(GetScriptableVal(SkillInputType.Damage,true), Level - 1);
		}
		protected override bool ActivateInternal(Vector3?pos) {
			Entity target = AttackerOwner.AttackTarget;
			if (target == null) {
				this.LogWarn("{0} using simple aoe shoot without attack target", EntityOwner.name);
				return false;
			}

			// A forced bullet from the owner's view replaces the prefab; if it is not an
			// EntityTargetBullet, the skill's own prefab is kept.
			if (this.AttackerOwner.AttackerView != null && this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet != null) {
				var forcedBullet = this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet as EntityTargetBullet;
				if (forcedBullet != null) {
					bulletPrefab = forcedBullet;
				}
			}

			SetUpShootOrigins(ref shootOrigins);
			int hitCount = shootOrigins.Count;
			float damage = AttackerOwner.Attack * (1 / AttackerOwner.HitAmountPerAttack);

			if (hitCount == 0) {
                this.LogError("{0} has no shoot origin", EntityOwner.name);
				return false;
			}

			// Both amounts are divided by the origin count, so a skill bonus of 40 over two
			// origins gives 20 per bullet.
			float individualDamage = damage / hitCount;
			var individualSkillBonusDmg = (skillBonusDmg / hitCount);
			DamageInstance[] dmgIns = null;
			// The bonus part uses the skill's own DamageType while the base part uses the
			// attacker's, so a bullet can carry two damage types.
			if (individualSkillBonusDmg > 0) {
				dmgIns = new DamageInstance[2];
				dmgIns[0] = individualDamage.ToDmgInstance(AttackerOwner.DamageType);
				dmgIns[1] = individualSkillBonusDmg.ToDmgInstance(DamageType);
			} else {
				dmgIns = new DamageInstance[1];
				dmgIns[0] = individualDamage.ToDmgInstance(AttackerOwner.DamageType);
			}

			// The attribute is read once, so all bullets of this cast share it.
			var attribute = AttackerOwner.CurrentHitAttribute;
			for (int i = 0; i < hitCount; i++) {
				Transform shootOrigin = shootOrigins[i];
				bulletPrefab.InstantiateAndSend(shootOrigin.position, target, dmgIns, attribute,
                    AttackerOwner, this, OnHitEntity, shootOrigin.rotation);
			}

			return true;
		}

		protected virtual void OnHitEntity(Entity attacked) {
		}

		/// <summary>
		/// One origin by default: the transform at the attacker's current hit index.
		/// </summary>
		protected virtual void SetUpShootOrigins(ref List<Transform> originList) {
			originList.Clear();
			originList.Add(this.AttackerOwner.ShootOriginTransforms[AttackerOwner.CurrentHitIndex]);
		}
	}
}
