/*
 * Frightens enemy movers in an area for a set duration. Init reads the radius and duration for the
 * level. ActivateInternal adds a Fear boost to each enemy, spell-targetable, non-immune Mover
 * within the radius of the target point, and the activation effect is scaled to that radius. A
 * hero AI picks the point with the most weighted fear-eligible enemies. Defender-side AutoAIMPos
 * aims at the attacking player's strongest unit. FearSlam derives from this class and reuses
 * range.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using QTree;
using Core.Enums;
using Core.Delegates;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class Fear : ScriptableSkill
    {
        #region FIELDS

        public Transform areaTargetMarker;

        /// <summary>
        /// Protected because FearSlam reads it for its AI distance check.
        /// </summary>
        protected float range;
        private float duration;

		#endregion

		#region PROPERTIES

		public override Transform AreaTargetMarker { get { return areaTargetMarker; } }

		#endregion

        #region CONSTRUCTORS

        public Fear(){
		}

        #endregion

        #region MEMBERS

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // Public variables are defined ScriptableSkills
            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
        }

        public override bool ShouldBeUsedByAI (List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted) {
                return false;
            }

            if (EntityOwner.HasCategory(EntityCategory.Hero)) {
                Vector3 finalPos;
                // Only non-immune Movers are scored, the same filter the activation uses, so the
                // AI does not aim at units the cast would skip. Melee enemies weigh 1.5, others 1.
                var somethingIsNearby = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner,
                    enemyEntities.Where(e => e is Mover && !e.IsImmuneToFear), range, x =>
                {
                    float priority = 1f;

                    if (x.HasCategory(EntityCategory.Melee)) {
                        priority *= 1.5f;
                    }

                    return priority;
                }, out finalPos, false);

                if (somethingIsNearby) {
                    position = finalPos;
                    return true;
                }
            }

            return false;
        }

        public override Vector3 AutoAIMPos ()
        {
            // We can use AI against enemies only. For now, lets simplify this a bit
            if (Owner.Team == GameplayManager.instance.PlayerDefender.Team) {

                // Tries the attacking player's strongest unit above 10 life, then its
                // furthest-east unit, then the caster's position.
                var strengthestEntityInMap = FindStrongestEntity(GameplayManager.instance.PlayerAttacker, CheckIfCanBeTarget);

                if (strengthestEntityInMap == null) {
                    strengthestEntityInMap = FindFurthestEntityToEast (GameplayManager.instance.PlayerAttacker, null);
                }

                if (strengthestEntityInMap == null) {
                    return EntityOwner.Position;
                }

                return strengthestEntityInMap.Position;
            }

            return base.AutoAIMPos ();
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);

            // A target position is required.
            var pos = position.Value;

            // Uses the same filter as the AI: other team, spell-targetable, a Mover and not immune
            // to fear.
            var candidates = QuadTreeFinder.FindRect(pos.ToVec2XZ(), range, e => e.Team != Team && e.IsTargetableBySpell && e as Mover != null && !e.IsImmuneToFear);

            foreach (var entity in candidates)
            {
                // Each unit gets its own Fear boost, and ForceAttack is then called on it with no
                // target.
                var debufo = new EntityBoost(1f, false, BoostType.Fear, duration, Owner, this, nameof(Fear), PrecomputedHashCode);
                entity.AddEntityBoost(debufo);
                (entity as Attacker).ForceAttack (null);
            }

            return true;
        }

        protected override Transform SpawnOnActivateEffect (Vector3 pos)
        {
            var effect = base.SpawnOnActivateEffect (pos);
            var scalableEffectGroup = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (scalableEffectGroup) {
                scalableEffectGroup.Scale(range);
            }

            return effect;
        }

        bool CheckIfCanBeTarget (Entity entity)
        {
            return entity.Life > 10;
        }

        #endregion
    }
}
