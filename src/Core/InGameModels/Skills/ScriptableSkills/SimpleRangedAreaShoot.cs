/*
 * Fires one position-targeted exploding bullet per activation. Depending on the attack mode, it
 * aims at the target, at a point toward the target, or at the owner itself.
 */
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameModels.Skills;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SimpleRangedAreaShoot : ScriptableSkill {
        public enum AttackMode
        {
            Simple,
            Melee,
            Cyclon,
        }
		public PositionTargetBullet bulletPrefab;
		public AttackMode attackMode;

		float explosionRange;
		/// <summary>
		/// Built once in Init from the owner's attack and damage type, and marked undodgable.
		/// </summary>
		DamageInstance explosionDamage;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			this.explosionRange = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
			this.explosionDamage = AttackerOwner.Attack.ToDmgInstance(AttackerOwner.DamageType, DamageAttribute.Undodgable);
		}
		protected override bool ActivateInternal(Vector3?pos) {
			Entity target = AttackerOwner.AttackTarget;
			if (target == null) {
				Debug.LogError("Using simple shoot without attack target");
				return false;
			}

            // The forced bullet is taken only when it is a PositionTargetBullet, so any other kind
            // leaves the skill's own prefab in place.
            if (this.AttackerOwner.AttackerView != null && this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet is PositionTargetBullet) {
				bulletPrefab = this.AttackerOwner.AttackerView.VfxSettings.forceAttackBullet as PositionTargetBullet;
			}
            
			if (attackMode == AttackMode.Simple)
			{
				bulletPrefab.InstantiateAndSend(AttackerOwner.FastShootOriginPos, target.Position, explosionDamage, this.explosionRange, AttackerOwner, this, null, AttackerOwner.FastOriginTransform.rotation);
			}
			//Melee On Target
			else if (attackMode == AttackMode.Melee)
			{
				// The landing point lies toward the target at a distance of AttackRange × Radius
				// from the origin, set to the target's height. A range of 2 and a radius of 1.5
				// give 3 units.
				var newPos = AttackerOwner.FastShootOriginPos + (target.Position - AttackerOwner.FastShootOriginPos).normalized * (AttackerOwner.AttackRange * AttackerOwner.Radius);
				newPos.y = target.Position.y;
				bulletPrefab.InstantiateAndSend(AttackerOwner.FastShootOriginPos, newPos, explosionDamage, this.explosionRange, AttackerOwner, this, null, AttackerOwner.FastOriginTransform.rotation);
			}
            //Melee Cyclon
            else
            {
                // Cyclon explodes on the owner itself, with radius AttackRange + Radius and no
                // rotation; explosionRange is not used in this mode.
                bulletPrefab.InstantiateAndSend(AttackerOwner.FastShootOriginPos, AttackerOwner.Position, explosionDamage, (AttackerOwner.AttackRange + AttackerOwner.Radius), AttackerOwner, this, null, Quaternion.identity);
            }

			return true;
		}
	}
}
