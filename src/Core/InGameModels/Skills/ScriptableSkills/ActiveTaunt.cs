using Core.Factory;
using Core.InGameControllers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    /// <summary>
    /// This enables the user to taunt some or all entities that are on the field.
    /// The scriptable values are as follows:
    /// 0: Reset attack timer: 1 if resets, 0 if not
    /// 1: All: 1 if taunts all enemy units, 0 if just taunts nearby enemy units
    /// 2: Fear: 1 if taunted units run away, 0 if taunted units stay on the field
    /// 3: Duration: Duration of taunt in seconds
    /// 4: Range: Range of taunt radius. Only needed if taunt is not set to all.
    /// </summary>
    public class ActiveTaunt : Taunt
    {
        /// <summary>
        /// The AI taunts only when more than three nearby enemy movers can be taunted, and centres
        /// the taunt on the owner.
        /// </summary>
        public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyAttackers, out Vector3? position)
        {
            position = null;
            if (!CanBeCasted)
            {
                return false;
            }

            var enemyNearTargets = enemyAttackers.FindAll(TargetSelector);
            if (enemyNearTargets.Count > 3)
            {
                position = EntityOwner.Position;
                return true;
            }

            return false;
        }

        private bool TargetSelector(Entity e)
        {
            if (!e.IsTargetableBySpell)
            {
                return false;
            }
            Mover m = e as Mover;
            if (m == null)
            {
                return false;
            }

            // The range is counted from the owner's edge; the 0.95 factor on the squared radius
            // leaves out units at the very edge, e.g. radius 5 accepts a squared distance below
            // 23.75.
            var radius = EntityOwner.Radius + range;
            // Units already on forced attack are not counted.
            return !m.IsOnForceAttack && (m.Position - EntityOwner.Position).sqrMagnitude < radius * radius * 0.95f;
        }
    }
}
