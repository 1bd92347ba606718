/*
 * Teaches the player to tap the guardian egg. Once the main menu has loaded, it spotlights the
 * local player's boss during an info dialog. It then locks the camera, pick-up, chest view, build
 * mode and general interaction. A watcher coroutine reopens interaction only while a visible popup
 * heads the queue. A circle pointer follows the boss while the task waits for the dragon manager's
 * egg-feed event. When that event fires, the watcher is stopped and the locks are lifted before
 * the callback runs. canProgress and checkForAnyPopup are the state that ties the handlers and the
 * watcher to Run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.Settings;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2 {
    [Serializable]
    public class TSGuardianPet : Task {
        
        #region Task
        
        /// <summary>
        /// Set only by OnDragonEggFeed; Run polls it at each frame end.
        /// </summary>
        bool canProgress;
        /// <summary>
        /// The watcher is started on FTUEEventsManager, so it runs on that object, and Run keeps
        /// the handle so it can stop it later.
        /// </summary>
        Coroutine checkForAnyPopup;

        public IEnumerator Run(Action onTaskDone = null) {
            var wait = new WaitForEndOfFrame();

            yield return new WaitForMainMenuLoad().Run();

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianPet, TutorialStepType.MsgGuardianEgg);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);
            var playerDefender = Player.LocalPlayer as PlayerDefender;
            // Focus and spotlight failures are logged and skipped, so the tutorial continues. For
            // example, if the local player is not a PlayerDefender, the as-cast gives null and the
            // resulting exception is caught here.
            try {
                PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(GUIBuildDragon3D.instance.root);
                PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(playerDefender.Boss);
            } catch (Exception ex) {
                Debug.LogError(ex);
            }
            var tutorSays = new TutorSays("TUTORIAL_V3_EGG_INFO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
            };
            yield return tutorSays.Run();

            // From here on, taps on interactable elements are ignored, apart from what the watcher
            // allows while a popup is visible.
            InteractableElement.ignoreAnyInteraction = true;
            DestroyableSingleton<CameraController>.instance.IsBlockedByTutorial = true;
            PersistentSingleton<DragonManager>.instance.CanPickUp = false;
            PersistentSingleton<UserChestGameplayManager>.instance.CanEnterToChestView = false;
            DestroyableSingleton<BuildManager>.instance.IsBuildModeBlockedByTutorial = true;
            checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());
            
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianPet, TutorialStepType.TapOnGuardianEgg);
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, false, false);
            tutorSays = new TutorSays("TUTORIAL_V3_TAP_ON_EGG", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Contempt,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
            };
            yield return tutorSays.Run();
            
            try {
            // Uses the same log-and-continue guard as the focus step, since playerDefender or its
            // Boss may be null.
            PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(
                GUIPointer.CircleFollower(playerDefender.Boss.transform, new Vector3(0,1.4f), Vector2.one * 3f)
            );
            } catch(Exception ex) {
                Debug.LogError(ex);
            }

            // OnFeedEggInputCatch only unsubscribes itself; progress depends solely on the
            // egg-feed event.
            PersistentSingleton<DragonManager>.instance.onFeedEggInputCatch += OnFeedEggInputCatch;
            PersistentSingleton<DragonManager>.instance.onDragonEggFeed += OnDragonEggFeed;

            // stall-check loop, waits until dragon is fed 
            canProgress = false;
            while (!canProgress) yield return wait;

            // Raycasts are blocked again before the locks are released.
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);

            // The watcher must be stopped before ignoreAnyInteraction is reset; otherwise it would
            // set the flag back to true on its next frame.
            if (checkForAnyPopup != null) PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);
            DestroyableSingleton<BuildManager>.instance.IsBuildModeBlockedByTutorial = false;
            PersistentSingleton<UserChestGameplayManager>.instance.CanEnterToChestView = true;
            PersistentSingleton<DragonManager>.instance.CanPickUp = true;
            // CanInteract is set to true here although this task never sets it to false.
            PersistentSingleton<DragonManager>.instance.CanInteract = true;
            DestroyableSingleton<CameraController>.instance.IsBlockedByTutorial = false;
            InteractableElement.ignoreAnyInteraction = false;
            PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);
            onTaskDone?.Invoke();
        }
        void OnDragonEggFeed() {
            PersistentSingleton<DragonManager>.instance.onDragonEggFeed -= OnDragonEggFeed;
            canProgress = true;
        }
        void OnFeedEggInputCatch() {
            PersistentSingleton<DragonManager>.instance.onFeedEggInputCatch -= OnFeedEggInputCatch;
        }
        /// <summary>
        /// Loops forever and ends only through StopCoroutine. Each frame, interaction is allowed
        /// only if a first queued popup exists and is visible; otherwise it is blocked.
        /// </summary>
        IEnumerator CheckForAnyPopup() {
            while (true) {
                if (PersistentSingleton<PopupManager>.instance.FirstInQueue != null 
                && PersistentSingleton<PopupManager>.instance.FirstInQueue.IsVisible) {
                    InteractableElement.ignoreAnyInteraction = false;
                } else {
                    InteractableElement.ignoreAnyInteraction = true;
                }
                yield return null;
            }
        }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
