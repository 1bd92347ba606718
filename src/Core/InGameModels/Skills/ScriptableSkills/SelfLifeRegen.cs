/*
 * Heals the owning mover by spreading a level-based heal amount over a duration as a life
 * regeneration boost.
 */
using Core.Enums;
using Core.InGameModels.Statistics;
using UnityEngine;
using System.Collections.Generic;

namespace Core.InGameModels.Skills.ScriptableSkills {
    public class SelfLifeRegen : ScriptableSkill {
		float heal;
		float duration;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId) {
			base.Init(owner, skillCodeName, level, ownerListSkillId);
			heal = CalcStr(GetScriptableVal(SkillInputType.Heal), Level - 1);
			duration = CalcStr(GetScriptableVal(SkillInputType.WorkTime), Level - 1);
        }
		public override bool ShouldBeUsedByAI(List<Entity> myMovers, List<Entity> enemyEntities, out Vector3? position) {
			position = null;
			// The AI casts it only once lost life exceeds three quarters of the heal, so a heal of
			// 100 needs more than 75 life lost.
			if (this.EntityOwner.LostLife > heal * 0.75f && this.CanBeCasted)
				return true;
			return false;
		}
		protected override bool ActivateInternal(Vector3?pos) {
			// The boost value is the heal divided by the duration: a heal of 100 over a duration
			// of 5 gives 20.
			MoverOwner.Controller.HandleEntityBoost(new EntityBoost(heal / duration,true,BoostType.LifeRegen,duration,Owner,this,"SelfLifeRegen",-1,1));
			return true;

		}
	}
}
