/*
 * Runs the hero-selection tutorial step as a coroutine. It first waits until the tutorial
 * decorator is ready, multiplayer is available, the Build scene has loaded, the loading screen is
 * gone and no popup is queued or showing. It then shows the hero hall and the selection UI and
 * subscribes a handler to the hero group's backend-confirmed event. When that event fires, the
 * handler hides the UI, removes the unchosen heroes from the local user's cards, syncs the linked
 * card collection and unsubscribes itself. It also sets the flag that lets the coroutine finish.
 */
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class TSHeroSelection : Task
    {
        public TSHeroSelection()
        { }
        
        public IEnumerator Run(Action onTaskDone = null)
        {
            while (!TutorialDecorator.IsReady)
            {
                yield return null;
            }

            while (!User.LocalUser.IsMultiplayerAvailable())
            {
                yield return null;
            }

            yield return new WaitForSceneLoad(SceneName.Build).Run();

            while (PersistentSingleton<GUICommon>.instance.LoadingScreen.IsVisible)
            {
                yield return null;
            }

            // Both conditions must clear, because the queue can be empty while a popup is still
            // held as the first in queue.
            while (!PersistentSingleton<PopupManager>.instance.IsQueueEmpty ||
                   PersistentSingleton<PopupManager>.instance.FirstInQueue != null)
            {
                yield return null;
            }

            AnalyticsManager.SendTutorialProgressChange(TutorialStageType.HeroSelection, TutorialStepType.ShowHeroSelection);
            yield return new SetBlend(BlendType.RaycastBlockAndVisibility, true, true, true).Run();
            yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false, false).Run();

            bool heroIsSet = false;
            // Assigned null first so the lambda can refer to its own variable when it
            // unsubscribes, since C# forbids reading a local before definite assignment.
            Action<string> onHeroSet = null;
            onHeroSet = (string selectedCodeName) =>
            {
                heroIsSet = true;
                PersistentSingleton<GUICommon>.instance.heroSelectionUI.Hide();
                List<string> heroSelectionList = new List<string>(PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.heroSelectionList);
                // This removes the pick from a local copy, so the shared settings list keeps every
                // hero while only the unchosen heroes are iterated below.
                heroSelectionList.Remove(selectedCodeName);
                // With settings [A, B, C] and B picked, this removes the base code names of A and
                // C from the user's cards.
                foreach (string cardCodeName in heroSelectionList)
                {
                    string heroBaseCodeName = Card.CardToBaseCodeName(cardCodeName);
                    User.LocalUser.Cards.Remove(heroBaseCodeName);
                }
                PersistentSingleton<BackendServices>.instance.UpdateLinkedCardsCollection();
                // Converting a Unity object to bool gives false once it is destroyed, so the hall
                // is checked before its event is touched.
                if (DestroyableSingleton<ChestAndHeroHall>.instance)
                {
                    DestroyableSingleton<ChestAndHeroHall>.instance.heroGroup.onHeroChoiceBackendConfirmed -= onHeroSet;
                }
            };

            DestroyableSingleton<ChestAndHeroHall>.instance.backgroundEnvironment.SetActive(true);
            DestroyableSingleton<ChestAndHeroHall>.instance.heroGroup.Show();
            PersistentSingleton<GUICommon>.instance.heroSelectionUI.Show();
            DestroyableSingleton<ChestAndHeroHall>.instance.heroGroup.onHeroChoiceBackendConfirmed += onHeroSet;

            // Polls once per frame, and heroIsSet changes only inside the handler, so the step
            // waits here until the backend confirms a choice.
            while (!heroIsSet)
            {
                yield return null;
            }

            yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, true, true).Run();

            if (onTaskDone != null)
            {
                onTaskDone();
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
