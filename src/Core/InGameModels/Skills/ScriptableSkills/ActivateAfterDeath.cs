/*
 * Activates the skill at the owner's position when its state changes to Dead. It subscribes in
 * Init and unsubscribes in OnDestroy; other state changes are ignored.
 */
using UnityEngine;
using Core.Enums;
using Core.Factory;
using Core.Delegates;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public abstract class ActivateAfterDeath : ScriptableSkill
    {
        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);

            EntityOwner.onStateChanged += OnEntityStateChanged;
        }


        private void OnEntityStateChanged(Entity target, EntityState old, EntityState current)
        {
            if (current == EntityState.Dead)
            {
                Activate(target.Position);
            }
        }

        protected virtual void OnDestroy()
        {
            if (EntityOwner)
            {
                EntityOwner.onStateChanged -= OnEntityStateChanged;
            }
        }
    }
}
