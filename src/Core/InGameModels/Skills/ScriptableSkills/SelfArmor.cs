/*
 * Gives the owning mover an armor boost for a set duration, with both values read in Init from the
 * scriptable values for the current level.
 */
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels.Skills;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills {
    public class SelfArmor : ScriptableSkill {
		float armor;
		float duration;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			armor = CalcStr(GetScriptableVal(SkillInputType.BoostStrength), Level - 1);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
        }
		protected override bool ActivateInternal(Vector3? pos) {
			// The boost is applied through the owner's controller. No position is used, so any
			// cast point is ignored.
			MoverOwner.Controller.HandleEntityBoost(new EntityBoost(armor,true,BoostType.Armor,duration,Owner,this,"SelfArmor",-1,1));
			return true;
		}
	}
}
