/*
 * Gives every unit of the caster's player a damage amplification boost for a set duration, and
 * keeps boosting units that spawn while the aura lasts. ActivateInternal boosts the current
 * entities and subscribes to the player's onEntityCreated event, and a coroutine removes that
 * handler after the duration. New units are boosted only once they have a view and are targetable.
 * Each boosted unit also gets a strength-1 Empower boost alongside the real one.
 */
using Assets.Scripts.InGameModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Delegates;
using ZenleRix;
using QTree;
using Core.InGameModels.Statistics;
using Core.Enums;

namespace Core.InGameModels.Skills
{
	public class DamageAura : ScriptableSkill
    {
        #region FIELDS

        private float boostStrength;
        private float duration;

        #endregion

        #region CONSTRUCTORS

        public DamageAura(){
		}

        #endregion

        #region MEMBERS

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            // Public variables are defined ScriptableSkills
            boostStrength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            // DamageAura makes no sense if there is only 1 entity alive
            if (myMovers.Count > 2 && CanBeCasted) {
                return true;
            }

            return false;
        }

        protected override bool ActivateInternal(Vector3? pos)
        {
            base.ActivateInternal(pos);

            // For when new units spawn
            MoverOwner.Player.onEntityCreated -= OnEntityCreated;
            // Adding only after the removal above keeps a single subscription even when the aura
            // is recast.
            MoverOwner.Player.onEntityCreated += OnEntityCreated;
            StartCoroutine (DisconnectCreatedEvent ());

            foreach (var entity in MoverOwner.Player.Entities)
            {
                AddDamageBoostTo (entity);
            }

            return true;
        }

        /// <summary>
        /// Waits the aura's duration in scaled game time, the same length given to the boosts.
        /// </summary>
        private IEnumerator DisconnectCreatedEvent ()
        {
            yield return new WaitForSeconds (duration);

            // This disconnect is necessary because this event might be called after the game reset
            MoverOwner.Player.onEntityCreated -= OnEntityCreated;
        }

        void OnEntityCreated (Entity entity)
        {
            if (entity.IsTargetableBySpell) {
                StartCoroutine (AddBoostCoroutineTo (entity));
            }
        }

        IEnumerator AddBoostCoroutineTo (Entity entity)
        {
            // Polls once per frame until the view exists and the unit is targetable, so the boost
            // is not applied to a unit that is still being set up.
            do
            {
                yield return new WaitForEndOfFrame ();
            } while (entity.EntityView == null || !entity.IsTargetable);

            // A unit boosted this way gets the full duration from this moment, not the aura's
            // remaining time.
            AddDamageBoostTo (entity);
        }

        void AddDamageBoostTo (Entity entity)
        {
            // Null and dead entities get nothing. Both boosts share the duration, the skill name
            // and PrecomputedHashCode.
            if (entity == null || entity.State == EntityState.Dead) {
                return;
            }

            // This extra empower is added so the icon can appear above the entities involving them in the spell
            var empowerBoost = new EntityBoost (1, true, BoostType.Empower, duration, Owner, this, "DamageAura", PrecomputedHashCode);
            entity.AddEntityBoost (empowerBoost);

            var actualBoost = new EntityBoost (boostStrength, true, BoostType.DamageAmplification, duration, Owner, this, "DamageAura", PrecomputedHashCode);
            entity.AddEntityBoost (actualBoost);
        }

        #endregion
    }
}
