/*
 * Drives boss weapon effects: glow start and stop play named states on an optional weapon VFX
 * animator and then start or clear the weapon trails, while every animation state change puts that
 * VFX animator back into its idle glow.
 */
namespace Animations
{
    public class BossAnimator : EntityAnimator
    {
        protected override void Awake()
        {
            base.Awake();

            // Subscribing after base.Awake matters because the base fills entitySkin; OnDestroy
            // removes this same handler.
            entitySkin.animSettings.animator.onStateChanged += OnStateChanged;
        }

        protected void OnStartWeaponGlow()
        {
            //Weapon glow
            if (entitySkin.animSettings.weaponAttackVFXAnimator)
            {
                entitySkin.animSettings.weaponAttackVFXAnimator.Play("StartGlow");
            }

            StartWeaponTrail();
        }

        protected void OnStopWeaponGlow()
        {
            //Weapon glow
            if (entitySkin.animSettings.weaponAttackVFXAnimator)
            {
                entitySkin.animSettings.weaponAttackVFXAnimator.Play("StopGlow");
            }

            StopWeaponTrail();
        }

        private void OnDestroy()
        {
            entitySkin.animSettings.animator.onStateChanged -= OnStateChanged;
        }

        private void OnStateChanged(AnimState prev, AnimState next)
        {
            if (entitySkin.animSettings.weaponAttackVFXAnimator)
            {
                entitySkin.animSettings.weaponAttackVFXAnimator.Play("IdleGlow");
            }
        }
    }
}
