/*
 * Waits for a UI RectTransform that matches both a short name and a full hierarchy name. It
 * records that element as the current stage's focused element, then has the tutorial decorator
 * focus the GUI on it.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class FocusOnUI : Task
    {
        public string fullName;
        public string shortName;
        public bool showArrow;
        public GUIArrowDetails arrowTransformDetails;
    
        public FocusOnUI(string shortName, string fullName, bool showArrow = false,GUIArrowDetails arrowTransformDetails = null)
        {
            this.shortName = shortName;
            this.fullName = fullName;
            this.showArrow = showArrow;
            this.arrowTransformDetails = arrowTransformDetails;
        }

        /// <summary>
        /// Both tests must pass, and string Equals compares ordinally and case-sensitively, so a
        /// misspelled or null name never matches.
        /// </summary>
        bool Selector(RectTransform e) 
        {
          if(e.transform.name.Equals(shortName) && e.transform.FullHierachyName().Equals(fullName))
                return true;
            return false;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            RectTransform rectTransform = TaskHelpClass.GetActiveRectTransform(Selector);
            WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.2f);
            // Polls every 0.2 s of real time with no limit, so the task does not finish until a
            // matching element appears.
            while (rectTransform == null)
            {
                yield return wait;
                rectTransform = TaskHelpClass.GetActiveRectTransform(Selector);
            }

            // The stage may be null; in that case only the decorator focus below happens.
            if (PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage != null)
                 PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedUIElement = rectTransform.gameObject;

            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(rectTransform);

            onTaskDone?.Invoke();
        }

        public string ToJson() => JsonConvert.SerializeObject(this);
    }
}
