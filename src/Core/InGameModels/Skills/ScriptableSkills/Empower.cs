/*
 * Applies area damage amplification to the caster's own movers. Init reads the radius, strength,
 * duration and stack cap for the level. ActivateInternal finds same-team, spell-targetable Movers
 * within the radius of the target point, gives each one an EntityBoost, and scales the activation
 * effect to the radius. A hero AI picks the point covering the most weighted allies. Defender-side
 * AutoAIMPos aims at the player's own strongest fighting unit.
 */
using UnityEngine;
using System.Collections.Generic;
using QTree;
using Core.Enums;
using Core.Delegates;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class Empower : ScriptableSkill
    {
        #region FIELDS

        public Transform areaTargetMarker;

        private float range;
        private float boostStrength;
        private float duration;

        /// <summary>
        /// Per instance, so each Empower uses the value from its own level.
        /// </summary>
        private int maxStack = 0;

        #endregion

        #region PROPERTIES

        public override Transform AreaTargetMarker { get { return areaTargetMarker; } }

        #endregion

        #region MEMBERS

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // Public variables are defined ScriptableSkills
            range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
            boostStrength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
            maxStack = (int)CalcStr(GetScriptableVal(SkillInputType.MaxStack), Level - 1);
        }

        public override bool ShouldBeUsedByAI (List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            if (!CanBeCasted) {
                return false;
            }

            if (EntityOwner.HasCategory(EntityCategory.Hero)) {
                Vector3 finalPos;
                var somethingIsNearby = ScriptableSkillHelper.EstimateSkillPositionAccordingToPriority(EntityOwner, myMovers, range, x =>
                {
                    // Every ally counts 1 and melee allies count 1.5, so the chosen point favours
                    // groups with more melee units.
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

                // Searches the owner's own player. It first tries the strongest unit that is
                // neither building nor obstacle and has an attack target, then the furthest-west
                // non-building unit, then the caster's position.
                var strengthestEntityInMap = FindStrongestEntity(Owner.Player, CheckIfCanBeTarget);

                if (strengthestEntityInMap == null) {
                    strengthestEntityInMap = FindFurthestEntityToWest (Owner.Player, CheckIfIsNotBuilding);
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

            // A target position is required, because Value on null throws.
            var pos = position.Value;

            // Only same-team Movers that spells can target are boosted, so non-Mover entities in
            // the area get nothing.
            var candidates = QuadTreeFinder.FindRect(pos.ToVec2XZ(), range, e => e.Team == Team && e.IsTargetableBySpell && e as Mover != null);

            foreach (var entity in candidates)
            {
                // maxStack is passed with each boost, so this instance's level sets the stack
                // limit.
                var boost = new EntityBoost(boostStrength, true, BoostType.DamageAmplification, duration, Owner, this, "Enpower", PrecomputedHashCode, maxStack);
                entity.AddEntityBoost(boost);
            }

            return true;
        }

        protected override Transform SpawnOnActivateEffect (Vector3 pos)
        {
            var effect = base.SpawnOnActivateEffect (pos);
            // When the effect has the scalable particle group, it is scaled by range to match the
            // affected area.
            var scalableEffectGroup = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (scalableEffectGroup) {
                scalableEffectGroup.Scale(range);
            }

            return effect;
        }

        bool CheckIfCanBeTarget (Entity entity)
        {
            return !entity.IsBuilding && !entity.IsObstacle && (entity as Attacker).AttackTarget != null;
        }

        bool CheckIfIsNotBuilding (Entity entity)
        {
            return !entity.IsBuilding;
        }

        #endregion
    }
}
