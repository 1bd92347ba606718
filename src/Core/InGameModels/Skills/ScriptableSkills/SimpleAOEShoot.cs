/*
 * Fires position-targeted bullets from the attacker's shoot origins at its attack target, each
 * exploding in an area whose radius is read for the current level. ActivateInternal fills the
 * origin list through SetUpShootOrigins and splits one hit's share of the attack across those
 * origins. SendBullets then launches one undodgable bullet per origin. Subclasses can change the
 * origins or supply OnHitEntityCallback, which every bullet receives.
 */
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameModels.Skills;
using UnityEngine;
using Core.Delegates;
using System;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SimpleAOEShoot : ScriptableSkill {
		public enum Direction {
			ToTarget = 0,
			MeleeToGround,
		}
		/// <summary>
		/// Replaced at activation by the view's forced attack bullet whenever one is set.
		/// </summary>
		public PositionTargetBullet bulletPrefab;
		public Direction shootDirection;

		float explosionRange;
		float individualDamage;
		/// <summary>
		/// Reused on each activation; SetUpShootOrigins clears and refills it.
		/// </summary>
		List<Transform> shootOrigins = new List<Transform>();

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.explosionRange = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
		}
		protected override bool ActivateInternal(Vector3? pos) {
			if (AttackerOwner == null)
				return false;

			Entity target = AttackerOwner.AttackTarget;
			if (target == null) {
                this.LogError("{0} using simple aoe shoot without attack target", EntityOwner.name);
				return false;
			}

			if (this.AttackerOwner.AttackerView != null && this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet != null) {
				// The cast uses as, so a forced bullet of another type leaves bulletPrefab null,
				// and SendBullets then logs and sends nothing.
				bulletPrefab = this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet as PositionTargetBullet;
			}

			SetUpShootOrigins(ref shootOrigins);
			int hitCount = shootOrigins.Count;
			// HitAmountPerAttack must be nonzero; the attack is split across the hits of one attack.
			float damage = AttackerOwner.Attack * (1f / AttackerOwner.HitAmountPerAttack);

			if (hitCount == 0) {
                this.LogError("{0} has no shoot origin", EntityOwner.name);
				return false;
			}

			// The damage is split evenly across the bullets sent below.
			this.individualDamage = damage / hitCount;
			Vector3 targetPos = target.Position;
            
			// With an attack of 60, HitAmountPerAttack of 2 and one origin, the single bullet
			// deals 30.
			SendBullets(target, hitCount, targetPos);

			return true;
		}

		private void SendBullets(Entity attackTarget, int bulletAmount, Vector3 targetPos) {
			if (this.bulletPrefab == null) {
				Debug.LogError("Null bulletPrefab");
				return;
			}
			for (int i = 0; i < bulletAmount; i++) {
				var shootOrigin = shootOrigins[i];
				if (shootOrigin == null) {
					this.LogError("Shoot origin [{0}] of {1} is null",i,Owner.CodeName);
					continue;
				}

				// MeleeToGround lands the bullet near the origin instead of on the target. When
				// dif.sqrMagnitude exceeds explosionRange and the target is in attack range, the
				// point moves 0.9 × explosionRange from the target toward the origin (1.8 for a
				// range of 2). Otherwise it lands straight below the origin, at the target's
				// height.
				if (shootDirection == Direction.MeleeToGround) {
					var temp = new Vector3(shootOrigin.position.x, targetPos.y, shootOrigin.position.z);
					var dif = temp - targetPos;
					if (dif.sqrMagnitude > this.explosionRange
						&& AttackerOwner.HasInRange(attackTarget)) {
						targetPos += dif.normalized * this.explosionRange * 0.9f;

					} else {
						targetPos = temp;
					}
				}

				// Each bullet gets the per-bullet damage as an undodgable instance of the
				// attacker's damage type, the explosion radius and the hit callback.
				this.bulletPrefab.InstantiateAndSend(shootOrigin.position, targetPos
					, this.individualDamage.ToDmgInstance(this.AttackerOwner.DamageType, DamageAttribute.Undodgable)
					, this.explosionRange, this.AttackerOwner, this
					, OnHitEntityCallback
					, shootOrigin.rotation);
			}
		}

		/// <summary>
		/// Null here, so bullets get no hit hook; SlowAOEShoot returns its own handler.
		/// </summary>
		protected virtual Action<Entity> OnHitEntityCallback { get { return null; } }

		/// <summary>
		/// The default origin is the single transform for the attacker's current hit index.
		/// Overrides may add more, and each origin gets one bullet and an equal damage share.
		/// </summary>
		protected virtual void SetUpShootOrigins(ref List<Transform> originList) {
			originList.Clear();
			originList.Add(this.AttackerOwner.ShootOriginTransforms[AttackerOwner.CurrentHitIndex]);
		}
	}
}
