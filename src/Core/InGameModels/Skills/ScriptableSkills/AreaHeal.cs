/*
 * Heals allied units within explosionRange of a chosen point, using heal and range values fixed
 * from the skill level in Init. The AI scores allies that would not be overhealed and asks a
 * shared helper for the best point. For the defending team, the automatic aim targets the unit
 * with the lowest life progress. ActivateInternal queries the quadtree, then heals each ally that
 * spells can target and attaches a heal effect to it.
 */
using Core.Enums;
using Core.Factory;
using Core.InGameControllers;
using QTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    /// <summary>
    /// Area Heal: Heals all units in a certain area around a defined point.
    /// 0: Heal: The amount of life points healed
    /// 1: Explosion Range: The radius of the heal effect
    /// </summary>
    public class AreaHeal : ScriptableSkill
    {
        public Transform healEntityEffect;
        public Transform areaTargetMarker;

        /// <summary>
        /// Both values are resolved once in Init; a level change takes effect only after Init runs
        /// again.
        /// </summary>
        private float heal;
        private float explosionRange;
        
        public override Transform AreaTargetMarker
        {
            get
            {
                return areaTargetMarker;
            }
        }

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            heal = CalcStr(GetScriptableVal(SkillInputType.Heal), Level - 1);
            explosionRange = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;
            if (!CanBeCasted)
            {
                return false;
            }

            Vector3 bestPos;
            if (ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(
                    EntityOwner,
                    myMovers.Where(x => x.Life + heal * 0.8f < x.MaxLife),
                    explosionRange,
                    x => { 
                        // The score starts from life progress, and melee units get it multiplied
                        // by 1.25.
                        float priority = x.LifeProgress;
                        if (x.HasCategory(EntityCategory.Melee))
                        {
                            priority *= 1.25f;
                        }
                        return priority;
                    },
                    out bestPos,
                    ensureEntityInside: true)
                )
            {
                position = bestPos;
                return true;
            }

            return false;
        }

        public override Vector3 AutoAIMPos()
        {
            // Only the defending player's side uses the lowest-life targeting; if no unit
            // qualifies, it aims at the caster's own position.
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team)
            {
                Entity entity = FindEntityWithLeastLifeProgress(Owner.Player, CheckIfCanBeTarget);
                if (entity == null)
                {
                    return EntityOwner.Position;
                }
                else
                {
                    return entity.Position;
                }
            }
            else
            {
                return base.AutoAIMPos();
            }
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            // Requires a position; reading Value on a null position throws
            // InvalidOperationException.
            Vector3 pos = position.Value;

            List<Entity> healEnitites = QuadTreeFinder.FindRect(pos.ToVec2XZ(), explosionRange, e => e.HasCategory(EntityCategory.Units));

            foreach (Entity healedEntity in healEnitites)
            {
                // The query only filters by unit category, so team and spell targetability are
                // checked here.
                if (healedEntity.Team == Team && healedEntity.IsTargetableBySpell) {
                    healedEntity.Controller.HandleHeal(Owner, heal, this);

                    // The effect is parented to the healed entity, so it follows that unit.
                    FXPoolController.CreateFxEffect(healEntityEffect, healedEntity.Trans, healedEntity.Position, Quaternion.identity);
                }
            }

            return true;
        }

        private bool CheckIfCanBeTarget(Entity entity)
        {
            // Leaves out buildings, obstacles and units with 10 life or less.
            return !entity.IsBuilding && !entity.IsObstacle && entity.Life > 10f;
        }
    }
}
