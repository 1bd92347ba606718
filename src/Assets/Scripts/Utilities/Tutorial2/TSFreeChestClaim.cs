/*
 * Runs the free-chest tutorial step as a coroutine. Once the main menu has loaded, it blocks
 * raycasts, gathers the free chest slot and the other chest slots, then shows and focuses the
 * claim popup. When the popup is visible, it reveals the free chest, enables that slot's collider,
 * plays two tutor dialogs, and hides the popup before invoking the completion callback. The static
 * helpers let other code show or hide the free chest view without running the task. The instance
 * helper reads the slot array that only Run fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2 {
    [Serializable]
    public class TSFreeChestClaim : Task {
        
        /// <summary>
        /// Holds the free slot at index 0, followed by the non-free slots in the order GetSlots
        /// returned them; it stays null until Run reaches the collection step.
        /// </summary>
        UserChestSlot[] allChestSlots;

        #region Task

        public IEnumerator Run(Action onTaskDone = null) {
            var wait = new WaitForSeconds(0.01f);
        
            yield return new WaitForMainMenuLoad().Run();
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);
            var freeChestSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlot(slot => slot.freeChestSlot);
            var notFreeChestSlots = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlots(slot => !slot.freeChestSlot);
            // The array is one element longer than the non-free set so the free slot can take
            // index 0; for example, three non-free slots give a four-element array, with those
            // slots copied into indices 1 to 3.
            allChestSlots = new UserChestSlot[1 + notFreeChestSlots.Length];
            allChestSlots[0] = freeChestSlot;
            notFreeChestSlots.CopyTo(allChestSlots, 1);
            
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.FreeChestClaim, TutorialStepType.MsgFreeChestAppeared);
            Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.ShowTutorialFreeChest();
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.GetComponent<RectTransform>());
            // Waits until the popup reports itself visible before the chest is revealed and only
            // the free slot's collider is switched on.
            yield return new WaitWhile(() => Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.IsVisible == false);
            TryShowUserFreeChest();
            freeChestSlot.collider.SetActive(true);
        
            var tutorSays = new TutorSays("TUTORIAL_V3_FREE_CHEST_APPEARED", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };
            yield return tutorSays.Run();
            // Focus is applied to the popup again between the two dialogs, so the second message
            // is shown with the popup highlighted.
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.GetComponent<RectTransform>());

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.FreeChestClaim, TutorialStepType.MsgFreeChestInfo);
            tutorSays = new TutorSays("TUTORIAL_V3_FREE_CHEST_INFO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.Info,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };
            yield return tutorSays.Run();
            // Only the GUI focus is removed here; the raycast block set at the start of Run is not
            // lifted in this method.
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();

            Singleton<GUIBuild>.instance.ftueChestOpeningClaimChestPopup.Hide();
            onTaskDone?.Invoke();
        }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        #endregion

        
        #region Logic

        /// <summary>
        /// Both public helpers share one path and differ only in the visibility flag they pass.
        /// </summary>
        public static void TryHideUserFreeChest() { TryToggleFreeChestVisibility(false); }
        public static void TryShowUserFreeChest() { TryToggleFreeChestVisibility(true); }

        /// <summary>
        /// Returns quietly when the manager, its base view or its chest list is missing, so it can
        /// be called before a base is shown. All chests are scanned, so if several are flagged as
        /// free, the last one found is used.
        /// </summary>
        static void TryToggleFreeChestVisibility(bool visibility) {
            if (PersistentSingleton<UserChestGameplayManager>.instance == null 
            || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView == null
            || PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests == null) return;
            var chestlies = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests;
            UserChestView freeChestView = null;
            foreach (var chest in chestlies) {
                if (chest.UserChestSlot.freeChestSlot) freeChestView = chest;
            }
            if (freeChestView) {
                // This is skipped when no free chest view was found; in both the show and hide
                // cases the shield is also hidden visually.
                freeChestView.TryToggleChestVisibility(visibility);
                freeChestView.IsShieldVisuallyVisible = false;
            }
        }

        void ToggleCollidersInChests(bool newState) {
            // Does nothing before Run has filled the array or when it is empty; slots without a
            // collider are skipped.
            if (allChestSlots.IsNullOrEmpty()) return;
            foreach (var slot in allChestSlots) {
                if (slot.collider) slot.collider.SetActive(newState);
            }
        }

        #endregion
    }
}
