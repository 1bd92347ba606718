/*
 * Tutorial step coroutine that leads the player to open the free base chest. After a tutor line
 * and a tap on the Chests button, it focuses the world view on the free chest slot, attaches a
 * circle pointer that follows it and enables that slot's collider. UI interaction stays blocked
 * meanwhile, except while a popup is showing, through a helper coroutine hosted on
 * FTUEEventsManager. Once the chest open window appears, it undoes the focus, pointer and block,
 * stops the helper and waits for a tap on the window's open button.
 */
using System;
using System.Collections;
using Core.Enums;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSBaseChestOpen : Task
    {
        private Coroutine checkForAnyPopup;

        private UserChestSlot[] allChestSlots;
#pragma warning restore 0649

        public TSBaseChestOpen()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            //Make sure the action is available
            yield return new WaitForMainMenuLoad().Run();

            WaitForSeconds wait = new WaitForSeconds(0.01f);

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.BaseChestOpen,
                TutorialStepType.TapOnChestsButton);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, false);

            yield return new TutorSays("TUTORIAL_V3_TAP_ON_TREASURY")
                {
                    requestClickToProcess = false, waitForEndOfText = false, isTutorialArrowVisible = false,
                    animationState = Tutor3DAnimation.CheckItOut,
                    tutorPositionSet = TutorPositionSet.BottomRight,
                    dialogPosTag = TutorDialogPredefinedPos.TopLeft,
                    dialogSpikeSlot = DialogSpikeSlot.Bot
                }.Run();

            yield return new PlayerTapOnStaticButton("Chests",
                    "GUIBuild/BackCanvas/MainMenus/MainMenu/BottomButtons/Chests",
                GUIPointer.CircleAtTarget(null))
                .Run();
            yield return new TutorDisappear().Run();

            PersistentSingleton<TutorialDecorator>.instance
                .Blend(BlendType.RaycastBlockAndVisibility, true, false, false);

            UserChestSlot freeChestSlot =
                PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlot(slot => slot.freeChestSlot);
            UserChestSlot[] notFreeChestSlots =
                PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.GetSlots(slot => !slot.freeChestSlot);
            // allChestSlots holds the free slot at index 0, with room after it for the other
            // slots.
            allChestSlots = new UserChestSlot[1 + notFreeChestSlots.Length];
            allChestSlots[0] = freeChestSlot;

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.BaseChestOpen,
                TutorialStepType.TapOnBaseChest);

            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOn(freeChestSlot.transform);
            PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(GUIPointer.CircleFollower(freeChestSlot.transform,
                new Vector3(0, 1f, 0), Vector2.one * 5f));

            // Blocks UI interaction while the player is meant to tap the chest in the world; from
            // the next frame on, CheckForAnyPopup rewrites this flag every frame.
            InteractableElement.ignoreAnyInteraction = true;

            checkForAnyPopup = PersistentSingleton<FTUEEventsManager>.instance.StartCoroutine(CheckForAnyPopup());

            freeChestSlot.collider.SetActive(true);

            // Polls every frame until the chest open window is shown.
            while (!Singleton<GUIBuild>.instance.ChestOpenWindow.IsVisible)
            {
                yield return null;
            }

            PersistentSingleton<TutorialDecorator>.instance.WorldFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);

            // The flag is cleared here and the helper is stopped in the same frame, so the helper
            // cannot set it back to true.
            InteractableElement.ignoreAnyInteraction = false;

            if (checkForAnyPopup != null) PersistentSingleton<FTUEEventsManager>.instance.StopCoroutine(checkForAnyPopup);

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.BaseChestOpen,
                TutorialStepType.TapOnOpenButton);
            
            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, false);
            yield return new PlayerTapOnStaticButton("ButtonOpen",
	            "GUIBuild/FrontCanvas/ChestOpenWindow/Panel/ButtonOpen",
                GUIPointer.CircleAtTarget(null)).Run();

            // The task ends with UI interaction blocked again; the flag stays true after
            // onTaskDone.
            InteractableElement.ignoreAnyInteraction = true;
            if (onTaskDone != null) onTaskDone();
        }

        public string ToJson()
        {
			return JsonConvert.SerializeObject(this);
        }

		/// <summary>
		/// Runs until stopped: each frame it allows interaction only when the popup queue's first
		/// entry exists and is visible, and blocks it otherwise.
		/// </summary>
		private IEnumerator CheckForAnyPopup()
		{
			while (true)
			{
				if (PersistentSingleton<PopupManager>.instance.FirstInQueue != null && PersistentSingleton<PopupManager>.instance.FirstInQueue.IsVisible)
				{
					InteractableElement.ignoreAnyInteraction = false;
				}

				else
				{
					InteractableElement.ignoreAnyInteraction = true;
                }

				yield return null;
			}	
		}

		/// <summary>
		/// Sets each chest slot's collider active state, returning early on an empty or null array
		/// and skipping null slots and slots without a collider.
		/// </summary>
		private void ToggleCollidersInChests(bool newState)
		{
			if (allChestSlots.IsNullOrEmpty())
			{
				return;
			}
			
			foreach(UserChestSlot chestSlot in allChestSlots)
			{
				if (chestSlot != null && chestSlot.collider)
				{
					chestSlot.collider.SetActive(newState);
				}
			}

		}
    }
}
