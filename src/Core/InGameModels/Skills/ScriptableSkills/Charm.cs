/*
 * Takes control of one enemy mover near the owner. It adds a MindControl boost and moves the unit
 * to the owner's player. Control ends through the global onAnyEntityDie event when either the
 * controlled unit or the owner dies. That handler then removes the boost and gives the unit back
 * to its original player. Only one unit is controlled at a time.
 */
using System.Linq;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class Charm : ScriptableSkill
    {
        public Transform onBuffPlacedEffect;

        Entity controlledUnit;
        EntityBoost boost;
        private float searchRange = 12f;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);
            // This is a static event, so the handler is removed in OnDestroy.
            Entity.onAnyEntityDie += OnAnyEntityDie;
        }

        protected void OnDestroy()
        {
            Entity.onAnyEntityDie -= OnAnyEntityDie;
        }

        public override bool ShouldBeUsedByAI(System.Collections.Generic.List<Entity> myMovers, System.Collections.Generic.List<Entity> enemyEntities, out Vector3? position)
        {
            position = null;
            if (controlledUnit != null) // only use charm when no charmed units
                return false;
            // The AI check uses a circle through squared distance, while the cast searches a
            // rectangle of searchRange.
            var near = enemyEntities.FindAll(x => x is Mover && (x.Position - EntityOwner.Position).sqrMagnitude < searchRange * searchRange && x.OriginPlayer.Team != Owner.Team && !x.IsCharmed && x.CanBeMindControlled);
            return CanBeCasted && near.Count > 0;
        }

        protected override bool ActivateInternal(Vector3? position)
        {
            base.ActivateInternal(position);
            // The first matching entity in the finder's order is taken.
            var target = QTree.QuadTreeFinder.FindRect(EntityOwner.QuadTreePosition, searchRange, x => x is Mover && x.IsTargetableBySpell && x.OriginPlayer.Team != EntityOwner.Team && !x.IsCharmed && x.CanBeMindControlled).FirstOrDefault();
            if (target != null)
            {
                if (controlledUnit != null)
                    OnAnyEntityDie(controlledUnit);
                controlledUnit = target;
                // In a replay only the reference and the effect are set, and the boost and the
                // player change are skipped.
                if (!GameplayManager.IsInReplay)
                {
                    boost = new EntityBoost(1, true, BoostType.MindControl, float.PositiveInfinity, Owner, this, "Charm", PrecomputedHashCode);
                    controlledUnit.AddEntityBoost(boost);
                    controlledUnit.Player = EntityOwner.Player;
                }
                if (onBuffPlacedEffect)
                    FXPoolController.CreateFxEffect(onBuffPlacedEffect, FXPoolController.Transform, controlledUnit.Position, Quaternion.identity);
            }
            // This returns true even when no target was found, after the base activation has
            // already run.
            return true;
        }

        private void OnAnyEntityDie(Entity entity)
        {
            // The unit is released when it dies itself or when the owner dies while holding it,
            // and it goes back to its OriginPlayer.
            if (entity == controlledUnit || (entity == EntityOwner && controlledUnit != null))
            {
                controlledUnit.RemoveEntityBoost(boost);
                controlledUnit.Player = controlledUnit.OriginPlayer;
                controlledUnit = null;
            }
        }
    }
}
