/*
 * Freeze fires a projectile at a chosen point and, when it lands, freezes or slows enemies around
 * that point. Init reads range, slow strength, duration and stack cap from the skill's scriptable
 * values for the current level. ShouldBeUsedByAI and AutoAIMPos pick a cast position when an AI
 * controls the owner. ActivateInternal then starts the SendBullet coroutine, which moves the
 * projectile one step per frame and applies boosts only after it arrives. Both the AI scoring and
 * the coroutine read the fields that Init sets, so Init has to run before either of them.
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.InGameModels;
    using Core.Enums;
    using Core.InGameControllers;
    using Core.InGameModels;
    using Core.InGameModels.Statistics;
    using UnityEngine;

    /// <summary>
    /// Freezes non-tower buildings and slows the attack and movement speed of other enemies in an
    /// area, after a projectile flight.
    /// </summary>
    public class Freeze : ScriptableSkill
    {
        [SerializeField]
        public Transform areaTargetMarker;

        [SerializeField]
        public Transform freezeExplosion;

        [SerializeField]
        public Transform freezeBulletParticles;
        
        /// <summary>
        /// Units per second that the projectile moves in SendBullet. It is multiplied by
        /// Time.deltaTime each frame, so the flight time does not depend on frame rate.
        /// </summary>
        public float bulletFlySpeed = 10f;

        public override Transform AreaTargetMarker
        {
            get
            {
                return areaTargetMarker;
            }
        }
        
        /// <summary>
        /// Per instance, so each Freeze uses the value from its own level.
        /// </summary>
        private int maxStack;
        private float range;
        private float boostStrength;
        private float duration;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // Each stat is evaluated by CalcStr from its scriptable value at Level - 1. range sets
            // both the AI search radius and the size of the hit query.
            this.range = this.CalcStr(this.GetScriptableVal(SkillInputType.ExplosionRange), this.Level - 1);
            this.boostStrength = this.CalcStr(this.GetScriptableVal(SkillInputType.BoostStrength), this.Level - 1);
            this.duration = this.CalcStr(this.GetScriptableVal(SkillInputType.WorkTime), this.Level - 1);
            maxStack = (int)this.CalcStr(this.GetScriptableVal(SkillInputType.MaxStack), this.Level - 1);
        }

        /// <summary>
        /// Only hero owners can trigger an AI cast. Enemy main bases are left out of the
        /// candidates, and each remaining enemy is weighted by its current life.
        /// </summary>
        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;
            if (!this.CanBeCasted)
            {
                return false;
            }

            if (EntityCategoryHelper.HasCategory(this.EntityOwner, EntityCategory.Hero))
            {
                Vector3 finalPos;
                // The helper picks finalPos from the candidates within range using the priority
                // lambda. A melee tower gets both multipliers, so 100 life scores 400.
                if (ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(this.EntityOwner, enemyEntities.Where(x => !x.IsMainBase), this.range, x =>
                    {
                        float priority = x.Life;
                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Melee))
                        {
                            priority *= 2f;
                        }

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Towers))
                        {
                            priority *= 2f;
                        }

                        return priority;
                    }, out finalPos))
                {
                    position = finalPos;
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Defender-side owners aim at the strongest attacker entity with more than 10 life. If
        /// there is none, they aim at the attacker entity furthest east, and then at their own
        /// position. Every other team uses the base behaviour.
        /// </summary>
        public override Vector3 AutoAIMPos()
        {
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                Entity strongestEnemy = ScriptableSkill.FindStrongestEntity(GameplayManager.instance.PlayerAttacker, CheckIfCanBeTarget);

                if(strongestEnemy == null)
                {
                    strongestEnemy = ScriptableSkill.FindFurthestEntityToEast(GameplayManager.instance.PlayerAttacker);
                }

                if (strongestEnemy == null)
                {
                    return EntityOwner.Position;
                }

                return strongestEnemy.Position;
            }

            return base.AutoAIMPos();
        }
        
        /// <summary>
        /// position is read with .Value, so the cast path must always supply a point. The result is
        /// true as soon as the coroutine starts, before any boost is applied.
        /// </summary>
        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            var currentPosition = position.Value;
            StartCoroutine(SendBullet(currentPosition));
            return true;
        }
        
        private IEnumerator SendBullet(Vector3 pos)
        {
            // The projectile spawns under the FX pool parent at the attacker's shoot origin.
            var bullet = freezeBulletParticles.CreateFxEffect(FXPoolController.Transform, AttackerOwner.FastShootOriginPos, Quaternion.identity);
            // The projectile stops half of range short of the aimed point, on the caster's side.
            // With the caster at (0,0,0), pos at (10,0,0) and range 4, bulletTargetPos is (8,0,0).
            var bulletTargetPos = pos + (AttackerOwner.Position - pos).normalized * (range * 0.5f);
            bullet.LookAt(bulletTargetPos, Vector3.up);
            var lookVector = (pos - AttackerOwner.Position).normalized;

            // The caster is turned to face the aimed point along its full direction, not toward
            // the shortened bullet target.
            Quaternion lookRotation = Quaternion.LookRotation(lookVector, Vector3.up);
            AttackerOwner.Trans.rotation = lookRotation;
            
            while (true)
            {
                var moveDir = bulletTargetPos - bullet.position;
                var moveDirLen = moveDir.magnitude;
                // Distance for this frame. At speed 10 and a 0.02 s frame the projectile moves 0.2
                // units.
                var offsetDirLen = bulletFlySpeed * Time.deltaTime;
                
                // if bullet is very close to target, then finish moving
                if (offsetDirLen > moveDirLen)
                {
                    bullet.position = bulletTargetPos;
                    break;
                }
                
                // find direction for offset and offset bullet
                var offsetDir = moveDir / moveDirLen * offsetDirLen;
                // Normalizing moveDir and scaling it by the frame step moves the projectile
                // exactly offsetDirLen toward the target. The snap branch above catches the last
                // partial step, so the projectile never overshoots.
                bullet.position += offsetDir;

                // Waiting for the end of the frame gives one movement step per rendered frame.
                yield return new WaitForEndOfFrame();
            }
            
            //pooled effects manager will destroy bullet
            bullet.GetComponent<PoolableEffect>().Release();

            // The explosion effect plays at bulletTargetPos and reuses the caster's facing
            // rotation.
            freezeExplosion.CreateFxEffect(FXPoolController.Transform, bulletTargetPos, lookRotation);

            // The hit query is centred on the aimed point pos, not on where the projectile
            // stopped. It keeps only spell-targetable entities from other teams.
            var entities = QTree.QuadTreeFinder.FindRect(pos.ToVec2XZ(), range, e => e.Team != this.Team && e.IsTargetableBySpell);
            foreach (var e in entities)
            {
                // Towers are excluded here, so they take the speed slows below instead of the full
                // freeze.
                if (e.IsBuilding && !e.HasCategory(EntityCategory.Towers))
                {
                    // A full freeze of value 1, stack 1, keyed by this skill's
                    // PrecomputedHashCode.
                    e.AddEntityBoost(new EntityBoost(1f, false, BoostType.Freeze, duration, this.Owner, this, "Freeze", this.PrecomputedHashCode, 1));
                }
                else 
                {                
                    // An entity can be both an Attacker and a Mover. In that case it gets both the
                    // attack speed slow and the movement speed slow.
                    Attacker attacker = e as Attacker;

                    if (attacker != null)
                    {
                        // The negated boostStrength is applied as a percent. maxStack is passed in
                        // the stack argument, where FrostShoot passes 1.
                        attacker.AddEntityBoost(new EntityBoost(
                        -boostStrength, 
                        false,
                        BoostValueType.Percent, 
                        BoostType.ASpeed, 
                        this.duration, 
                        this.Owner, 
                        this, 
                        "ASFreeze",
                        PrecomputedHashCode,
                        maxStack
                        ));
                    }

                    var mover = e as Mover;
                    
                    if (mover != null)
                    {
                        mover.AddEntityBoost(new EntityBoost(
                        -boostStrength, 
                        false,
                        BoostValueType.Percent, 
                        BoostType.MSpeed, 
                        this.duration, 
                        this.Owner, 
                        this, 
                        "MSFreeze",
                        PrecomputedHashCode,
                        maxStack
                        ));
                    }
                }
            }
        }
        
        /// <summary>
        /// Used by AutoAIMPos so that nearly dead enemies, with 10 life or less, are not chosen as
        /// the strongest target.
        /// </summary>
        private bool CheckIfCanBeTarget(Entity entity)
        {
            return entity.Life > 10f;
        }
    }
}
