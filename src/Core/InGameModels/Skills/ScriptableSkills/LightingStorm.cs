/*
 * LightingStorm deals instant area damage to enemies around a point and shakes the camera. Init
 * reads the damage and raises it by the attacking player's spell damage bonus when the owner's
 * player has the attack role, and it also reads the explosion range. The AI methods choose a
 * point: heroes score enemies by life, and defender-side owners aim at the attacker's hero.
 * ActivateInternal hits every spell-targetable enemy that the query returns, and
 * SpawnOnActivateEffect scales the cast effect to the range.
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using System.Collections.Generic;
    using Assets.Scripts.InGameModels;
    using Core.Delegates;
    using Core.Enums;
    using Core.InGameControllers;
    using Core.InGameModels.Statistics;
    using UnityEngine;

    public class LightingStorm : ScriptableSkill
    {
        [SerializeField]
        public Transform areaTargetMarker;

        public override Transform AreaTargetMarker
        {
            get
            {
                return this.areaTargetMarker;
            }
        }

        private float dmg;
        private float explosionRange;

        /// <summary>
        /// Strength and length passed to CameraController.Shake after each cast.
        /// </summary>
        public float cameraShakeFactor = 1.4f;

        public float cameraShakeTime = 0.3f;


        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // For an attacking-role owner, 100 base damage with a SpellDamagePercBonus of 0.25
            // becomes 125.
            this.dmg = this.CalcStr(this.GetScriptableVal(SkillInputType.Damage), this.Level - 1);
            
            if (owner.Player.Role == PlayerRole.Attack)
            {
                this.dmg *= (1f + (owner.Player as PlayerAttacker).SpellDamagePercBonus);
            }

            this.explosionRange = this.CalcStr(this.GetScriptableVal(SkillInputType.ExplosionRange), this.Level - 1);
        }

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
                // Enemies are weighted by their life. Towers count double and melee units count
                // one and a half times, so a melee tower counts three times.
                if (ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(this.EntityOwner, enemyEntities, this.explosionRange, x =>
                    {
                        float priority = x.Life;
                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Towers))
                        {
                            priority *= 2f;
                        }

                        if (EntityCategoryHelper.HasCategory(x, EntityCategory.Melee))
                        {
                            priority *= 1.5f;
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
        /// Defender-side owners always target the attacker's hero position. Other teams use the
        /// base behaviour.
        /// </summary>
        public override Vector3 AutoAIMPos()
        {
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                return GameplayManager.instance.PlayerAttacker.Hero.Position;
            }

            return base.AutoAIMPos();
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);
            
            var pos = position.Value;
            // The query has no filter. Team and spell targetability are checked in the loop, so
            // allies and untargetable entities take no damage.
            var entities = QTree.QuadTreeFinder.FindRect(pos.ToVec2XZ(), this.explosionRange);
            foreach (var u in entities)
            {
                if (u.Team != this.Team && u.IsTargetableBySpell)
                {
                    // Each enemy takes the same dmg as one instance of this skill's DamageType
                    // with a normal hit attribute.
                    u.Controller.HandleHit(Owner, this.dmg.ToDmgInstance(this.DamageType), this, HitAttribute.Normal);
                }
            }
			
			// The shake runs once per cast, even if no enemy was hit.
			CameraController.instance.Shake(cameraShakeFactor, cameraShakeTime);
			
            return true;
        }

        /// <summary>
        /// The base effect is scaled by explosionRange when it has a ScalabeParticleSystemGroup, so
        /// the visual matches the damage area.
        /// </summary>
        protected override Transform SpawnOnActivateEffect(Vector3 pos)
        {
            Transform transform = base.SpawnOnActivateEffect(pos);
            
            ScalabeParticleSystemGroup psGroup = transform.GetComponent<ScalabeParticleSystemGroup>();
            if (psGroup)
            {
                psGroup.Scale(this.explosionRange);
            }

            return transform;
        }
    }
}
