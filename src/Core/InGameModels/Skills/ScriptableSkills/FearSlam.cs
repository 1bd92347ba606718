/*
 * A Fear centred on the caster: its effect follows the owner, and the AI casts it where the owner
 * stands when enough enemies are close.
 */
using ZenleRix;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;
using System.Collections.Generic;
using QTree;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class FearSlam : Fear
    {
        #region MEMBERS

        protected sealed override Transform SpawnOnActivateEffect (Vector3 pos)
		{
            var vfx = base.SpawnOnActivateEffect (pos);

            // Attach vfx to unit
            var follow = vfx.GetOrAddComponent<PositionFollow> ();
            follow.SetTarget (Owner.Trans);

            // Remove Position Follow when vfx autodestroyed
            var autoDestroy = vfx.GetOrAddComponent<Autodestroy> ();
            // Declared as null first so the lambda can refer to itself and unsubscribe after it
            // removes PositionFollow.
            System.Action<GameObject, Autodestroy> onDestroy = null;
            onDestroy = (go, at) => {
                
                if (follow != null) {
                    Destroy (follow);
                }

                autoDestroy.onAutoDestroy -= onDestroy;
            };
            autoDestroy.onAutoDestroy += onDestroy;

            return vfx;
        }

        public sealed override bool ShouldBeUsedByAI (List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position)
        {
            // Set before the checks, so position holds the owner's spot even when false is
            // returned.
            position = EntityOwner.Position;

            if (!CanBeCasted) {
                return false;
            }

            // Compares squared distances against 95% of range squared, which is about 97.5% of the
            // radius. With range 10, enemies must be within roughly 9.75 units, and at least two
            // are needed.
            var nearbyEnemies = enemyEntities.FindAll (x => !x.IsImmuneToFear &&
                                x.IsTargetableBySpell &&
                                x as Mover && (x.Position - EntityOwner.Position).sqrMagnitude < range * range * 0.95f);

            if (nearbyEnemies.Count > 1) {
                return true;
            }

            return false;
        }

        #endregion
    }
}
