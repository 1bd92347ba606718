/*
 * When triggered, this trap fires its basic skill once and then sets its lost life to its full
 * maximum.
 */
using System.Collections.Generic;
using Core.InGameModels;

namespace Core.InGameControllers
{
    public class ExplosiveTrapController : TrapController
    {
        protected override void OnTriggered(Entity trap, List<Entity> triggerSources)
        {
            this.trap.AttackerController.UseSkill(this.trap.BasicSkill);
            this.trap.LostLife = this.trap.MaxLife;
        }
    }
}
