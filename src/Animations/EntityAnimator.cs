/*
 * Gives entity animators access to their parent EntitySkin, found in Awake, and uses its VFX
 * settings to start, clear or fade every weapon trail. FadeOutTrail fades each trail over the
 * given time and then clears them through a coroutine that waits that long.
 */
using System.Collections;
using UnityEngine;

namespace Animations
{
    public class EntityAnimator : GenericAnimator
    {
        /// <summary>
        /// Reference to the EntitySkin associated to this animator.
        /// </summary>
        protected EntitySkin entitySkin;

        /// <summary>
        /// Trails restart at the skin's configured trail time with a 0.15 s ramp.
        /// </summary>
        public void StartWeaponTrail()
        {
            //Weapon trail
            foreach (var t in entitySkin.vfxSettings.weaponTrails)
            {
                t.SetTime(entitySkin.vfxSettings.weaponTrailTime, 0, 0.5f);
                t.StartTrail(0.15f, 0.15f);
            }
        }

        public void StopWeaponTrail()
        {
            //Weapon trail
            foreach (var t in entitySkin.vfxSettings.weaponTrails)
            {
                t.ClearTrail();
            }
        }

        public void FadeOutTrail(float time)
        {
            //Weapon trail
            foreach (var t in entitySkin.vfxSettings.weaponTrails)
            {
                t.FadeOut(time);
            }

            // Clearing waits the same time as the fade, so the trails vanish only after they have
            // faded.
            StartCoroutine(StopWeaponTrailCoroutine(time));
        }

        public IEnumerator StopWeaponTrailCoroutine(float time)
        {
            yield return new WaitForSeconds(time);
            StopWeaponTrail();
        }

        protected override void Awake()
        {
            base.Awake();

            entitySkin = GetComponentInParent<EntitySkin>();
        }
    }
}
