/*
 * FrostShoot fires a frost projectile at the owner's current attack target and chills whatever it
 * hits. Init reads the explosion range, slow strength and duration. ActivateInternal builds one
 * frost damage instance from the attacker's attack and hands it, together with the OnHitEntity
 * callback, to the bullet prefab. The bullet calls OnHitEntity back on impact, and that callback
 * freezes buildings or slows attack and movement speed.
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using Assets.Scripts.InGameModels;
    using Core.Enums;
    using Core.InGameControllers;
    using Core.InGameModels.Statistics;
    using UnityEngine;

    /// <summary>
    /// Frost projectile attack that damages the attack target and slows or freezes the entities it
    /// hits.
    /// </summary>
    public class FrostShoot : ScriptableSkill
    {
        private float boostStrength;
        private float duration;
        private float explosionRange;
        
        [SerializeField]
        public EntityTargetBullet bulletPrefab;
        
        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // If explosionRange is greater than 0, the shot becomes area damage and undodgable. It
            // is also forwarded to the bullet.
            this.explosionRange = this.CalcStr(this.GetScriptableVal(SkillInputType.ExplosionRange), this.Level - 1);
            this.boostStrength = this.CalcStr(this.GetScriptableVal(SkillInputType.BoostStrength), this.Level - 1);
            this.duration = this.CalcStr(this.GetScriptableVal(SkillInputType.WorkTime), this.Level - 1);
        }
        
        /// <summary>
        /// The pos argument is ignored. The target always comes from AttackerOwner.AttackTarget.
        /// </summary>
        protected override bool ActivateInternal(Vector3? pos)
	    {
            Entity target = this.AttackerOwner.AttackTarget;
            if (target == null)
            {
                Debug.LogError("Using frost shoot without attack target");
                // Returning false when there is no target tells the caller that the activation did
                // not happen.
                return false;
            }

            DamageAttribute damageAttribute = DamageAttribute.None;

            if (this.explosionRange > 0f)
            {
                // Area shots get the Undodgable flag. Single-target shots keep
                // DamageAttribute.None and can still be dodged.
                damageAttribute |= DamageAttribute.Undodgable;
            }

            // The owner's Attack is scaled by the reciprocal of HitAmountPerAttack, then converted
            // into a frost damage instance carrying the chosen attribute.
            var dmgInstance = (this.AttackerOwner.Attack * (1 / this.AttackerOwner.HitAmountPerAttack)).ToDmgInstance(
                    Enums.DamageType.Frost,
                    damageAttribute);

            // The bullet takes the owner's current hit attribute and shoot rotation. It invokes
            // OnHitEntity for each entity it affects.
            this.bulletPrefab.InstantiateAndSend(
                    this.AttackerOwner.FastShootOriginPos,
                    target,
                    new DamageInstance[] { dmgInstance },
                    this.AttackerOwner.CurrentHitAttribute,
                    this.AttackerOwner,
                    this,
                    this.OnHitEntity,
                    this.AttackerOwner.FastOriginTransform.rotation,
                    this.explosionRange);

            return true;
        }

        /// <summary>
        /// Unlike Freeze, every building here, towers included, gets the full freeze.
        /// </summary>
        private void OnHitEntity(Entity e)
        {
            if (e.IsBuilding)
            {
                e.AddEntityBoost(new EntityBoost(
                    1f,
                    false,
                    BoostType.Freeze,
                    this.duration,
                    this.Owner,
                    this,
                    "Freeze",
                    this.PrecomputedHashCode,
                    1));
            }
            else 
            {
                // Attackers lose attack speed and movers lose movement speed. An entity that is
                // both gets both slows, each with stack argument 1.
                if (e is Attacker)
                {
                    e.AddEntityBoost(new EntityBoost(
                    -this.boostStrength,
                    false,
                    BoostValueType.Percent,
                    BoostType.ASpeed,
                    this.duration,
                    this.Owner,
                    this,
                    "ASFreeze",
                    this.PrecomputedHashCode,
                    1));
                }

                if(e is Mover)
                {
                    e.AddEntityBoost(new EntityBoost(
                    -this.boostStrength,
                    false,
                    BoostValueType.Percent,
                    BoostType.MSpeed,
                    this.duration,
                    this.Owner,
                    this,
                    "MSFreeze",
                    this.PrecomputedHashCode,
                    1));
                }
            }
        }
    }
}
