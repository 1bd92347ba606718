/*
 * Drives one float property of the Image's material from a bound float. It can optionally be gated
 * by a bound bool flag.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Foundation.Databinding
{
    [AddComponentMenu("Foundation/Databinding/MaterialBinder")]
    [RequireComponent(typeof(Image))]
    public class MaterialBinder : BindingBase
    {
        /// <summary>
        /// When set, updates wait for the first flag value. After that the bound value shows only
        /// while the flag is true, and the material's original value shows otherwise.
        /// </summary>
        public bool flagDependent = false;

        [HideInInspector]
        public BindingInfo FlagBinding = new BindingInfo() { Filters = BindingFilter.Properties, FilterTypes = new Type[] { typeof(bool) }, BindingName = "Flag" };

        [HideInInspector]
        public BindingInfo ValueBinding = new BindingInfo() { Filters = BindingFilter.Properties, FilterTypes = new Type[] { typeof(float) }, BindingName = "Value" };

        public string propertyName = "_Progress";

        protected bool IsInit = false;

        protected Material material = null;

        protected bool currentFlag = false;

        protected bool currentFlagInit = false;

        protected float currentValue = 0f;

        protected float defaultValue = 0f;

        protected virtual void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (IsInit)
                return;

            IsInit = true;

            // Setup happens only in play mode, so editor use never replaces the Image's material
            // and never wires the actions.
            if (Application.isPlaying)
            {
                // Instance of materials
                Image img = GetComponent<Image>();
                // Copies the material so SetFloat changes only this Image, not every user of the
                // shared asset.
                material = new Material(img.material);
                img.material = material;

                // Stores the material's starting value as the fallback used when a flag-dependent
                // binder's flag is false.
                currentValue = defaultValue = material.GetFloat(propertyName);

                FlagBinding.Action = (arg) => UpdateFlag(arg);
                ValueBinding.Action = (arg) => UpdateValue(arg);
            }
        }

        private void UpdateFlag(object arg)
        {
            currentFlag = (bool)arg;
            currentFlagInit = true;
            UpdateState();
        }

        private void UpdateValue(object arg)
        {
            currentValue = (float)arg;
            UpdateState();
        }

        protected virtual bool UpdateStateReady()
        {
            if (flagDependent && !currentFlagInit)
            {
                return false;
            }
            return true;
        }

        protected virtual bool UpdateStateFlag()
        {
            return currentFlag;
        }

        /// <summary>
        /// With flagDependent, a default of 0 and a value of 0.7, a false flag writes 0 and a true
        /// flag writes 0.7. Without flagDependent, 0.7 is written whatever the flag is.
        /// </summary>
        protected virtual void UpdateState()
        {
            if (!UpdateStateReady())
                return;

            bool flag = UpdateStateFlag();

            float val;
            if (flagDependent)
                val = flag ? currentValue : defaultValue;
            else
                val = currentValue;

            material.SetFloat(propertyName, val);
        }
    }
}
