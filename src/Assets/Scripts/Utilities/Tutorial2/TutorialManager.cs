/*
 * Runs the tutorial as a chain of coroutines over stages whose order comes from flow. LoadFrom
 * builds the stage dictionary and flow, which Run and the index helpers need first. Run starts at
 * the user's stored stage. A normal stage runs first and then asks the backend to store the next
 * stage, while a skippable stage has the backend advanced before it runs. After each successful
 * backend update, the stored stage is read again to start the next stage or to raise
 * onTutorialDone. Run also starts a coroutine that picks background music once the game setup
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.Enums;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    public class TutorialManager : PersistentSingleton<TutorialManager>
    {
        #region Public Fields

        /// <summary>
        /// Path pieces under which tutorial assets are kept.
        /// </summary>
        public static readonly string TutorialAssetRootPath = "Assets/Resources/";
        public static readonly string TutorialAssetFolderName = "Tutorial";
        public static readonly string TutorialAssetScriptsFolderName = "Scripts";

        /// <summary>
        /// Asset read by LoadData, hidden in the Inspector.
        /// </summary>
        [HideInInspector]
        public TutorialData tutorialData;

        /// <summary>
        /// Raised by OnTutorialDone, either when the chain reaches the end of flow or after the
        /// backend is forced to Finish.
        /// </summary>
        public event System.Action onTutorialDone;

        #endregion

        #region Public properties

        /// <summary>
        /// Both are set by TutorialStage.Run just before its tasks start, so Previous holds the
        /// stage that ran before the current one.
        /// </summary>
        public TutorialStage PreviousTutorialStage { get; internal set; }
        public TutorialStage CurrentTutorialStage { get; internal set; }

        public bool IsInTutorial { get; set; }

        public bool IsTutorialInit { get; set; }

        /// <summary>
        /// Set by StopTutorial. TutorialStage.Run and RunTask check it and exit without calling
        /// their done callbacks, which halts the chain.
        /// </summary>
        public bool IsTutorialStopped { get; set; }

        /// <summary>
        /// Counts flow entries, so LoadFrom must have run first.
        /// </summary>
        public int TutorialStagesCount
        {
            get { return flow.Count; }
        }

        public bool IsInFirstTutorialBattle
        {
            get { return isInFirstTutorialBattle; }
            set { isInFirstTutorialBattle = value; }
        }

        public bool IsShowingHowCardsInBattleWorks
        {
            get { return isShowingHowCardsInBattleWorks; }
            set { isShowingHowCardsInBattleWorks = value; }
        }

        #endregion

        #region Private Fields

        private bool isDataLoaded;

        /// <summary>
        /// Keyed by stage type and filled by LoadFrom. A duplicate stageType there makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<TutorialStageType, TutorialStage> tutorialStages = new Dictionary<TutorialStageType, TutorialStage>();

        private bool isInFirstTutorialBattle;

        private bool isShowingHowCardsInBattleWorks;

        /// <summary>
        /// Guards Run, so a call made while this is set starts nothing.
        /// </summary>
        private bool isRunning;

        // flow of tutorial (contains all stages in right order)
        List<TutorialStageType> flow;

        #endregion

        #region Public Methods

        public static void Log(string message)
        {
            Debug.Log(LogStringFormat(message));
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(LogStringFormat(message));
        }

        public static void LogError(string message)
        {
            Debug.LogError(LogStringFormat(message));
        }

        /// <summary>
        /// Stages are cleared before the null check, so null data leaves no stages but keeps the
        /// previous flow.
        /// </summary>
        public void LoadFrom(TutorialData data)
        {
            tutorialStages.Clear();

            if (data != null)
            {
                // Copied, so the running order does not follow later edits to data.flow.
                flow = new List<TutorialStageType>(data.flow);
                int tutorialStageCount = data.stageData.Count;

                for (int i = 0; i < tutorialStageCount; i++)
                {
                    // Each stage is keyed by the type read from its own data, not by its position
                    // in flow.
                    var tutorialStage = new TutorialStage().LoadFrom(data.stageData[i]);
                    tutorialStages.Add(tutorialStage.stageType, tutorialStage);
                }

                Log("Tutorial loaded from data: " + data.name);
            }
            else
            {
                LogError("Tutorial data is null");
            }
        }

        /// <summary>
        /// get index of the user's current stage in flow, -1 if it doesn't exist
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int GetIndexOfStage(TutorialStageType type)
        {
            // Looks up User.LocalUser.TutorialStage, the stage stored for the user, in flow.
            // Returns -1 and logs an error when it is absent.
            var result = flow.IndexOf(User.LocalUser.TutorialStage);

            if (result == -1)
            {
                this.LogError("User's current stage:{0} does not exist in flow:{1}", User.LocalUser.TutorialStage, JsonConvert.SerializeObject(flow));
            }

            return result;
        }

        TutorialStageType GetValidStageType(int index)
        {
            // Out-of-range indexes fall back to Finish, for example flow.Count, which is the index
            // just after the last stage.
            if (index >= 0 && index < flow.Count)
            {
                return flow[index];
            }
            else
            {
                this.LogError("Invalid index:{0}, flow.Count:{1}, return TutorialStageType.Finish", index, flow.Count);
                return Core.Enums.TutorialStageType.Finish;
            }
        }

        public void Run()
        {
            // Only the first call starts the stage chain and the audio coroutine. Later calls
            // return while isRunning is set.
            if (isRunning)
            {
                return;
            }
            else
            {
                isRunning = true;
            }

            StartCoroutine(RunTutorialStage(User.LocalUser.TutorialStage, OnTutorialStageDone));
            StartCoroutine(ForceBackgroundPlayCoroutine());
        }

        public bool SkipTutorial()
        {
            // Always refuses and returns false.
            Log("Tutorial can't be skipped on PRODUCTION");
            return false;
        }

        public bool IsTutorialPassed()
        {
            if (User.LocalUser.TutorialFinished)
            {
                return true;
            }

            // Compares the stage's enum value with the flow length. For example, with 8 stages in
            // flow, a stored stage whose value is 8 or more counts as passed.
            return (int)User.LocalUser.TutorialStage >= TutorialStagesCount;
        }

        public void StopTutorial()
        {
            LogWarning("Tutorial stopped on demand");

            // The flag is set first so the running stage stops at its next check. The calls below
            // then clear the dialog, blend, focus, spotlight and all three pointer types.
            IsTutorialStopped = true;
            TutorialDecorator.instance.HideTutor3DDialog();
            TutorialDecorator.instance.Blend(BlendType.RaycastBlockAndVisibility, false, false, false);
            TutorialDecorator.instance.GUIFocusOff();
            TutorialDecorator.instance.WorldFocusOff();
            TutorialDecorator.instance.GUISpotlightWorldOff(true);
            TutorialDecorator.instance.DettachPointer(GUIPointerType.Finger);
            TutorialDecorator.instance.DettachPointer(GUIPointerType.Arrow);
            TutorialDecorator.instance.DettachPointer(GUIPointerType.Circle);

            isDataLoaded = false;
        }

        #endregion

        #region Static Private Methods

        private static string LogStringFormat(string message)
        {
            // Wraps the message in a Unity rich-text colour tag with a [Tutorial] prefix.
            return string.Format("{0}[Tutorial] {1}</color>",
                "<color=#00F835F3>",
                message);
        }

        #endregion

        #region Private Methods

        protected override void Awake()
        {
            // Base singleton setup runs first. Tutorial GUI objects are loaded only if the
            // GUICommon singleton exists.
            base.Awake();

            // load Tutorial GUI assets into memory
            if (PersistentSingleton<GUICommon>.instance)
            {
                PersistentSingleton<GUICommon>.instance.LoadTutorialObjects();
            }
        }

        private IEnumerator RunTutorialStage(TutorialStageType currentStageType, System.Action<TutorialStageType> onTutorialStageDone)
        {
            Log("TutorialManager:RunTutorialStage currentStage=" + currentStageType);

            // means something went wrong

            bool success = false;

            int indexOfCurrentStage = GetIndexOfStage(currentStageType); // Finish if not found

            // If the stored stage is missing from flow, the backend is moved straight to Finish
            // and, on success, the tutorial is reported done.
            if (indexOfCurrentStage == -1)
            {
                BackendServices.instance.SetTutorialStage(
                    TutorialStageType.Finish,
                    () =>
                    {
                        UnityEngine.Debug.LogError("Tutorial ended by force - succeeded");
                        OnTutorialDone();
                    },
                    () =>
                    {
                        UnityEngine.Debug.LogError("Tutorial ended by force - failed");
                    });

                yield break;
            }

            TutorialStage stage = tutorialStages[flow[indexOfCurrentStage]];

            // A skippable stage advances the backend to the next stage before running, so leaving
            // it unfinished does not repeat it. The stage itself runs only after the backend
            // confirms.
            if (stage.IsSkipable)
            {
                TutorialStageType nextStage = GetValidStageType(indexOfCurrentStage + 1);

                BackendServices.instance.SetTutorialStage(nextStage,
                    () =>
                    {
                        StartCoroutine(OnSkipableStageInitSuccess(currentStageType, onTutorialStageDone));
                    },
                    OnIncreaseTutorialStageFailed);
            }
            else
            {
                // Waits for the whole stage. Its callback fires only after every task succeeds, so
                // success stays false when a task fails or the tutorial is stopped, and the chain
                // ends here.
                yield return stage.Run(() =>
                {
                    success = true;
                });

                if (success)
                {
                    onTutorialStageDone.Invoke(currentStageType);
                }
                else
                {
                    LogError("Tutorial Manager: Tutorial stage=" + currentStageType + " failed");
                }
            }
        }

        private IEnumerator OnSkipableStageInitSuccess(TutorialStageType stageType,
            System.Action<TutorialStageType> onTutorialStageDone)
        {
            Log("TutorialManager:RunTutorialSkipableStage currentStage=" + stageType);

            // means something went wrong
            var currentStage = tutorialStages[stageType];
            bool success = false;
            // Same success handling as the normal path in RunTutorialStage.
            yield return currentStage.Run(() =>
            {
                success = true;
            });

            if (success)
            {
                onTutorialStageDone.Invoke(stageType);
            }
            else
            {
                LogError("Tutorial Manager: Tutorial stage=" + stageType + " failed");
            }
        }

        private void OnTutorialStageDone(TutorialStageType currentStageDone)
        {
            // check of stage was skipable then we are done
            TutorialStage stageDone = tutorialStages[currentStageDone];

            // if this is skipable stage then notification of success is not neccessary 
            if (stageDone.IsSkipable)
            {
                // The backend was already advanced before this stage ran, so the next stage is
                // picked directly.
                OnIncreaseTutorialStageSucceed();
            }
            else
            {
                // GetNext stageID from flow and set it as currentSTageID
                int indexOfCurrentStage = GetIndexOfStage(currentStageDone);
                // Next position in flow. Past the end, GetValidStageType yields Finish.
                indexOfCurrentStage++; // get next stage
                                       // increase stage

                BackendServices.instance.SetTutorialStage(GetValidStageType(indexOfCurrentStage), OnIncreaseTutorialStageSucceed, OnIncreaseTutorialStageFailed);
            }
        }

        private void OnIncreaseTutorialStageSucceed()
        {
            Log("(if task is not skipable) BackendServices: Increasing tutorial stage succeed");

            // Re-reads the user's stored stage after the backend call instead of using the stage
            // just finished.
            int current = GetIndexOfStage(User.LocalUser.TutorialStage);

            // With flow [A, B, C], finishing A stores B (index 1), which is then run. Finishing B
            // stores C (index 2, equal to Count - 1) and ends the tutorial, so the last flow entry
            // is never run as a stage. A stored stage missing from flow gives -1 and goes on to
            // RunTutorialStage, which forces Finish.
            if (current >= flow.Count - 1)
            {
                OnTutorialDone();
            }
            else
            {
                StartCoroutine(RunTutorialStage(User.LocalUser.TutorialStage, OnTutorialStageDone));

                AnalyticsManager.SendTutorialProgressChange(User.LocalUser.TutorialStage, TutorialStepType.Start, true, false);
            }
        }

        private void OnIncreaseTutorialStageFailed()
        {
            // Only logs and reports to analytics. Nothing here retries, so the chain stops.
            LogError("BackendServices: Increasing tutorial stage failed");

            AnalyticsManager.SendTutorialStageIncreaseError(User.LocalUser.TutorialStage);
        }

        private void OnTutorialDone()
        {
            // Analytics is sent before the listeners run.
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.Finish, TutorialStepType.Finish, true, true);
            if (onTutorialDone != null)
            {
                onTutorialDone.Invoke();
            }

            Log("Tutorial Manager: All tutorial stages has been completed");
        }

        private void LoadData()
        {
            // Without assigned data nothing loads and isDataLoaded stays false.
            if (tutorialData == null)
            {
                LogError("tutorialData is null");
                return;
            }

            LoadFrom(tutorialData); // load, create runtime data

            isDataLoaded = true;
        }

        // workarround
        IEnumerator ForceBackgroundPlayCoroutine()
        {
            // Waits at least one second, then polls once a second until GameManager has a
            // GameSetup.
            do
            {
                yield return new WaitForSeconds(1f);
            } while (GameManager.instance.GameSetup == null);

            // Build mode plays the menu music; anything else plays the battle music.
            if (GameManager.instance.GameSetup.isBuildMode)
            {
                GlobalAudioContainer.instance.PlayBackground(GlobalAudioContainer.instance.menuAudio);
            }
            else
            {
                GlobalAudioContainer.instance.PlayBackground(GlobalAudioContainer.instance.battleAudio);
            }
        }

        #endregion
    }

}
