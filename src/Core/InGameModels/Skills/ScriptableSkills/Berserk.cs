/*
 * Adds a damage-amplification boost while the owner is alive and its life fraction is below the
 * threshold, and removes it once life rises back above. The threshold and the bonus come from
 * MoverInitData, not from skill values. Subscriptions are made in Init only for mover owners and
 * are removed in OnDestroy.
 */
using Core.Enums;
using Core.InGameModels.Statistics;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class Berserk : ScriptableSkill
    {
        private float hpThreshold;
        private float bonusDmgProcent;

        private EntityBoost currentBoost;

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);
            if (MoverOwner != null)
            {
                MoverOwner.onLostLifeChanged += OnEntityLostLifeChanged;
                MoverOwner.onStateChanged += OnEntityStateChanged;
            }
        }

        private void OnEntityStateChanged(Entity target, EntityState old, EntityState current)
        {
            if (current == EntityState.Dead)
            {
                // On death only the reference is dropped, so the next low-life event after revival
                // creates a fresh boost.
                currentBoost = null;
            }
        }

        private void OnEntityLostLifeChanged(Entity entity, float lostLife)
        {
            // The check runs on every change in lost life. For example, with a threshold of 0.3, a
            // LifeProgress of 0.25 with Life 40 adds the boost once, and rising to 0.5 removes it.
            // Life at or above 1 excludes a dying owner.
            if (entity.LifeProgress < MoverOwner.MoverInitData.berserkHpThreshold && entity.Life >= 1)
            {
                // At most one berserk boost exists at a time.
                if (currentBoost == null)
                {
                    currentBoost = new EntityBoost(MoverOwner.MoverInitData.berserkBonusDamageProcent, true,
                        BoostType.DamageAmplification, float.PositiveInfinity, Owner, this,
                        "Berserk", PrecomputedHashCode);
                    EntityOwner.AddEntityBoost(currentBoost);
                }
            }
            else if (currentBoost != null)
            {
                EntityOwner.RemoveEntityBoost(currentBoost);
                currentBoost = null;
            }
        }

        public void OnDestroy()
        {
            if (MoverOwner != null)
            {
                MoverOwner.onLostLifeChanged -= OnEntityLostLifeChanged;
                MoverOwner.onStateChanged -= OnEntityStateChanged;
            }
        }
    }
}
