/*
 * Grants a timed percent attack boost to every spell-targetable unit of the owner's team found
 * around the caster. Init reads the strength, duration, stack cap and radius from the skill's
 * scriptable values for the current level. ActivateInternal then searches the quad tree with that
 * radius and adds one EntityBoost per unit. The activation effect is scaled by the same radius,
 * and the AI always casts it at the caster's own position.
 */
using Assets.Scripts.InGameModels;
using UnityEngine;
using System.Collections.Generic;
using Core.Delegates;
using ZenleRix;
using QTree;
using Core.Enums;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills
{
	public class CommandersPresence : ScriptableSkill
    {
        #region FIELDS

        private float boostStrength;
        private float duration;
        private int maxStack;

        private float explosionRange;

        #endregion

        #region CONSTRUCTORS

        public CommandersPresence(){
		}

        #endregion

        #region MEMBERS

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);
            // Each value is computed with Level - 1, so the first level passes index 0 to CalcStr.
            boostStrength = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
            duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
            maxStack = (int)CalcStr(GetScriptableVal(SkillInputType.MaxStack), Level - 1);
            explosionRange = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
        }

        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;

            // Needs more than two own movers, so the AI casts only with three or more allies
            // alive, centred on the caster.
            if (CanBeCasted && myMovers.Count > 2) {
                position = EntityOwner.Position;
                return true;
            }

            return false;
        }

        protected override Transform SpawnOnActivateEffect (Vector3 pos)
        {
            var effect = base.SpawnOnActivateEffect (pos);
            var scalableEffectGroup = effect.GetComponent<ScalabeParticleSystemGroup>();

            if (scalableEffectGroup) {
                scalableEffectGroup.Scale(explosionRange);
            }

            return effect;
		}

        protected override bool ActivateInternal(Vector3? pos)
        {
            base.ActivateInternal(pos);

            // Add attack boost to all allied entities
            var range = explosionRange;
            var candidates = QuadTreeFinder.FindRect(EntityOwner.QuadTreePosition, range, x => x.IsTargetableBySpell && x.Team == Owner.Team);

            foreach (var entity in candidates) {
                // A fresh boost is built for each unit. maxStack is read per level in Init and
                // passed with every boost, so the cap on repeated casts comes from this instance's
                // level.
                var boost = new EntityBoost (boostStrength, true, BoostValueType.Percent, BoostType.Attack, duration, Owner, this, nameof(CommandersPresence), PrecomputedHashCode, maxStack);
                entity.AddEntityBoost (boost);
            }

            return true;
        }

        #endregion
    }
}
