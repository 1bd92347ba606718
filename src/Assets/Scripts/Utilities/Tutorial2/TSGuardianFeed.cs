/*
 * Guides the player to feed the guardian by dragging a sheep onto it. The coroutine waits until
 * the current dragon exists, is at stage 2 or higher and has no feed time left, then until the
 * main menu has loaded and the popup queue has drained. It shows a hungry message, picks the sheep
 * closest to a point offset from the dragon, leaves only that entity's collider enabled, moves it
 * to the point and circles it. After the sheep is picked up, drops are forced onto the dragon. The
 * task waits for the sheep's interaction event, then removes the focus, blend and collider limits
 * before invoking the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2 {
    
    [Serializable]
    public class TSGuardianFeed : Task {
        
        #region Task

        public IEnumerator Run(Action onTaskDone = null) {
            var wait = new WaitForEndOfFrame();
        
            // block until the dragon is loaded and ready to be fed
            UserDragon currentDragon = null;
            // Re-reads the local user's dragon at each frame end; the loop ends only when the
            // dragon is non-null, at stage 2 or above, and TimeLeftForFeed is zero or less.
            while (currentDragon == null 
            || currentDragon.stage < 2 
            || currentDragon.TimeLeftForFeed > 0) {
                currentDragon = User.LocalUser.GetCurrentDragon();
                yield return wait;
            }
        
            yield return new WaitForMainMenuLoad().Run();
            // wait for defense queue call
            PersistentSingleton<DragonManager>.instance.DisableSheepsMovement(true);
            // Yields every frame while any popup is queued or still first in the queue, so the
            // tutorial overlay starts only after they are gone.
            while ( PersistentSingleton<PopupManager>.instance.IsQueueEmpty == false
            || PersistentSingleton<PopupManager>.instance.FirstInQueue != null) yield return null;

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true);
            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(DragonView.lastDragonView.Entity);
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(GUIBuildDragon3D.instance.root);

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianFeed, TutorialStepType.MsgGuardianIsHungry);
            var tutorSays = new TutorSays("TUTORIAL_V3_GUARDIAN_HUNGRY", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = true,
                waitForEndOfText = true,
                isTutorialArrowVisible = true,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner,
            };
            yield return tutorSays.Run();
            
            yield return new TutorDisappear().Run();
            
            while (PersistentSingleton<DragonManager>.instance.InteractiveEntities.Count < 3) yield return null;
            // The same collection is walked again at the end to restore colliders.
            var interactives = PersistentSingleton<DragonManager>.instance.InteractiveEntities;
            // The target point is 15 units along x and 7 along z from the dragon.
            var sheepInitPos = DragonView.lastDragonView.transform.position + new Vector3(15, 0, 7);
            GuardianInteractionEntityView bestChoice = null;
            var bestDist = float.MaxValue;
            foreach (var interactive in interactives) {
                if (interactive is SheepView) {
                    var pos = interactive.Trans.position;
                    // The score is the product of the x and z gaps, not a straight-line distance;
                    // a sheep at offset (18, 0, 9) from the dragon scores 3 * 2 = 6, and a sheep
                    // level with the target on either axis scores 0.
                    var dist = Mathf.Abs(pos.x - sheepInitPos.x) * Mathf.Abs(pos.z - sheepInitPos.z);
                    if (dist < bestDist) {
                        bestDist = dist;
                        bestChoice = interactive;
                    }
                }
            }
            // only allow sheep with such id to be draggable
            foreach (var interactive in interactives) {
                // Every other interactive, sheep or not, loses its collider, so only the chosen
                // sheep can be grabbed.
                interactive.colliderRef.enabled = bestChoice == interactive;
            }
            // move sheep to the desired position
            bestChoice.Trans.position = sheepInitPos;
            // The x offset of 7.5 is half of the sheep's 15, which places the camera target midway
            // between the dragon and the sheep along x.
            DestroyableSingleton<CameraController>.instance.ForcePosition(DragonView.lastDragonView.transform.position + new Vector3(7.5f, 0, 20));
            // set a constant way drag is performed
            bestChoice.UpdateCamDuringHold = false;

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianFeed, TutorialStepType.FeedGuardian);
            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(bestChoice.Trans);
            PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(
                GUIPointer.CircleFollower(bestChoice.Trans, new Vector2(0,1), Vector2.one * 2f)
            );
            tutorSays = new TutorSays("TUTORIAL_V3_DRAG_SHEEP", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft) {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Info,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };
            yield return tutorSays.Run();

            // Waits until the chosen sheep is the one the player is holding; only then are drops
            // forced onto the dragon.
            yield return new WaitUntil(() => PersistentSingleton<DragonManager>.instance.CurrentPickedUpInteractiveEntity == bestChoice);
            PersistentSingleton<DragonManager>.instance.ForceDropOnDragon(true);

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.GuardianFeed, TutorialStepType.SheepPickedUp);
            PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);

            yield return new TutorDisappear().Run();

            // show arrow pointing at the dragon
            PersistentSingleton<TutorialDecorator>.instance.ShowGuardianFeedArrow(sheepInitPos + new Vector3(0, 3, 0));
            var guardianFed = false;
            // Unsubscribes itself on the first call, so later interactions of the same sheep no
            // longer reach this finished coroutine.
            void onSheepInteraction(GuardianInteractionEntityView sheep, DragonView guardian) {
                guardianFed = true;
                bestChoice.onInteracted -= onSheepInteraction;
            }
            bestChoice.onInteracted += onSheepInteraction;

            // Any interaction the chosen sheep reports counts as feeding; the sheep and dragon
            // arguments are not checked.
            yield return new WaitUntil(() => guardianFed);
            PersistentSingleton<DragonManager>.instance.ForceDropOnDragon(false);
            PersistentSingleton<TutorialDecorator>.instance.HideGuardianFeedArrow();
            
            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, false);
            // restore entities interactability
            foreach (var interactive in interactives) {
                // Switches every collider in the list back on, whatever its state was before the
                // task.
                interactive.colliderRef.enabled = true;
            }
            
            onTaskDone?.Invoke();
        }

        public string ToJson() {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        #endregion
    }
}
