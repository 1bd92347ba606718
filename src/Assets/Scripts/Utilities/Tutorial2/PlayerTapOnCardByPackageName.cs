/*
 * Guides the player in gameplay to tap the hand skill card whose skill has a given package name.
 * ButtonSelector accepts a card only after the first cards are drawn, and only if it is enabled,
 * not animating and off cooldown. TargetButtonReady sets the paused time scale once the target is
 * ready. Run waits for the base tap and then for every hand card to finish its draw animation
 * before it reports done.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Foundation.Databinding;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerTapOnCardByPackageName : AbsPlayerTapOnButton
    {
        public string packageName;

        public PlayerTapOnCardByPackageName(string packageName, GUIPointer guiPointer = null) : base(guiPointer)
        {
            this.packageName = packageName;
        }

        /// <summary>
        /// base.Run gets no callback, so onTaskDone fires only here, after the draw animations have
        /// ended.
        /// </summary>
        public override IEnumerator Run(Action onTaskDone = null)
        {
            yield return base.Run();

            // The hand list and its count are read once, before the wait.
            var skills = Singleton<GUIGameplay>.instance.HUD.HUDSkills.handSkillCards;
            int count = skills.Count;
            bool isAnimating = true;
            // Each pass scans the hand from the start. If any card is still in its draw animation,
            // the coroutine waits one frame and scans again, so the loop ends on the first frame
            // with no card animating.
            while(isAnimating)
            {
                isAnimating = false;
                for (int i = 0; i < count; i++)
                {
                    if (skills[i].IsDrawAnimationInProgress)
                    {
                        isAnimating = true;
                        break;
                    }
                }
                if (isAnimating)
                {
                    yield return null;
                }
            }

            if (onTaskDone != null) onTaskDone();
            yield break;
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Once the target card is ready, the game time scale drops to GameManager.PausedTimeScale
        /// while the player taps.
        /// </summary>
        protected override void TargetButtonReady(InteractableElement x)
        {
            Time.timeScale = Core.GameManager.PausedTimeScale;
        }

        /// <summary>
        /// Returns false while GUIGameplay is missing or the first cards are not yet drawn. Only
        /// elements bound through a BindingContext to a GUIGameplayHUDSkill with a non-null skill
        /// can match.
        /// </summary>
        protected override bool ButtonSelector(InteractableElement x)
        {
            if (x.Interactable == false) return false;

            if (Singleton<GUIGameplay>.instance != null
                && Singleton<GUIGameplay>.instance.HUD.HUDSkills.IsFirstCardsDrawn == true)
            {
                var e = x.GetComponent<BindingContext>();
                if (e != null && e.DataType == typeof(GUIGameplayHUDSkill))
                {
                    var skill = (GUIGameplayHUDSkill)e.DataInstance;
                    if (skill == null) return false;
                    if (skill.skill == null) return false;

                    // Cooldown must be exactly 0, so a card with any cooldown left, however small,
                    // is skipped.
                    return
                        skill.Enabled == true &&
                        skill.IsDrawAnimationInProgress == false &&
                        skill.CooldownLeft01 == 0 &&
                        skill.skill.PackageName == packageName;
                }
            }
            return false;
        }
    }
}
