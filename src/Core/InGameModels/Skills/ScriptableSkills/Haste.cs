/*
 * Haste is an area buff that speeds up friendly movers. Init reads range, strength, duration and
 * stack cap for the current level. ShouldBeUsedByAI weights the owner's own movers, favouring
 * melee units, and AutoAIMPos aims defender-side casts at a strong friendly unit. ActivateInternal
 * finds spell-targetable friendly movers around the point and adds a Haste marker plus attack
 * speed and movement speed percent bonuses. SpawnOnActivateEffect resizes the cast effect to match
 * range.
 */
namespace Core.InGameModels.Skills.ScriptableSkills
{
    using System.Collections.Generic;
    using Core.Delegates;
    using Core.Enums;
    using Core.InGameControllers;
    using Core.InGameModels.Statistics;
    using UnityEngine;

    public class Haste : ScriptableSkill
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
        
        /// <summary>
        /// Per instance, so each Haste uses the stack cap of its own level.
        /// </summary>
        private int maxStack;
        private float range;
        private float boostStrength;
        private float duration;

        /// <summary>
        /// All four stats come from CalcStr at Level - 1. maxStack is truncated to an int by the
        /// cast.
        /// </summary>
        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            this.range = this.CalcStr(this.GetScriptableVal(SkillInputType.ExplosionRange), this.Level - 1);
            this.boostStrength = this.CalcStr(this.GetScriptableVal(SkillInputType.BoostStrength), this.Level - 1);
            this.duration = this.CalcStr(this.GetScriptableVal(SkillInputType.WorkTime), this.Level - 1);
            maxStack = (int)this.CalcStr(this.GetScriptableVal(SkillInputType.MaxStack), this.Level - 1);
        }

        /// <summary>
        /// Only hero owners trigger an AI cast. The candidates are the owner's own movers, not
        /// enemies.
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
                if (ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(this.EntityOwner, myMovers, this.range, x =>
                    {
                        // Every ally starts at a weight of 1. Melee allies count 1.5, so the
                        // helper leans toward positions that cover front-line units.
                        float priority = 1f;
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
        /// Defender-side owners aim at the strongest own entity that is neither a building nor an
        /// obstacle. If there is none, they aim at the entity furthest west, and then at their own
        /// position.
        /// </summary>
        public override Vector3 AutoAIMPos()
        {
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                Entity strongestUnit = ScriptableSkill.FindStrongestEntity(this.Owner.Player, this.CheckIfCanBeTarget);
                if(strongestUnit == null)
                {
                    strongestUnit = ScriptableSkill.FindFurthestEntityToWest(this.Owner.Player);
                }
                if(strongestUnit == null)
                {
                    return EntityOwner.Position;
                }

                return strongestUnit.Position;
            }

            return base.AutoAIMPos();
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            var pos = position.Value;
            // The query keeps entities on the caster's team that are spell-targetable and are
            // Movers.
            var entities = QTree.QuadTreeFinder.FindRect(pos.ToVec2XZ(), range, e => e.Team == this.Team && e.IsTargetableBySpell && e as Mover != null);
            foreach (var mover in entities)
            {
                var attacker = mover as Attacker;
                // eb1 is a Haste marker with value 1 and stack 1. The attack speed bonus and
                // movement speed bonus that follow use maxStack as their stack argument.
                var eb1 = new EntityBoost(1f, true, BoostType.Haste, this.duration, Owner, this, "Haste", PrecomputedHashCode, 1);
                attacker.AddEntityBoost(eb1);
                // boostStrength is positive here, so it raises attack speed by that percent.
                var eb2 = new EntityBoost(this.boostStrength, true, BoostValueType.Percent, BoostType.ASpeed, this.duration, Owner, this, "ASHaste", PrecomputedHashCode, maxStack);
                attacker.AddEntityBoost(eb2);

                var asMover = mover as Mover;
                
                if (asMover == null)
                {
                    continue;
                }
                
                var eb3 = new EntityBoost(this.boostStrength, true, BoostValueType.Percent, BoostType.MSpeed, this.duration, Owner, this, "MSHaste", PrecomputedHashCode, maxStack);
                asMover.AddEntityBoost(eb3);
            }

            return true;
        }

        /// <summary>
        /// The base effect is spawned first. If it carries a ScalabeParticleSystemGroup, the group
        /// is scaled by range so the visual matches the affected area.
        /// </summary>
        protected override Transform SpawnOnActivateEffect(Vector3 pos)
        {
            Transform transform = base.SpawnOnActivateEffect(pos);
            
            ScalabeParticleSystemGroup psGroup = transform.GetComponent<ScalabeParticleSystemGroup>();
            if (psGroup)
            {
                psGroup.Scale(this.range);
            }

            return transform;
        }
        
        private bool CheckIfCanBeTarget(Entity entity)
        {
            return !entity.IsBuilding && !entity.IsObstacle;
        }
    }
}
