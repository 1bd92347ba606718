/*
 * Base class for trap controllers. Initialize wires the subclass's OnTriggered to the entity's
 * trigger event, keeps the entity as a Trap, and makes it invincible outside playback mode.
 * OnDestroy removes that handler again.
 */
using Core.InGameModels;
using System.Collections.Generic;

namespace Core.InGameControllers
{
    public abstract class TrapController : AttackerController
    {
        protected Trap trap;

        protected abstract void OnTriggered(Entity trap, List<Entity> triggerSources);

        // Setup components for entities
        public override void Initialize(Entity entity)
        {
            base.Initialize(entity);
            entity.onTriggered += OnTriggered;

            trap = entity as Trap;

            if (!GameplayManager.instance.GameSetup.isInPlaybackMode)
            {
                trap.Invincible = true;
            }
        }

        protected override void OnDestroy()
        {
            trap.onTriggered -= OnTriggered;
            base.OnDestroy();
        }
    }
}
