/*
 * Tutorial step coroutine that walks the player through swapping a card in the attack deck. It
 * opens the cards menu, has the tutor speak and waits for a tap on the decks tab. It then finds
 * the deck slot holding cardInDeckBaseCodeName and waits for taps on that slot, on its Change
 * button and on cardToChangeAtBaseCodeName in the album. Tutor placement depends on which grid
 * slot the card sits in. It ends by asking the deck builder to update attack settings, sending the
 * batch from that callback, and calls onTaskDone.
 */
using System;
using System.Collections;
using UIPro;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;
using System.Linq;
using Core.Enums;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSAttackDeckEdit : Task
    {
#pragma warning restore 0649

        /// <summary>
        /// Deck grid slot indices grouped by side: a card in slot 0 or 4 puts the tutor
        /// bottom-left, and one in slots 1 to 3 or 5 to 7 puts it bottom-right.
        /// </summary>
        private readonly int[] leftSideCardsIxs = {0, 4};
        private readonly int[] rightSideCardsIxs = {1, 2, 3, 5, 6, 7};

        /// <summary>
        /// Public, so Json.NET writes both code names in ToJson.
        /// </summary>
        public string cardInDeckBaseCodeName;
        public string cardToChangeAtBaseCodeName;

        public TSAttackDeckEdit(string cardInDeckBaseCodeName, string cardToChangeAtBaseCodeName)
        {
            this.cardInDeckBaseCodeName = cardInDeckBaseCodeName;
            this.cardToChangeAtBaseCodeName = cardToChangeAtBaseCodeName;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            //Make sure the action is available
            yield return new WaitForMainMenuLoad().Run();

            WaitForSeconds wait = new WaitForSeconds(0.01f);

            PersistentSingleton<TutorialDecorator>.instance.Blend(BlendType.RaycastBlockAndVisibility, true, true, true);

            // Hides an open card info window before switching to the cards menu.
            if (Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.IsVisible)
            {
                Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.Hide();
            }

            if (!Singleton<GUIBuild>.instance.Cards.IsVisible)
            {
                Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CardsMenu);
            }

            // Polls every 0.01 s until the cards menu is shown, whether or not GoToMenu was
            // called.
            while (!Singleton<GUIBuild>.instance.Cards.IsVisible)
            {
                yield return wait;
            }

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.AttackDeckEdit,
                TutorialStepType.TapOnDecksButton);

            yield return new TutorSays("TUTORIAL_V3_NEW_CARD_ADVANTAGE")
            {
                requestClickToProcess = false, waitForEndOfText = false, isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.Contempt,
                tutorPositionSet = TutorPositionSet.BottomLeft,
                dialogPosTag = TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.TopLeftCorner
            }.Run();
            yield return new PlayerTapOnStaticButton("decksTab",
				"GUIBuild/CampaignMenuMiddleCanvas/Panel00/CardsCollectionMenu/Cards/CardsList/WoodenWindow/BottomPanelTabs/Tabs/decksTab",
                GUIPointer.CircleAtTarget(null))
                .Run();
            
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.AttackDeckEdit,
                TutorialStepType.TapOnDeckCard);
            GUIBuildDeckBuilderMenu deckMenu = Singleton<GUIBuild>.instance.DeckBuilder;

            while (!deckMenu.IsVisible)
            {
                yield return wait;
            }

            //Find which card is in the deck
            int cardIx = deckMenu.cards.IndexOf(c => c.IsFilled && c.LinkedCard.GetGameCard().BaseCodeName == cardInDeckBaseCodeName);

            int tutorSide = 0;
            
            if (leftSideCardsIxs.Contains(cardIx))
            {
                tutorSide = 1;
            }
            else if (rightSideCardsIxs.Contains(cardIx))
            {
                tutorSide = -1;
            }
            else
            {
                // Any index outside both arrays, including a not-found result, falls back to slot
                // 0 with the tutor on the left.
                tutorSide = 1;
                cardIx = 0;
            }
            
            // Worked example: a card in slot 5 gives tutorSide -1, so the tutor goes bottom-right
            // with the dialog middle-right.
            yield return new TutorSays("TUTORIAL_V3_SWAP_OUT_INFO")
            {
                requestClickToProcess = false, waitForEndOfText = false, isTutorialArrowVisible = false,
                animationState = Tutor3DAnimation.CheckItOut,
                tutorPositionSet = tutorSide == 1 ? TutorPositionSet.BottomLeft : TutorPositionSet.BottomRight,
                dialogPosTag = tutorSide == 1 ? TutorDialogPredefinedPos.MiddleLeft : TutorDialogPredefinedPos.MiddleRight,
                dialogSpikeSlot = DialogSpikeSlot.Bot
            }.Run();

	        InteractableElement button = null;
	        // Slot objects are named by index, e.g. slot 5 is "_Item 5"; the same name builds the
	        // search path here and for the Change button.
	        string buttonName = "_Item " + cardIx;
            
            yield return new SearchForStaticButton(buttonName,
	            "GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Cards/" + buttonName,
	            
	            (foundButton) =>
	            {
		            button = foundButton;
	            }).Run();
            
            int siblingIx = -1;
            
            // The layout group is disabled and the sibling index saved so that any reordering of
            // the button during the tap is undone afterwards, putting the card back in its grid
            // slot before layout resumes.
            var glg = button.GetComponentInParent<UnityEngine.UI.GridLayoutGroup>();
            glg.enabled = false;
	        siblingIx = button.transform.GetSiblingIndex();
            yield return new PlayerTapOnInteractable(button, GUIPointer.CircleAtTarget(null)).Run();
            button.transform.SetSiblingIndex(siblingIx);
            glg.enabled = true;

            //Remove old button reference
            button = null;
            
            yield return new TutorDisappear().Run();
            
            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.AttackDeckEdit,
                TutorialStepType.TapOnChangeButton);
			// button was cleared, so the Change button found below is the only reference the next
			// tap uses.
			yield return new SearchForStaticButton("Change", 
	            string.Format("GUIBuild/BackCanvas/MainMenus/DeckBuilderMenu/CardsContainer/CardsContainer2/Cards/{0}/Buttons/Change", buttonName), 
	            (foundButton) =>
	            {
		            button = foundButton;
	            }).Run();
	        
			// Same save-and-restore around the tap as for the slot, here for the vertical layout
			// holding Change.
			var vlg = button.GetComponentInParent<UnityEngine.UI.VerticalLayoutGroup>();
			vlg.enabled = false;
			siblingIx = button.transform.GetSiblingIndex();        
			yield return new PlayerTapOnInteractable(button, GUIPointer.CircleAtTarget(null)).Run();
			button.transform.SetSiblingIndex(siblingIx);
			vlg.enabled = true;
            button = null;

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.AttackDeckEdit,
                TutorialStepType.TapOnCollectionCard);
            
            yield return new PlayerTapOnCardInAlbum(cardToChangeAtBaseCodeName,
                GUIPointer.CircleAtTarget(null)).Run();

            yield return wait;

	        //Assures that the request was made before pressing the back button
            Singleton<GUIBuild>.instance.DeckBuilder.UpdateAttackSettingsInTutorial(() =>
            {
                PersistentSingleton<BackendServices>.instance.SendDefendAndAttackSettingsBatch(true);
            });

            // onTaskDone runs as soon as UpdateAttackSettingsInTutorial returns, without waiting
            // for the callback that sends the batch.
            if (onTaskDone != null) onTaskDone();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
