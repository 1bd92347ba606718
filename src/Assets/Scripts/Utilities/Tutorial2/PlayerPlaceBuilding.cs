/*
 * Runs the tutorial step where the player picks a named card in the album, taps its Place button,
 * and the building being edited is then put on a fixed grid field. Run is a coroutine. It shows a
 * tutor prompt and waits on PlayerTapOnCardInAlbum. It then reads the UI element the current
 * tutorial stage holds as focused to find the card's buttons and layout. After the Place tap it
 * waits for BuildManager to expose an edited build view, spotlights it, moves it to
 * targetFieldCoordinates and makes it BuildViewMapGrid's target. onTaskDone is called only if
 * every step completes.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Foundation;
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Enums;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerPlaceBuilding : Task
    {
        public string baseCodeName;
        public Vector2 targetFieldCoordinates;
        public GUIPointer guiPointer;

        public PlayerPlaceBuilding(string baseCodeName, Vector2 targetFieldCoordinates, GUIPointer guiPointer = null)
        {
            this.baseCodeName = baseCodeName;
            this.targetFieldCoordinates = targetFieldCoordinates;
            this.guiPointer = guiPointer;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.PlaceTower, TutorialStepType.TapOnTowerInStorage, false, true);

            yield return new TutorSays(
                string.Format(LocalizationService.Instance.Get("SELECT_CARD", "SELECT_CARD"), LocalizationService.Instance.Get(Card.AnyToLocalizationKey(baseCodeName)).ToUpper()))
            {
                animationState = Tutor3DAnimation.Info,
                waitForEndOfText = false,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.UpperLeftShort,
                dialogSpikeSlot = DialogSpikeSlot.BotRightCorner,
                isTutorialArrowVisible = false
            }.Run();

            yield return new PlayerTapOnCardInAlbum(this.baseCodeName, this.guiPointer).Run();

            // The card's buttons, its parent and the parent's VerticalLayoutGroup all come from
            // the element stored as focused after the album tap, and the buttons are collected
            // before any reordering.
            var parent = PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedUIElement;
            var buttons = parent.GetComponentsInChildren<InteractableElement>();
            var doubleCardParent = parent.transform.parent;
            var verticalLG = doubleCardParent.GetComponent<VerticalLayoutGroup>();

            // The card becomes the first sibling, and the parent's layout group is enabled for one
            // frame so it can rearrange the children. It is then disabled so it does not keep
            // re-laying them out during the next steps.
            parent.transform.SetAsFirstSibling();
            verticalLG.enabled = true;
            yield return new WaitForEndOfFrame();
            verticalLG.enabled = false;

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.PlaceTower, TutorialStepType.TapOnTowerPlaceButton, false, true);

            InteractableElement placeButton = null;
            // Picks the first InteractableElement under the card whose GameObject name is exactly
            // "Place", compared case-sensitively.
            foreach (var but in buttons)
            {
                if (but.name == "Place")
                {
                    placeButton = but;
                    break;
                }
            }
            // Without a Place button the coroutine logs an error and ends at once, so onTaskDone
            // is never called.
            if (placeButton == null)
            {
                Debug.LogError("Place button not found");
                yield break;
            }

            yield return new WaitForEndOfFrame();

            // GetComponentInChildren also checks the card itself. The group found is off while the
            // player taps and is turned back on once the button is the first sibling, so the
            // layout rebuilds with the button on top.
            var verticalGroup = parent.GetComponentInChildren<VerticalLayoutGroup>();
            verticalGroup.enabled = false;
            yield return new TutorSays("TAP_PLACE_BUTTON")
            {
                animationState = Tutor3DAnimation.CheckItOut,
                waitForEndOfText = false,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.UpperLeftShort,
                dialogSpikeSlot = DialogSpikeSlot.BotRightCorner,
                isTutorialArrowVisible = false
            }.Run();
            yield return new PlayerTapOnInteractable(placeButton, this.guiPointer).Run();
            placeButton.transform.SetAsFirstSibling();
            verticalGroup.enabled = true;

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);

            // Polls once per frame until BuildManager has an edited build view; if none appears,
            // the coroutine keeps waiting.
            while (DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView == null)
            {
                yield return null;
            }
            // Spotlights the edited entity with zero offset and a scale of 1.15.
            PersistentSingleton<TutorialDecorator>.instance.GUISpotlightWorldOn(DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.Entity, Vector3.zero, 1.15f, true);

            // The grid field is converted to a world position before the view becomes
            // BuildViewMapGrid's target.
            DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.Entity.Trans.position = DestroyableSingleton<MapGrid>.instance.FieldCoordinatesToPos(this.targetFieldCoordinates);
            BuildViewMapGrid.Current.SetTarget(DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView);
            yield return new TutorDisappear().Run();

            if (onTaskDone != null) onTaskDone();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
