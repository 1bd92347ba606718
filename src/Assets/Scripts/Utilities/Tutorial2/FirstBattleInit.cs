/*
 * Prepares the first tutorial battle by running a fixed chain of tutorial tasks, one after
 * another, as nested coroutines. It starts campaign 0, sets the tutorial and first-battle flags
 * and hides parts of the HUD. It then locks drawing on hand slots 0 to 3 and blocks the camera and
 * hero skill. The whole chain is skipped when the tutorial manager already reports IsInTutorial.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class FirstBattleInit : Task
    {
        public FirstBattleInit()
        {
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // This guard stops re-entry: SetIsInTutorialFlag(true) below sets this flag, so a
            // second run only calls the callback.
            if (PersistentSingleton<TutorialManager>.instance.IsInTutorial)
            {
                onTaskDone?.Invoke();
                yield break;
            }

            yield return new StartCampaignBattle(0).Run();
            yield return new SetIsInTutorialFlag(true).Run();
            yield return new SetIsInFirstTutorialBattle(true).Run();
            // SetCanPerformFirstDraw waits until HUDSkills exists. SetDrawLockOnHandSkillCards
            // further down depends on that, because it uses HUDSkills without waiting.
            yield return new SetCanPerformFirstDraw(false).Run();
            yield return new SetIsShowingHowCardsInBattleWorks(true).Run();
            // With these named arguments the timer, overall damage and hero skill are culled,
            // while mana, the deck and the three bottom bars are shown.
            yield return new SetHUDVisibility(
                            timer: false,
                            overallDamage: false,
                            heroSkill: false,
                            mana: true,
                            deck: true, 
                            bottomBarLeft: true,
                            bottomBarMid: true,
                            bottomBarRight: true
                        ).Run();

            yield return new SetDrawLockOnHandSkillCards(
                            slots: new int[] { 0, 1, 2, 3 },
                            drawLocks: new bool[] { true, true, true, true }
                        ).Run();

            yield return new SetIsCameraBlockedByTutorial(true).Run();
            yield return new SetCanUseHeroSkill(false).Run();
            yield return new SetIsTutorialInit(true).Run();

            yield return null;
            onTaskDone?.Invoke();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
