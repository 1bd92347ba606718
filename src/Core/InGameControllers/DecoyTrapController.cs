using System.Collections.Generic;
using Core.InGameModels;

namespace Core.InGameControllers
{
	/// <summary>
	/// A decoy trap, once triggered, stops being invincible so the enemies can attack it, and uses
	/// its basic skill (the decoy's effect) against the first enemy that set it off.
	/// </summary>
	public class DecoyTrapController : TrapController
	{
		protected override void OnTriggered(Entity trap, List<Entity> triggerSources)
		{
			this.trap.Invincible = false;
			if (triggerSources.Count > 0)
			{
				this.trap.AttackTarget = triggerSources[0];
			}
			UseSkill(this.trap.BasicSkill);
		}
	}
}
