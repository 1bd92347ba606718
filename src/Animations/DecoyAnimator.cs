/*
 * Plays the HandleHit trigger on a decoy when its parent Entity takes more than 3 total damage or
 * gets a heal below -3; smaller amounts play nothing.
 */
using UnityEngine;
using Assets.Scripts.InGameModels;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.Enums;
using Core.InGameControllers;
using Core.Delegates;

namespace Animations
{
    public class DecoyAnimator : EntityAnimator
    {
        private Entity entity;

        private void Start()
        {	
            // Looked up in Start, after Awake has set Trans; OnDestroy unsubscribes only when an
            // entity was found here.
            entity = Trans.GetComponentInParent<Entity>();
            if (entity)
            {
                entity.onHandleHit += OnHandleHit;
                entity.onHandleHeal += OnHandleHeal;
            }
        }

        private void OnDestroy()
        {
            if (entity)
            {
                entity.onHandleHit -= OnHandleHit;
                entity.onHandleHeal -= OnHandleHeal;
            }
        }

        private void OnHandleHit(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float totalDmg, Skill skill, HitAttribute attribute)
        {
            if (totalDmg > 3)
            {
                SetTrigger(AnimationTrigger.HandleHit);
                return;
            }
        }

        private void OnHandleHeal(SkillOwner supporter, Entity victim, float heal, Skill skill)
        {
            // A negative heal counts like damage here: heal -5 plays HandleHit, heal -2 does not.
            if (heal < -3)
            {
                SetTrigger(AnimationTrigger.HandleHit);
                return;
            }
        }

    }
}
