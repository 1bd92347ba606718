/*
 * Restarts the GameObject's Animation from the beginning each time the bound bool becomes true.
 */
using UnityEngine;
using System;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/PlayAnimationBinder")]
    public class PlayAnimationBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo AnimationBindingInfo = new BindingInfo() { BindingName = "IsHit", Filters = BindingFilter.Properties, FilterTypes = new Type[] { typeof(bool) } };

        protected Animation Anim;

        private void Awake()
        {
            Init();
        }

        public override void Init()
        {

            Anim = GetComponent<Animation>();
            
            // Init has no guard, so each call reassigns the action.
            AnimationBindingInfo.Action = (arg) => UpdatePosition(arg);
        }

        private void UpdatePosition(object arg)
        {
            // False values are ignored, so the animation is not stopped when the flag clears.
            if((bool)arg)
            {
                // Rewinding first makes Play start from the first frame even if the clip is
                // already playing.
                Anim.Rewind();
                Anim.Play();
            }
        }
    }
}
