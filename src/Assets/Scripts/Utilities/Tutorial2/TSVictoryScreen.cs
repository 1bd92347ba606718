/*
 * Runs the tutorial step shown over a campaign battle's victory screen. Run waits for the shared
 * TutorialDecorator and blends the screen. When the base was fully destroyed, it waits for the
 * victory panel, then pauses for three realtime seconds. The constructor's mission type picks the
 * analytics event and the tutor line. A full destruction then makes the player tap the panel's
 * claim button while the world view focuses on the base chest. Teardown clears the focus, hides
 * the tutor, resets the blend and fires the callback.
 */
using System.Collections;
using Core;
using Core.Enums;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [System.Serializable]
    public class TSVictoryScreen : Task
    {
        /// <summary>
        /// Set by the constructor and public, so ToJson writes it; selects the branch taken in Run.
        /// </summary>
        public MissionType missionType;
        /// <summary>
        /// Filled from the singleton inside Run, so it stays null until Run passes the readiness
        /// loop; Newtonsoft skips this private field by default.
        /// </summary>
        private TutorialDecorator decorator;

        public TSVictoryScreen(MissionType missionType)
        {
            this.missionType = missionType;
        }

        public IEnumerator Run(System.Action onTaskDone = null)
        {
            // Polls once per frame; the singleton is fetched only after this loop ends.
            while (!TutorialDecorator.IsReady)
            {
                yield return null;
            }

            decorator = PersistentSingleton<TutorialDecorator>.instance;

            // One WaitForEndOfFrame instance, reused by every pass of the button-scale loop below.
            var wait = new WaitForEndOfFrame();
            decorator.Blend(BlendType.RaycastBlockAndVisibility, false, true, true);

            // A FinalDestructionProgress of 1 or more gates both this wait for the victory panel
            // and the chest-claim sequence after the switch; below 1, neither runs.
            if (GameplayManager.instance.FinalDestructionProgress >= 1)
            {
                while (!Singleton<GUIGameplay>.instance.victoryPanel.IsVisible)
                {
                    yield return null;
                }
            }

            // Realtime seconds, so the pause still ends when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(3);
            switch (missionType)
            {
                // None and unknown types log, fire the callback and end Run here, so the focus,
                // tutor-disappear and blend reset at the end are not reached.
                case MissionType.None:
                    TutorialManager.LogError("missionType is None!");
                    onTaskDone?.Invoke();
                    yield break;
                // Unlike None, PVP only logs and continues to the shared steps after the switch.
                case MissionType.PVP:
                    TutorialManager.LogError("MissionType.PVP not implemented!");
                    // not implemented
                    break;
                case MissionType.Campaign01:
                    AnalyticsManager.SendTutorialProgressChange(TutorialStageType.FirstVictoryScreen,
                        TutorialStepType.FirstBattleVictoryScreen);
                    // Runs the nested task to completion before the dialog starts, clearing the
                    // first-battle flag.
                    yield return new SetIsInFirstTutorialBattle(false).Run(null);
                    decorator.Blend(BlendType.RaycastBlockAndVisibility, false, true, true);

                    // Click and end-of-text waits are turned off; the Campaign02 dialog uses the
                    // same settings except its text key and TopLeftShort position.
                    var text1 = new TutorSays("TUTORIAL_V3_STEAL_CHEST");
                    text1.requestClickToProcess = false;
                    text1.waitForEndOfText = false;
                    text1.isTutorialArrowVisible = false;
                    text1.animationState = Tutor3DAnimation.Congratulations;
                    text1.tutorPositionSet = TutorPositionSet.BottomRight;
                    text1.dialogPosTag = TutorDialogPredefinedPos.TopLeft;
                    text1.dialogSpikeSlot = DialogSpikeSlot.Bot;
                    yield return text1.Run();

                    break;
                case MissionType.Campaign02:
                    AnalyticsManager.SendTutorialProgressChange(TutorialStageType.SecondVictoryScreen,
                        TutorialStepType.SecondBattleVictoryScreen);
                    decorator.Blend(BlendType.RaycastBlockAndVisibility, false, true, true);

                    var text2 = new TutorSays("TUTORIAL_V3_ANOTHER_VICTORY");
                    text2.requestClickToProcess = false;
                    text2.waitForEndOfText = false;
                    text2.isTutorialArrowVisible = false;
                    text2.animationState = Tutor3DAnimation.Congratulations;
                    text2.tutorPositionSet = TutorPositionSet.BottomRight;
                    text2.dialogPosTag = TutorDialogPredefinedPos.TopLeftShort;
                    text2.dialogSpikeSlot = DialogSpikeSlot.Bot;

                    yield return text2.Run();
                    break;
                // Campaign03 sends analytics and re-applies the blend but shows no tutor line.
                case MissionType.Campaign03:
                    AnalyticsManager.SendTutorialProgressChange(TutorialStageType.ThirdVictoryScreen,
                        TutorialStepType.ThirdBattleVictoryScreen);
                    decorator.Blend(BlendType.RaycastBlockAndVisibility, false, true, true);
                    break;
                default:
                    TutorialManager.LogError("Unknown missionType: " + missionType);
                    onTaskDone?.Invoke();
                    yield break;
            }

            if (GameplayManager.instance.FinalDestructionProgress >= 1)
            {
                var baseChest = UserChestGameplayManager.instance.CurrentBaseView.FakeCampainChestView;
                // Focuses the world view on the fake campaign chest of the current base view while
                // the player claims.
                decorator.WorldFocusOn(baseChest.transform);

                // claimButtonC
                UIPro.InteractableElement button = null;
                // Looks up the button by name and full hierarchy path; the callback stores the
                // match in button.
                yield return new SearchForStaticButton("claimButtonC",
                                "GUIGameplay/Canvas/Root/VictoryPanel/Campaign/DoneBUtton/claimButtonC",
                                foundButton => { button = foundButton; })
                            .Run();

                // Loops each end of frame until the button exists and its x scale reaches 0.99; a
                // scale of 0.5 keeps it looping.
                while (button == null || button.GetComponent<RectTransform>().localScale.x < 0.99f)
                {
                    yield return wait;
                }

                // Yields until the player taps the button, with the pointer circle scaled 1.6 on
                // both axes.
                yield return new PlayerTapOnInteractable(button,
                    GUIPointer.CircleAtTarget(scale: new Vector2(1.6f, 1.6f))).Run();                 
            }

            decorator.WorldFocusOff();
            yield return new TutorDisappear().Run();
            // Same call as at the start of Run, but with all three flags false.
            decorator.Blend(BlendType.RaycastBlockAndVisibility, false, false, false);
            onTaskDone?.Invoke();
        }

        /// <summary>
        /// The output holds the public missionType field.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
