/*
 * Fires entity-targeted bullets at the attacker's current target, one per shoot origin. The hit's
 * share of attack is split across the origins, and an optional level-based bonus is added as a
 * second damage instance. It is the base of PushShoot, which overrides OnHitEntity, the hook each
 * bullet calls on impact.
 */
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameModels.Skills;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SimpleShoot : ScriptableSkill {
		public EntityTargetBullet bulletPrefab;

		float skillBonusDmg;
		List<Transform> shootOrigins = new List<Transform>();

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.skillBonusDmg = CalcStr(GetScriptableVal(SkillInputType.Damage,true), Level - 1);
		}
		protected override bool ActivateInternal(Vector3?pos) {
			var target = AttackerOwner.AttackTarget;
			if (target == null) {
                this.LogWarn("{0} using simple aoe shoot without attack target", EntityOwner.name);
				return false;
			}

            if (this.AttackerOwner.AttackerView != null && this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet != null) {
				// A forced bullet of another type makes this cast yield null, which the next check
				// catches.
				bulletPrefab = this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet as EntityTargetBullet;
			}

			// With no prefab, the method logs and fires nothing but still returns true.
			if (this.bulletPrefab == null) {
				Debug.LogError("bulletPrefab not found! EntityOwner.name: " + EntityOwner.name);
				return true;
			}

			SetUpShootOrigins(ref shootOrigins);
			int hitCount = shootOrigins.Count;
			float damage = AttackerOwner.Attack * (1 / AttackerOwner.HitAmountPerAttack);

			if (hitCount == 0) {
                this.LogError("{0} has no shoot origin", EntityOwner.name);
				return false;
			}

			// Both amounts are split evenly by origin, so a bonus of 30 over three origins gives
			// 10 per bullet.
			float individualDamage = damage / hitCount;
			var individualSkillBonusDmg = (skillBonusDmg / hitCount);
			DamageInstance[] dmgIns = null;
			// The bonus instance uses the skill's DamageType, while the base part keeps the
			// attacker's.
			if (individualSkillBonusDmg > 0) {
				dmgIns = new DamageInstance[2];
				dmgIns[0] = individualDamage.ToDmgInstance(AttackerOwner.DamageType);
                dmgIns[1] = individualSkillBonusDmg.ToDmgInstance(DamageType);
			} else {
				dmgIns = new DamageInstance[1];
				dmgIns[0] = individualDamage.ToDmgInstance(AttackerOwner.DamageType);
			}

			var attribute = AttackerOwner.CurrentHitAttribute;
			for (int i = 0; i < hitCount; i++) {
				Transform shootOrigin = shootOrigins[i];
				bulletPrefab.InstantiateAndSend(shootOrigin.position, target, dmgIns, attribute, AttackerOwner, this, OnHitEntity, shootOrigin.rotation);
			}

			return true;
		}

		/// <summary>
		/// Empty hook that each bullet calls on hitting an entity; PushShoot overrides it.
		/// </summary>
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
