/*
 * For AI use, casts the inherited spawn at the owner's own position whenever the skill is off
 * cooldown.
 */
using System.Collections.Generic;
using Core.InGameModels;
using Core.InGameModels.Skills.ScriptableSkills;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class SpawnIllusion : SpawnEntity
	{
		public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyAttackers, out Vector3? position)
		{
			position = EntityOwner.Position;
			return CanBeCasted;
		}
	}
}
