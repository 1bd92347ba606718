/*
 * Creates a skill from its code. An unknown code is logged and returns null, and category None
 * returns null silently. Otherwise a prefab instance is parented under the owner's transform and
 * initialised.
 */
using Core.Enums;
using Core.InGameModels.Skills;
using Core.InitData;
using Core.Settings;
using UnityEngine;

namespace Core.Factory
{
    public class SkillFactory : StaticSingleton<SkillFactory>
    {
        public const string skillsDir = "Skills/";

        public SkillFactory()
        {
        }

        public Skill Create(SkillOwner owner, string skillCode, int level, int ownerListId)
        {
            var skillInitData = PersistentSingleton<InitDataManager>.instance.GetSkillData(skillCode, true);
            if (skillInitData == null)
            {
                Debug.LogError("Unkown skill code name " + skillCode);
                return null;
            }

            if (skillInitData.category == SkillCategory.None)
            {
                return null;
            }

            Skill skill = AssetPool.LoadPrefabInstance<Skill>(skillInitData.packageName, Vector3.zero, Quaternion.identity);
            skill.transform.parent = owner.Trans;
            
            // A level of 0 becomes 1; other values pass through unchanged.
            if( level == 0 ) level = 1;

            skill.Init(owner, skillCode, level, ownerListId);

            return skill;
        }
    }
}
