/*
 * Reports a tutorial stage and step pair to AnalyticsManager, writes the same pair to the tutorial
 * log and completes immediately.
 */
using System;
using System.Collections;
using Core.Enums;
using Core.InitData;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SendStepInfoToAnalytics : Task
    {
        public TutorialStageType tutorialStage;
        public TutorialStepType tutorialStep;
        public SendStepInfoToAnalytics(TutorialStageType tutorialStage, TutorialStepType tutorialStep)
        {
            this.tutorialStage = tutorialStage;
            this.tutorialStep = tutorialStep;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // The two trailing boolean arguments are fixed, so every step sent by this task uses
            // the same values.
            AnalyticsManager.SendTutorialProgressChange(tutorialStage, tutorialStep, false, true);
            // The log text reads "Analytics send: <stage> - <step>", using the enum names.
            TutorialManager.Log($"Analytics send: {tutorialStage} - {tutorialStep}");
            onTaskDone?.Invoke();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
