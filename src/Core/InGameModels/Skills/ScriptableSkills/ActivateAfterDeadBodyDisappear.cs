/*
 * Activates the skill at the owner's position once its body has fully disappeared. It subscribes
 * in Init and unsubscribes in OnDestroy, so the owner must be an entity.
 */
using Core.Delegates;
using UnityEngine;
namespace Core.InGameModels.Skills.ScriptableSkills
{
    public abstract class ActivateAfterDeadBodyDisappear : ScriptableSkill
    {
        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            EntityOwner.onCompletlyDisappear += OnCompletlyDisappear;
        }


        void OnCompletlyDisappear(Entity entity)
        {
            Activate(entity.Position);
        }

        protected virtual void OnDestroy()
        {
            if (EntityOwner)
            {
                EntityOwner.onCompletlyDisappear -= OnCompletlyDisappear;
            }
        }
    }
}
