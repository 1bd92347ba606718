/*
 * LightHeal heals friendly units and harms undead units in an area. Init reads the heal amount and
 * the explosion range. ShouldBeUsedByAI picks a point among damaged, non-undead allies.
 * ActivateInternal queries units around the point, deals the heal amount as magic damage to any
 * undead unit, and heals non-undead units on the owner's team.
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.InGameModels;
    using Core.Delegates;
    using Core.Enums;
    using Core.InGameControllers;
    using Core.InGameModels.Statistics;
    using UnityEngine;

	public class LightHeal : ScriptableSkill
	{
        [SerializeField]
        public Transform healEntityEffect;

        [SerializeField]
        public Transform dmgEntityEffect;

        [SerializeField]
		public Transform areaTargetMarker;


        private float heal;
        private float explosionRange;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            this.heal = this.CalcStr(this.GetScriptableVal(SkillInputType.Heal), this.Level - 1);
            this.explosionRange = this.CalcStr(this.GetScriptableVal(SkillInputType.ExplosionRange), this.Level - 1);
        }

        /// <summary>
        /// This AI cast is not limited to hero owners, unlike the other area skills here.
        /// </summary>
        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;
            if (!this.CanBeCasted)
            {
                return false;
            }

            Vector3 finalPos;
            // An ally counts only if it is not undead and a heal would not mostly go to waste. For
            // example, with heal 100 and 450 of 500 life, 450 + 80 is not below 500, and life
            // progress 0.9 is not below 0.6, so it is skipped.
            if (ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(this.EntityOwner, myMovers.Where(x => (x.Life + this.heal * 0.8f < x.MaxLife || x.LifeProgress < 0.6f) && x.Fraction != EntityFraction.Undead),
                this.explosionRange, x =>
                {
                    // Weight grows with missing life. An ally at 30% life scores 0.7, or 0.875 if
                    // it is melee.
                    float priority = 1f - x.LifeProgress;
                    if (EntityCategoryHelper.HasCategory(x, EntityCategory.Melee))
                    {
                        priority *= 1.25f;
                    }

                    return priority;
                }, out finalPos, true))
            {
                position = finalPos;
                return true;
            }

            return false;
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            var pos = position.Value;
		    // Only entities in the Units category are found. Team is checked per entity below.
		    var entitiesInRadius = QTree.QuadTreeFinder.FindRect(pos.ToVec2XZ(), this.explosionRange, u => u.HasCategory(EntityCategory.Units));

            foreach (var entity in entitiesInRadius)
            {
                if (!entity.IsTargetableBySpell)
                {
                    continue;
                }

                // Undead units of any team, the caster's own included, take the heal value as
                // magic damage instead of being healed.
                if (entity.Fraction == EntityFraction.Undead)
                {
                    entity.Controller.HandleHit(Owner, heal.ToDmgInstance(DamageType.Magic), this, HitAttribute.Normal);
                    // Effects are spawned only when a prefab is assigned, and they are parented to
                    // the affected entity.
                    if (dmgEntityEffect)
                    {
                        dmgEntityEffect.CreateFxEffect(entity.Trans, entity.Position, Quaternion.identity);
                    }
                }
                else if (entity.Team == this.Owner.Team)
                {
                    entity.Controller.HandleHeal(Owner, heal, this);
                    if (healEntityEffect)
                    {
                        healEntityEffect.CreateFxEffect(entity.Trans, entity.Position, Quaternion.identity);
                    }
                }
            }
            
            return true;
        }

        private bool CheckIfCanBeTarget(Entity entity)
        {
            return !entity.IsBuilding && !entity.IsObstacle && entity.Life > 10f;
        }
    }
}
