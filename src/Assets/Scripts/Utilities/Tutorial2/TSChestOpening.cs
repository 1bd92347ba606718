/*
 * Runs the tutorial step around opening a campaign reward chest. It first waits for the tutorial
 * decorator; then, for campaign mission types only, it waits for the chests window and for the
 * loading screen to hide. Next it sends a "tap on chest" analytics step, plus a tutor line for the
 * first two missions, waits until the count of shown cards changes, hides the tutor and sends the
 * matching "chest opened" step. Both switches list the same mission cases, so a new mission needs
 * a case in each. onTaskDone runs at the end unless a default case ends the coroutine early.
 */
using Core.Enums;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [System.Serializable]
    public class TSChestOpening : Task
    {
        /// <summary>
        /// Chooses which analytics stage and which tutor line apply. As a public field it is also
        /// written out by ToJson.
        /// </summary>
        public MissionType missionType;
        TutorialDecorator decorator;

        public TSChestOpening(MissionType missionType)
        {
            this.missionType = missionType;
        }

        /// <param name="onTaskDone">Called when task is completed</param>
        public IEnumerator Run(System.Action onTaskDone = null)
        {
            // Polls once per frame, so the decorator instance fetched next is only taken after it
            // reports ready.
            while (!TutorialDecorator.IsReady)
                yield return null;

            decorator = PersistentSingleton<TutorialDecorator>.instance;

            // True only when every flag set in missionType is also set in MissionType.Campaign,
            // because OR-ing with Campaign then changes nothing. For any other type the whole
            // chest sequence is skipped and onTaskDone runs at once.
            if ((missionType | MissionType.Campaign) == MissionType.Campaign)
            {
                // Имитирование открытия сундука будет иметь два варианта без какой-либо заметной разницы,
                // однако нам нужно будет слегка между ними поворачивать в зависимости от миссии
                yield return new WaitForChestsWindow(true, MissionTypeHelper.CampaignTypeToID(missionType)).Run();

                // будем держать лоадер там, покуда он показывается и только после мы можем сбросить блендинг, иначе тапы будут лагать из-за разрыва активных групп
                while (LoadingScreen.instance.IsVisible)
                    yield return null;

                // None and PVP only log and fall through to the card wait below. An unknown type
                // logs and ends the coroutine with yield break, so onTaskDone is never called.
                // Campaign03 sends analytics but shows no tutor line.
                switch (missionType)
                {
                    case MissionType.None:
                        TutorialManager.LogError("missionType is None!"); break;
                    case MissionType.Campaign01:
                        yield return new SendStepInfoToAnalytics(TutorialStageType.FirstChestOpening, TutorialStepType.FirstBattleTapOnChest).Run();

                        // Both the click wait and the end-of-text wait are turned off. The dialog
                        // is hidden later by TutorDisappear, once cards start showing.
                        var tutorSays = new TutorSays("Tap to open the chest.", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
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
                        break;
                    case MissionType.Campaign02:
                        yield return new SendStepInfoToAnalytics(TutorialStageType.SecondChestOpening, TutorialStepType.SecondBattleTapOnChest).Run();

                        // Reuses the tutorSays variable declared in the Campaign01 case; all
                        // sections of a C# switch share one scope.
                        tutorSays = new TutorSays("TUTORIAL_V3_CAMPAIGN_CHESTS_STEAL_INFO", Tutor3DAnimation.Idle, TutorPositionSet.BottomLeft, TutorDialogPredefinedPos.MiddleLeft, new Vector2(), 0f, 0f, false, true, DialogSpikeSlot.None, true)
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
                        break;
                    case MissionType.Campaign03:
                        yield return new SendStepInfoToAnalytics(TutorialStageType.ThirdChestOpening, TutorialStepType.ThirdBattleTapOnChest).Run();
                        break;
                    case MissionType.PVP:
                        TutorialManager.LogError("Unsupported missionType: " + missionType);
                        break;
                    default:
                        TutorialManager.LogError("Unknown missionType: " + missionType);
                        yield break;
                }

                // Snapshot of the shown-card count. The loop below ends on the first frame where
                // the count differs from it, in either direction.
                var cardsCount = DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.cardSet.CountShowedCards;
                // ждём, покуда не откроется окно чеса
                while (cardsCount == DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.cardSet.CountShowedCards)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Hides the tutor dialog shown by the Campaign01 or Campaign02 case once the card
                // count has changed.
                yield return new TutorDisappear().Run();

                // Mirrors the first switch, sending each stage's "chest opened" step. Its default
                // case also ends the coroutine before onTaskDone.
                switch (missionType)
                {
                    case MissionType.None:
                        TutorialManager.LogError("missionType is None!"); break;
                    case MissionType.Campaign01:
                        yield return new SendStepInfoToAnalytics(TutorialStageType.FirstChestOpening, TutorialStepType.FirstBattleChestOpened).Run();
                        break;
                    case MissionType.Campaign02:
                        yield return new SendStepInfoToAnalytics(TutorialStageType.SecondChestOpening, TutorialStepType.SecondBattleChestOpened).Run();
                        break;
                    case MissionType.Campaign03:
                        yield return new SendStepInfoToAnalytics(TutorialStageType.ThirdChestOpening, TutorialStepType.ThirdBattleChestOpened).Run();
                        break;
                    case MissionType.PVP:
                        TutorialManager.LogError("Unsupported missionType: " + missionType);
                        break;
                    default:
                        TutorialManager.LogError("Unknown missionType: " + missionType);
                        yield break;
                }
            }

            if (onTaskDone != null)
                onTaskDone();
        }

        /// <summary>
        /// Serializes the public fields, here missionType, with Newtonsoft.Json.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
