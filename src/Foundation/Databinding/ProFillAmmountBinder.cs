/*
 * Sets the fill amount of the sibling ProImage from a bound float property.
 */
using UnityEngine;
using System;
using UIPro;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/ProFillAmmountBinder")]
    [RequireComponent(typeof(ProImage))]
    public class ProFillAmmountBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo FillValueBinding = new BindingInfo() { BindingName = "FillValue", Filters = BindingFilter.Properties, FilterTypes = new Type[] { typeof(float) } };

        protected bool IsInit = false;

        protected ProImage Target;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            // Init runs once, whether from Awake or from an outside call.
            if (IsInit)
                return;

            IsInit = true;
            Target = GetComponent<ProImage>();
            FillValueBinding.Action = (arg) => UpdateFill(arg);
        }

        private void UpdateFill(object arg)
        {
            // Unity's null check skips the update when the image is missing or destroyed.
            if (Target)
            {
                // The bound value must be a float, because the cast throws on any other type.
                Target.fillAmount = (float)arg;
            }
        }
    }
}
