/*
 * Decides whether a summon skill should be used. It answers yes only when at least five seconds
 * have passed since the skill's last activation and the target categories overlap those its
 * summoned entities attack first.
 */
using Core.InGameModels.Skills;
using Core.Enums;
using UnityEngine;

public class SummonSkillUsage
{
    private const float SUMMON_SKILL_USAGE_INTERVAL = 5.0f;
    public readonly ScriptableSkill skill;
    private readonly EntityCategory spawnedEntityPrioritizedAttackCategories;

    public SummonSkillUsage(ScriptableSkill s, EntityCategory cats)
    {
        this.skill = s;
        this.spawnedEntityPrioritizedAttackCategories = cats;
    }

    public bool ShouldBeUsed(EntityCategory targetCategories)
    {
        if (this.skill.LastActivationTime + SUMMON_SKILL_USAGE_INTERVAL < Time.time)
        {
            return EntityCategoryHelper.Intersects(targetCategories, this.spawnedEntityPrioritizedAttackCategories);
        }
        else
        {
            return false;
        }
    }
}
