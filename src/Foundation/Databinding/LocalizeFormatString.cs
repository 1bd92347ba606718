/*
 * Keeps the sibling TextBinder's format string in step with the current language. It applies the
 * string looked up from File and Key once on Awake, then again on every language change until it
 * is destroyed.
 */
using UnityEngine;

namespace Foundation.Databinding
{
    [RequireComponent(typeof(TextBinder))]
    [AddComponentMenu("Foundation/Databinding/LocalizeFormatString")]
    public class LocalizeFormatString : MonoBehaviour
    {
        [HideInInspector]
        public string File;

        [HideInInspector]
        public string Key;

        protected string Fallback;

        [HideInInspector]
        public string Value;

        void Awake()
        {
            // Applies the current translation before subscribing, so the text is right even if no
            // language change ever fires.
            OnLocalization(LocalizationService.Instance);
            LocalizationService.OnLanguageChanged += OnLocalization;
        }

        void OnDestroy()
        {
            LocalizationService.OnLanguageChanged -= OnLocalization;
        }

        void OnLocalization(LocalizationService localization)
        {
            // Does nothing when the service has no instance.
            if (localization == null)
            {
                return;
            }

            TextBinder binder = GetComponent<TextBinder>();

            string formatString = localization.GetFromFile(File, Key);

            binder.FormatString = formatString;

            // Refreshes the binder so the new format string is applied to the displayed text
            // straight away.
            binder.OnBindingRefresh();
        }
    }
}
