/*
 * Selects the hand skill card by SkillCategory rather than by package name. Only the target choice
 * is defined here; Run and the tap flow come from AbsPlayerTapOnButton.
 */
using System;
using Foundation;
using Foundation.Databinding;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerTapOnCardBySkillCategory : AbsPlayerTapOnButton
    {
        public SkillCategory cardCategory;

        public PlayerTapOnCardBySkillCategory(SkillCategory cardCategory, GUIPointer guiPointer = null) : base(guiPointer)
        {
            this.cardCategory = cardCategory;
        }


        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// The card must be interactable, enabled, out of its draw animation and at zero cooldown,
        /// and its skill category must equal cardCategory. With cardCategory set to Undefined, a
        /// card matches only if its own category is also Undefined.
        /// </summary>
        protected override bool ButtonSelector(InteractableElement x)
        {
            if (x.Interactable == false) return false;

            // With Undefined as the category, or Special (the hero's card, which is not drawn), the
            // check runs even before the first cards are drawn; any other category waits for that
            // draw.
            if (Singleton<GUIGameplay>.instance != null
                && (cardCategory == SkillCategory.Undefined || cardCategory == SkillCategory.Special || Singleton<GUIGameplay>.instance.HUD.HUDSkills.IsFirstCardsDrawn == true))
            {
                var e = x.GetComponent<BindingContext>();
                if (e != null && e.DataType == typeof(GUIGameplayHUDSkill))
                {
                    var skill = (GUIGameplayHUDSkill)e.DataInstance;
                    if (skill == null) return false;
                    if (skill.skill == null) return false;

                    return
                        skill.Enabled == true &&
                        skill.IsDrawAnimationInProgress == false &&
                        skill.CooldownLeft01 == 0 &&
                        skill.skill.Category == cardCategory;
                }
            }
            return false;
        }
    }
}
