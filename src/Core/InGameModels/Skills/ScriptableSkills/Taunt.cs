/*
 * When activated, forces nearby enemy movers to attack the skill's owner, using a reach that Init
 * reads per level.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills.ScriptableSkills;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class Taunt : ScriptableSkill
	{
		protected float range;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			range = CalcStr(GetScriptableVal(SkillInputType.ExplosionRange), Level - 1);
		}

		protected override bool ActivateInternal(Vector3? pos)
		{
			EntityOwner.UpdateQTree(false);
			// The search extent is the owner's radius plus range, for example 0.5 + 3 = 3.5, and
			// only entities of another team are kept.
			List<Entity> ents = QuadTreeFinder.FindRect(EntityOwner.QuadTreePosition, EntityOwner.Radius + range, (x) => x.Team != EntityOwner.Team);
			foreach (Entity ent in ents)
			{
				// Non-movers, movers already targeting the owner and movers under a forced attack
				// are left alone.
				if (ent is Mover m && m.AttackTarget != EntityOwner && !m.IsOnForceAttack)
				{
					m.ForceAttack(EntityOwner);
				}
			}

			// Returns true even when nobody was taunted, so the cooldown still starts.
			return true;
		}
	}
}
