using System.Collections.Generic;
using Core.InGameModels;

namespace Core.InGameControllers
{
	/// <summary>
	/// An anti-air trap, once triggered, shoots its basic skill at each flying enemy that set it
	/// off and is then spent, like the explosive trap.
	/// </summary>
	public class AntiAirTrapController : TrapController
	{
		protected override void OnTriggered(Entity trap, List<Entity> triggerSources)
		{
			foreach (Entity target in triggerSources)
			{
				if (target == null || !target.IsTargetable)
				{
					continue;
				}
				this.trap.AttackTarget = target;
				UseSkill(this.trap.BasicSkill);
			}
			this.trap.LostLife = this.trap.MaxLife;
		}
	}
}
