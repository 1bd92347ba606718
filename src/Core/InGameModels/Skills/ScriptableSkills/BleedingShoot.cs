/*
 * A SimpleShoot variant that gives each non-building entity it hits a Bleeding boost of value 1,
 * lasting the level's WorkTime.
 */
using Core.Enums;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class BleedingShoot : SimpleShoot
	{
		float duration;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime, false), Level - 1);
		}

		protected override void OnHitEntity(Entity attacked)
		{
			// Buildings are skipped.
			if (attacked.IsBuilding)
				return;

			var boost = new EntityBoost(1, true, BoostType.Bleeding, duration, Owner, this, "Bleeding", PrecomputedHashCode);
			attacked.AddEntityBoost(boost);
		}
	}
}
