using Core.Enums;
using Newtonsoft.Json;
using System.Collections;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// Allows to speed up the first chest if tutorial requires it automatically
    /// </summary>
    [System.Serializable]
    public class TSBaseChestSpeedUp : Task
    {
        /// <summary>
        /// Holds the free chest at index 0; the remaining entries are sized for the non-free slots
        /// but are never filled here.
        /// </summary>
        private UserChestSlot[] allChestSlots;
        /// <summary>
        /// Makes sure there is no popped popups in the way
        /// </summary>
        private Coroutine checkForAnyPopup;

        /// <summary>
        /// Taken as the chest with SlotIndex 0, found separately from the slot flagged as free, so
        /// both are expected to refer to the same chest.
        /// </summary>
        private UserChestView freeChestView;
        private UserChestSlot freeChestSlot;

        public TSBaseChestSpeedUp()
        {
        }

        /// <summary>
        /// Leaves the tutorial blend switched off, interaction allowed and the chest screen open
        /// when it finishes, whichever branch ran.
        /// </summary>
        public IEnumerator Run(System.Action onTaskDone = null)
        {
            var wait = new WaitForSeconds(0.01f);
            // wait until window is fully loaded
            yield return new WaitForMainMenuLoad().Run();

            // Blocks raycasts before the screen change so the player cannot tap anything while the
            // chest screen loads.
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, false);

            // player goes to Chests window
            if (!Singleton<GUIBuild>.instance.MainMenu.IsInChestScreen)
            {
                Singleton<GUIBuild>.instance.MainMenu.OnChestsButtonClick();
            }

            // Polls every 0.01 s; OnChestsButtonClick may not switch screens in the same frame,
            // and the slot lookups below need the chest screen's base view.
            while (!Singleton<GUIBuild>.instance.MainMenu.IsInChestScreen)
                yield return wait;

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.BaseChestSpeedUp, TutorialStepType.TapOnBaseChestAgain);


            // this is not cool at all but sadly necessary for chest tutor to know what chest to focus on
            freeChestSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlot((slot) => { return slot.freeChestSlot; });
            // Only the count of non-free slots is used here, to size allChestSlots.
            var notFreeChestSlots = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlots((slot) => { return !slot.freeChestSlot; });
            allChestSlots = new UserChestSlot[1 + notFreeChestSlots.Length];
            allChestSlots[0] = freeChestSlot;
            // Find returns null when no chest has SlotIndex 0, and the IsUnlocked check below
            // would then throw.
            freeChestView = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.Find((chest) => { return chest.SlotIndex == 0; });

            // not unlocked base starting chest? 
            if (!freeChestView.IsUnlocked)
            {
                // Locked branch: the player taps the chest to start unlocking it and is then led
                // to the speed-up button.
                var tutorSays = new TutorSays("TUTORIAL_V3_GOBLIN_OPENING_CHEST", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
                {
                    requestClickToProcess = false,
                    waitForEndOfText = false,
                    isTutorialArrowVisible = false,

                    animationState = Tutor3DAnimation.Info,
                    tutorPositionSet = TutorPositionSet.BottomRight,
                    dialogPosTag = TutorDialogPredefinedPos.TopLeftShort,
                    dialogSpikeSlot = DialogSpikeSlot.Bot,
                };

                yield return tutorSays.Run();

                // set focus on that chest
                PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(freeChestSlot.transform);
                PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(GUIPointer.CircleFollower(freeChestSlot.transform, offset: new Vector3(0f, 1f, 0f), scale: Vector2.one * 5f));

                // eject any attempt of player on interacting elsewhere on map or anywhere generally
                InteractableElement.ignoreAnyInteraction = true;
                // Runs on FTUEEventsManager because a Task is not a MonoBehaviour; it must be
                // stopped by hand, as it loops forever.
                checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());

                // player taps on the chest
                freeChestSlot.collider.SetActive(true);
                // Either condition ends the wait: the open window shows for a chest still
                // unlocking, and IsOpened covers a chest that opened at once.
                while (!Singleton<GUIBuild>.instance.ChestOpenWindow.IsVisible && !freeChestView.IsOpened)
                    yield return null;

                yield return new TutorDisappear().Run();
                PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
                PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);

                // allow interaction with other elements of GUI
                InteractableElement.ignoreAnyInteraction = false;
                // Interaction is re-enabled before the coroutine is stopped, but the coroutine can
                // set the flag again in the meantime; stopping it first would avoid that.
                if (checkForAnyPopup != null) PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);

                // we'll be focusing on GUI all the time unless stated otherwise
                PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true);

                // tap speedUp button
                if (freeChestView.CurrentWorker != null)
                {
                    // The custom condition lets this step finish once the unlock timer reaches
                    // zero, even if the button is never tapped.
                    yield return new PlayerTapOnStaticButton("ButtonSpeedUp", "GUIBuild/FrontCanvas/ChestOpenWindow/Panel/ButtonSpeedUp", GUIPointer.CircleAtTarget(),
                        alternativeConditionToContinue: CheckIfHasFinishedOpening).Run();

                    // Skipped when there is no worker, so a chest with no unlock in progress goes
                    // straight to the re-tap check.
                    while (!freeChestView.IsOpened && freeChestView.UnlockTimeLeft > 0)
                        yield return null;
                }
            }
            else
            {
                // Unlocked branch: the chest only needs tapping to open, so no speed-up step.
                PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(freeChestSlot.transform);
                PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(GUIPointer.CircleFollower(freeChestSlot.transform, offset: new Vector3(0f, 1f, 0f), scale: Vector2.one * 5f));

                // eject any attempt of player on interacting elsewhere on map or anywhere generally
                InteractableElement.ignoreAnyInteraction = true;
                checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());

                // player taps on the chest
                freeChestSlot.collider.SetActive(true);
                while (!freeChestView.IsOpened)
                    yield return null;

                yield return new TutorDisappear().Run();
                PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
                PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);

                // allow interaction with other elements of GUI
                InteractableElement.ignoreAnyInteraction = false;
                if (checkForAnyPopup != null) PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);
            }

            // if player is like dum dum and taps. opening again
            if (!freeChestView.IsOpened)
            {
                // Raycast blocking returns to world mode, and GUI focus from the speed-up step is
                // cleared before the world chest is focused again.
                PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, false);
                PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
                // set focus on chest on map
                PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(freeChestSlot.transform);
                PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(GUIPointer.CircleFollower(freeChestSlot.transform, offset: new Vector3(0f, 1f, 0f), scale: Vector2.one * 5f));

                // eject any attempt of player on interacting elsewhere on map or anywhere generally
                InteractableElement.ignoreAnyInteraction = true;
                checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());

                // player taps on the chest
                freeChestSlot.collider.SetActive(true);
                while (!freeChestView.IsOpened)
                    yield return null;

                yield return new TutorDisappear().Run();
                PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
                PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);

                // allow interaction with other elements of GUI
                InteractableElement.ignoreAnyInteraction = false;
                if (checkForAnyPopup != null) PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);
            }




            // Blend turned off only after every branch has released its focus, pointer and popup
            // watcher.
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false, false);

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.BaseChestSpeedUp, TutorialStepType.TapOnSpeedUpButton);


            if (onTaskDone != null)
                onTaskDone();

        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Lets the player use any visible popup at the head of the queue, and blocks every other
        /// interaction otherwise. It never ends on its own.
        /// </summary>
        private IEnumerator CheckForAnyPopup()
        {
            while (true)
            {
                if (PersistentSingleton<PopupManager>.instance.FirstInQueue != null && PersistentSingleton<PopupManager>.instance.FirstInQueue.IsVisible)
                    InteractableElement.ignoreAnyInteraction = false;
                else
                    InteractableElement.ignoreAnyInteraction = true;

                yield return null;
            }
        }

        private bool CheckIfHasFinishedOpening()
        {
            return freeChestView.UnlockTimeLeft <= 0;
        }
    }
}
