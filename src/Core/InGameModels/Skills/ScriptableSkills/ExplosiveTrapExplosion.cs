/*
 * Explodes at the owner's own position by sending a bullet from and to that position. The bullet
 * carries undodgable damage from the owner's attack and uses the owner's attack range. The
 * activation position is ignored.
 */
using Core.InGameModels.Skills.ScriptableSkills;
using UnityEngine;
using DamageAttribute = Assets.Scripts.InGameModels.DamageAttribute;
using Assets.Scripts.InGameModels;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class ExplosiveTrapExplosion : ScriptableSkill
    {
        #region FIELDS

        public PositionTargetBullet bulletPrefab;
        private float explosionRange;

        #endregion

        #region CONSTRUCTORS

        public ExplosiveTrapExplosion(){
		}

        #endregion

        #region MEMBERS

		#region ACTIVATE

		protected override bool ActivateInternal(Vector3? pos)
        {
            bulletPrefab.InstantiateAndSend(AttackerOwner.Position, AttackerOwner.Position, 
				AttackerOwner.Attack.ToDmgInstance(AttackerOwner.DamageType, DamageAttribute.Undodgable),
				AttackerOwner.AttackRange, AttackerOwner, this);
			return true;
		}

		#endregion
        #endregion
    }
}
