/*
 * Walks the player through evolving one card. After the main menu loads, it blends the screen and
 * has the tutor point to the Cards button. It then finds the card in the album by its base code
 * name and keeps prompting a tap on it until the card's action buttons show. Next it reorders the
 * card hierarchy so the LevelUp button can be tapped, and finally has the player confirm in the
 * evolve popup. An analytics step is sent before each of these taps, and the layout groups
 * switched off along the way are switched back on before the popup step.
 */
using Core.Enums;
using Foundation.Databinding;
using Newtonsoft.Json;
using System.Collections;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// This task shows card evolving
    /// </summary>
    [System.Serializable]
    public class TSEvolveCard : Task
    {
        /// <summary>
        /// Base code name given to SearchForCardInAlbum to locate the card; public, so ToJson
        /// writes it.
        /// </summary>
        public string cardToEvolveBaseCodeName;

        public TSEvolveCard(string cardToEvolveBaseCodeName)
        {
            this.cardToEvolveBaseCodeName = cardToEvolveBaseCodeName;
        }

        public IEnumerator Run(System.Action onTaskDone = null)
        {
            // Used only once, as a short pause after the popup tap.
            var wait = new WaitForSeconds(0.01f);

            // wait until window is fully loaded
            yield return new WaitForMainMenuLoad().Run();

            // Each AnalyticsManager call reports the step the player is about to take, so it is
            // sent before that step's tap.
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.EvolveCard, TutorialStepType.TapOnCardsButton);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);

            var tutorSays = new TutorSays("TUTORIAL_V3_ALBUM", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,

                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };

            yield return tutorSays.Run();

            // player taps on Cards
            yield return new PlayerTapOnStaticButton("Cards", "GUIBuild/BackCanvas/MainMenus/MainMenu/BottomButtons/Cards", GUIPointer.CircleAtTarget()).Run();

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.EvolveCard, TutorialStepType.TapOnCardToEvolve);

            tutorSays = new TutorSays("TUTORIAL_V3_READY_TO_EVOLVE", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
            {
                requestClickToProcess = false,
                waitForEndOfText = false,
                isTutorialArrowVisible = false,

                animationState = Tutor3DAnimation.Contempt,
                tutorPositionSet = TutorPositionSet.BottomRight,
                dialogPosTag = TutorDialogPredefinedPos.MiddleLeft,
                dialogSpikeSlot = DialogSpikeSlot.TopRightCorner,
            };

            yield return tutorSays.Run();

            InteractableElement cardButton = null;
            // The search reports its result only through the callback. The lines below dereference
            // cardButton, so the search must have set it before it finishes.
            yield return new SearchForCardInAlbum(cardToEvolveBaseCodeName, (foundButton) => { cardButton = foundButton; }).Run();




            // Reads the data-bound CollectionCard behind the button, so the loop can watch its
            // buttonsContainer.
            CollectionCard cc = cardButton.GetComponent<BindingContext>().DataInstance as CollectionCard;
            PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(GUIPointer.CircleAtTarget(cardButton.GetComponent<RectTransform>()));
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(cardButton.GetComponent<RectTransform>());
            // player taps on card icon
            while (!cc.buttonsContainer.gameObject.activeInHierarchy)
            {
                // Repeats the tap prompt until the card's action buttons are active in the
                // hierarchy, checking at each frame end, so a tap that does not open them is asked
                // for again.
                yield return new PlayerTapOnInteractable(cardButton);
                yield return new WaitForEndOfFrame();
            }

            // Focus and pointer are cleared here because the LevelUp tap below attaches its own
            // circle pointer.
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();
            PersistentSingleton<TutorialDecorator>.instance.DettachPointer(GUIPointerType.Circle);
            yield return new TutorDisappear().Run();

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.EvolveCard, TutorialStepType.TapOnCardEvolveButton);

            // тут нагащивается очень много хуйни, так как Эволюционирующая карточка будет выебнута вверх,
            // чтобы поведение было адекватным, его фиксить без такого не получится

            InteractableElement evolveButton = null;
            yield return new SearchForStaticButton("LevelUp", "GUIBuild/CampaignMenuMiddleOfMiddleAndFront/Panel00 (1)/CardsCollectionMenu/Cards/CardsList/ElementsParent/DoubleCardTemplate/CollectionCard/Buttons/LevelUp", (foundButton) => { evolveButton = foundButton; }).Run();

            // Walks up from the button: its parent is the buttons panel, above that the collection
            // card, and above that the double-card container that holds the vertical layout.
            var buttonsPanel = evolveButton.transform.parent;
            var collectionCard = buttonsPanel.parent;
            var doubleCardParent = collectionCard.parent;
            var doubleCardLG = doubleCardParent.GetComponent<VerticalLayoutGroup>();
            // Moves the collection card to the top of its container. The layout group is then on
            // for one frame so it places the children in the new order, and off again so those
            // positions stay fixed.
            collectionCard.SetAsFirstSibling();

            doubleCardLG.enabled = true;
            yield return new WaitForEndOfFrame();
            doubleCardLG.enabled = false;
            yield return new WaitForEndOfFrame();

            var buttonsPanelLG = buttonsPanel.GetComponent<VerticalLayoutGroup>();
            // Switching off the buttons panel's layout keeps the buttons where they are during the
            // tap; it is switched back on right after.
            buttonsPanelLG.enabled = false;

            // player taps on the button that does an evolution
            yield return new PlayerTapOnInteractable(evolveButton, GUIPointer.CircleAtTarget()).Run();

            // Puts the evolve button last among its siblings before the panel layout is switched
            // on again, so the rebuilt layout places it at the end.
            evolveButton.transform.SetAsLastSibling();
            buttonsPanelLG.enabled = true;

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.EvolveCard, TutorialStepType.TapOnPopupEvolveButton);

            // then he's shown a window about what cards are required to evo, taps on an Evolve button
            yield return new PlayerTapOnStaticButton("EvolveButton", "GUIBuild/FrontCanvas/CardPreviewAndUpgrade/CardInfoEvolveCompare/Stats/Buttons/EvolveButton", GUIPointer.CircleAtTarget()).Run();

            // Pause of about 0.01 seconds after the popup tap, before the task reports done.
            yield return wait;

            // coroutine will do the rest for him and shows tutor at the end of the animation

            if (onTaskDone != null)
                onTaskDone();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
