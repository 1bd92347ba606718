/*
 * Empowers the owning mover for a level-based duration, with a boost proportional to its attack.
 */
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public class SelfDmgBoost : ScriptableSkill {
		float duration;
		float dmgBoost;

		public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
			dmgBoost = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
		}
		protected override bool ActivateInternal(Vector3?pos) {
			// dmgBoost is a fraction of the owner's Attack at cast time, so 0.5 with an attack of
			// 40 gives a boost of 20. The value is fixed when the boost is built.
			MoverOwner.Controller.HandleEntityBoost(
				new EntityBoost(dmgBoost * MoverOwner.Attack, true,BoostType.Empower, 
				duration, Owner, this));
			return true;
		}
	} 
}
