/*
 * Drives one tutorial event through its stages: NotStarted, then Started by TryRun and Run, then
 * MilestoneAchieved and Finished, or the terminal Skipped and Error. Each later stage change is
 * set locally first and then sent to BackendServices, with analytics sent only on backend success.
 * The class is not a component, so every coroutine runs on the FTUEEventsManager. That manager's
 * CanTriggerEvents is cleared while an event runs and restored by Finish or EmergencyStop. For
 * skipable events, a watchdog counts pointer releases and, past the limit, marks the event as
 * Error, which stops it and resets the tutorial overlays.
 */
using Core.Enums;
using Core.InitData;
using System;
using UnityEngine;
using Assets.Scripts.Utilities.Tutorial2;

public class FTUEEvent
{
    /// <summary>
    /// Static, so it fires for every instance; Finish raises it on backend success, on backend
    /// failure and on a missing milestone alike.
    /// </summary>
    public static event Action<FTUEEventType> onEventFinished;

    /// <summary>
    /// The check is a strict greater-than, so the eighth counted pointer release trips the error.
    /// </summary>
    protected const int wrongInputsCount = 7;

    protected int currentWrongInputsCount;
    protected FTUEEventType type;
    protected FTUEData dbData;
    protected FTUEInitData initData;
    /// <summary>
    /// Assigned by derived code; ResetToDefault stops it when it is set.
    /// </summary>
    protected Coroutine checkForAnyPopup;
    /// <summary>
    /// When false, ShowRewardPopup skips the paused tutor dialog and goes straight to the popup.
    /// </summary>
    protected bool showShopkeeperAtRewardPopup = true;

    private GUICommonFTUERewardPopup ftueRewardPopup;
    /// <summary>
    /// Backend answer for the milestone: null until one arrives (Run resets it to null), then true
    /// on success or false on failure.
    /// </summary>
    private bool? isMilestoneAchievedAtDB;
    private Coroutine runCoroutine;
    private bool isCheckingForWrongInputs;
    private bool isCheckingForWrongInputsPaused;
    private Coroutine checkForWrongInputsCoroutine;

    public FTUEEvent(FTUEEventType type)
    {
        this.type = type;
        DBData = new FTUEData();
        DBData.eventStageType = FTUEEventStageType.NotStarted;
        isCheckingForWrongInputs = false;
    }

    public FTUEEventType Type
    {
        get
        {
            return type;
        }
    }

    public FTUEData DBData
    {
        get
        {
            return dbData;
        }
        set
        {
            dbData = value;
        }
    }

    public bool IsDone
    {
        get
        {
            // Started and MilestoneAchieved are not done; only the three terminal stages count.
            return (dbData.eventStageType == FTUEEventStageType.Finished) || (dbData.eventStageType == FTUEEventStageType.Error) || (dbData.eventStageType == FTUEEventStageType.Skipped);
        }
    }

    public FTUEInitData InitData
    {
        get
        {
            return initData;
        }
        set
        {
            initData = value;
        }
    }

    private GUICommonFTUERewardPopup FTUERewardPopup
    {
        get
        {
            // Fetched from TutorialDecorator on first use and cached; a null result is fetched
            // again the next time.
            return ftueRewardPopup ?? (ftueRewardPopup = PersistentSingleton<TutorialDecorator>.instance.FTUERewardPopup);
        }
    }

    /// <summary>
    /// Only a NotStarted event with data runs. Triggering of further events is blocked here and
    /// re-enabled by Finish or EmergencyStop. Run is started on the manager so it can be stopped
    /// later.
    /// </summary>
    public bool TryRun()
    {
        if (dbData == null)
        {
            Debug.LogError("dbData is null for FTUE event: " + type);
            return false;
        }

        if (dbData.eventStageType != FTUEEventStageType.NotStarted)
        {
            Debug.LogError("You can run ONLY not started FTUE events. Current stage type: " + dbData.eventStageType);
            return false;
        }

        PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvents = false;
        runCoroutine = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(Run());
        return true;
    }

    /// <summary>
    /// The local stage changes before the backend replies; prevStage is captured so analytics can
    /// report the transition on success.
    /// </summary>
    public void AchieveMilestone(Action dbSuccessCallback = null, Action dbFailCallback = null)
    {
        Debug.Log("FTUE event MilestoneAchieved: " + type);

        var prevStage = dbData.eventStageType;
        dbData.eventStageType = FTUEEventStageType.MilestoneAchieved;
        PersistentSingleton<BackendServices>.instance.SetFTUEData(type, dbData, () =>
        {
            isMilestoneAchievedAtDB = true;
            if (dbSuccessCallback != null)
            {
                dbSuccessCallback();
            }

            AnalyticsManager.SendFTUEStateChange(type, dbData.eventStageType, prevStage);
        }, () =>
        {
            isMilestoneAchievedAtDB = false;
            if (dbFailCallback != null)
            {
                dbFailCallback();
            }
        });
    }

    public void Finish(bool waitForMilestoneAchieveAtDB, Action dbSuccessCallback = null, Action dbFailCallback = null)
    {
        Action finishFTUEAction = () =>
        {
            // With waiting off this runs straight away; with it on, only a true backend answer
            // proceeds. Example: if AchieveMilestone failed, the flag is false, so the else branch
            // logs and reports the finish without saving Finished.
            if (!waitForMilestoneAchieveAtDB || (isMilestoneAchievedAtDB.HasValue && isMilestoneAchievedAtDB.Value))
            {
                Debug.Log("FTUE event Finished: " + type);

                var prevStage = dbData.eventStageType;
                dbData.eventStageType = FTUEEventStageType.Finished;
                PersistentSingleton<BackendServices>.instance.SetFTUEData(type, dbData, () =>
                {
                    PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvents = true;
                    PersistentSingleton<InputManager>.instance.IsEscButtonBlocked = false;
                    if (dbSuccessCallback != null)
                    {
                        dbSuccessCallback();
                    }
                    if (onEventFinished != null)
                    {
                        onEventFinished(type);
                    }

                    AnalyticsManager.SendFTUEStateChange(type, dbData.eventStageType, prevStage);
                }, () =>
                {
                    // A backend failure still unblocks triggering and Esc and reports the event
                    // finished, but sends no analytics.
                    PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvents = true;
                    PersistentSingleton<InputManager>.instance.IsEscButtonBlocked = false;
                    if (dbFailCallback != null)
                    {
                        dbFailCallback();
                    }
                    if (onEventFinished != null)
                    {
                        onEventFinished(type);
                    }
                });
            }
            else
            {
                Debug.LogError("Milestone is not achieved at DB for that FTUE: " + ToString());
                PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvents = true;
                PersistentSingleton<InputManager>.instance.IsEscButtonBlocked = false;
                if (dbFailCallback != null)
                {
                    dbFailCallback();
                }
                if (onEventFinished != null)
                {
                    onEventFinished(type);
                }
            }
        };

        // This tests HasValue, not Value: a known false answer also runs the action now and lands
        // in its error branch. Only a pending answer is waited for.
        if (!waitForMilestoneAchieveAtDB || isMilestoneAchievedAtDB.HasValue)
        {
            finishFTUEAction();
        }
        else
        {
            PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(WaitUntilMilestoneAchieveAtDB(finishFTUEAction));
        }
    }

    public void MarkAsSkipped()
    {
        // Only unstarted events can be skipped; later stages are left as they are.
        if (dbData.eventStageType != FTUEEventStageType.NotStarted)
        {
            Debug.LogError("MarkAsSkipped can be done only on FTUE Event with stage 'NotStarted'. FTUE info: " + ToString());
            return;
        }

        Debug.Log("FTUE event marked as Skipped: " + type);

        var prevStage = dbData.eventStageType;
        dbData.eventStageType = FTUEEventStageType.Skipped;
        PersistentSingleton<BackendServices>.instance.SetFTUEData(type, dbData, () =>
        {
            AnalyticsManager.SendFTUEStateChange(type, dbData.eventStageType, prevStage);
        }, null);
    }

    public void MarkAsError()
    {
        Debug.LogError("FTUE event marked as Error: " + type);

        var prevStage = dbData.eventStageType;
        // Set from any stage, so the Started rollback in EmergencyStop does not apply and Error
        // stays.
        dbData.eventStageType = FTUEEventStageType.Error;
        PersistentSingleton<BackendServices>.instance.SetFTUEData(type, dbData, () =>
        {
            AnalyticsManager.SendFTUEStateChange(type, dbData.eventStageType, prevStage);
        }, null);
        EmergencyStop();
    }

    public void EmergencyStop()
    {
        // Without the manager there is nothing to stop coroutines on or to reset through.
        if (PersistentSingleton<FTUEEventsManager>.instance == null)
        {
            return;
        }

        Debug.Log("FTUE event Stopped: " + type);

        PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvents = true;
        // Only Started rolls back, which lets TryRun accept the event again; other stages are
        // kept.
        if (dbData.eventStageType == FTUEEventStageType.Started)
        {
            dbData.eventStageType = FTUEEventStageType.NotStarted;
        }
        if (runCoroutine != null)
        {
            PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(runCoroutine);
        }
        StopCheckForWrongInputsCoroutine();
        PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(ResetToDefault());
    }

    /// <summary>
    /// The nested yield waits for ShowRewardPopup to end, then this polls the popup's visibility
    /// each frame.
    /// </summary>
    public System.Collections.IEnumerator ShowRewardPopupAndYieldUntilHide(bool waitForMilestoneAchieveAtDB = true)
    {
        yield return ShowRewardPopup(waitForMilestoneAchieveAtDB);

        while (FTUERewardPopup.IsVisible)
        {
            yield return null;
        }
    }

    public void ResetWrongInputsCount()
    {
        currentWrongInputsCount = 0;
    }

    public void StopCheckForWrongInputsCoroutine()
    {
        if (checkForWrongInputsCoroutine != null)
        {
            PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForWrongInputsCoroutine);
        }
        Singleton<PointerController>.instance.eventMainPointerUp -= EventMainPointerUp;
        isCheckingForWrongInputs = false;
    }

    public void PauseCheckForWrongInputsCoroutine()
    {
        isCheckingForWrongInputsPaused = true;
    }

    /// <summary>
    /// Resetting the count gives a fresh allowance after the pause; releases during a pause are not
    /// counted anyway.
    /// </summary>
    public void ResumeCheckForWrongInputsCoroutine()
    {
        isCheckingForWrongInputsPaused = false;
        currentWrongInputsCount = 0;
    }

    /// <summary>
    /// Only logs; the stage, backend data and callbacks are untouched.
    /// </summary>
    public void CheatFinish(Action dbSuccessCallback = null, Action dbFailCallback = null)
    {
        Debug.LogError("CheatFinish cheat is not available on production builds");
    }

    public override string ToString()
    {
        return string.Format("{{ type: {0}, dbData: {1} }}", type, dbData);
    }

    /// <summary>
    /// Started is set locally only and is not sent to the backend. The milestone answer is cleared
    /// so that Finish with waiting waits for the next AchieveMilestone.
    /// </summary>
    protected virtual System.Collections.IEnumerator Run()
    {
        Debug.Log("FTUE event Started: " + type);

        dbData.eventStageType = FTUEEventStageType.Started;
        isMilestoneAchievedAtDB = null;
        CheckForWrongInputs();
        PersistentSingleton<InputManager>.instance.IsEscButtonBlocked = true;
        yield break;
    }

    protected virtual System.Collections.IEnumerator ResetToDefault()
    {
        // These sub-steps are started, not awaited, so this returns before they finish. The time
        // scale goes back to 1, and interaction, Esc and skill dragging are unblocked.
        PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(new TutorDisappear().Run());
        PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run());
        PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(new SetTimeScale(1f).Run());
        PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
        PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
        PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOff();
        PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Finger);
        PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Arrow);
        PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);
        UIPro.InteractableElement.ignoreAnyInteraction = false;
        PersistentSingleton<InputManager>.instance.IsEscButtonBlocked = false;
        GUIGameplayHUDSkill.isDraggingBlocked = false;

        if (FTUERewardPopup.IsVisible)
        {
            FTUERewardPopup.Hide();
        }

        if (checkForAnyPopup != null)
        {
            PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);
        }

        yield break;
    }

    protected System.Collections.IEnumerator ShowRewardPopup(bool waitForMilestoneAchieveAtDB = true)
    {
        // No chest reward means no popup: the watchdog stops and the event finishes directly.
        if (string.IsNullOrEmpty(initData.chestReward))
        {
            StopCheckForWrongInputsCoroutine();
            Finish(waitForMilestoneAchieveAtDB);
            yield break;
        }

        if (showShopkeeperAtRewardPopup)
        {
            // Time is paused for the dialog; OnFTUERewardPopupHide sets the scale back to 1.
            yield return new SetTimeScale(Core.GameManager.PausedTimeScale).Run();
            yield return new TutorSays(
            "FTUE_GLOBAL_CLAIM_REWARD",
            Tutor3DAnimation.Idle,
            TutorPositionSet.BottomLeft,
            TutorDialogPredefinedPos.MiddleLeft)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Congratulations,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            }.Run();
        }

        // Subscribed before Show so the hide is caught; the handler unsubscribes itself, so it
        // runs once per show.
        FTUERewardPopup.onHide += OnFTUERewardPopupHide;
        FTUERewardPopup.Init();
        FTUERewardPopup.Prepare(new GUICommonFTUERewardPopupDataModel(this, waitForMilestoneAchieveAtDB));
        FTUERewardPopup.Show();
        // Stopped after Show, so presses on the reward popup never count as wrong inputs.
        StopCheckForWrongInputsCoroutine();
    }

    /// <summary>
    /// Runs until stopped: each frame, interaction is allowed only while the first queued popup is
    /// visible, and otherwise all interactable elements are ignored.
    /// </summary>
    protected System.Collections.IEnumerator CheckForAnyPopup()
    {
        while (true)
        {
            if (PersistentSingleton<PopupManager>.instance.FirstInQueue != null && PersistentSingleton<PopupManager>.instance.FirstInQueue.IsVisible)
            {
                UIPro.InteractableElement.ignoreAnyInteraction = false;
            }
            else
            {
                UIPro.InteractableElement.ignoreAnyInteraction = true;
            }

            yield return null;
        }
    }

    private void OnFTUERewardPopupHide()
    {
        FTUERewardPopup.onHide -= OnFTUERewardPopupHide;
        PersistentSingleton<TutorialDecorator>.instance.HideTutor3DDialog();
        Time.timeScale = 1f;
    }

    private System.Collections.IEnumerator WaitUntilMilestoneAchieveAtDB(Action onMilestoneAchieve)
    {
        // Polls each frame with no timeout; either backend answer ends the wait.
        while (!isMilestoneAchievedAtDB.HasValue)
        {
            yield return null;
        }

        if (onMilestoneAchieve != null)
        {
            onMilestoneAchieve();
        }
    }

    private void CheckForWrongInputs()
    {
        // Non-skipable events never get the watchdog; the flag stops a second subscription and a
        // second coroutine.
        if (!initData.isSkipable)
        {
            return;
        }

        if (isCheckingForWrongInputs)
        {
            return;
        }

        isCheckingForWrongInputs = true;
        isCheckingForWrongInputsPaused = false;
        Singleton<PointerController>.instance.eventMainPointerUp += EventMainPointerUp;
        checkForWrongInputsCoroutine = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForWrongInputsCoroutine());
    }

    private void EventMainPointerUp(int pointerid, Vector2 screenpos)
    {
        if (ShouldCheckForWrongInputs)
        {
            currentWrongInputsCount++;
        }
    }

    /// <summary>
    /// The first check waits for the end of a frame after the count is reset. Example: eight
    /// counted releases make 8 &gt; 7, so the loop breaks and MarkAsError stops the event.
    /// </summary>
    private System.Collections.IEnumerator CheckForWrongInputsCoroutine()
    {
        currentWrongInputsCount = 0;
        yield return new WaitForEndOfFrame();
        while (true)
        {
            if (ShouldCheckForWrongInputs && currentWrongInputsCount > wrongInputsCount)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }
        MarkAsError();
        StopCheckForWrongInputsCoroutine();
    }

    private bool ShouldCheckForWrongInputs
    {
        get
        {
            // Counting pauses while explicitly paused, or while the tutor's dialog is visible and
            // the tutor is talking.
            return !(
                isCheckingForWrongInputsPaused ||
                (PersistentSingleton<TutorialDecorator>.instance.Tutor3D.IsDialogVisible && PersistentSingleton<TutorialDecorator>.instance.Tutor3D.IsTutorTalking)
            );
        }
    }
}
