/*
 * Waits for a tap on a button found by its GameObject name together with its full hierarchy name.
 * The pointer, the spotlight callbacks and the alternative continue condition are all passed to
 * AbsPlayerTapOnButton.
 */
using System;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerTapOnStaticButton : AbsPlayerTapOnButton
    {
        public string buttonFullName;
        public string buttonShortName;

        public PlayerTapOnStaticButton(string buttonShortName, string buttonFullName, GUIPointer guiPointer = null, Action actionBeforeSpotlightOn = null, Action actionAfterSpotlightOff = null, Func<bool> alternativeConditionToContinue = null) : base(guiPointer, actionBeforeSpotlightOn, actionAfterSpotlightOff, alternativeConditionToContinue)
        {
            this.buttonShortName = buttonShortName;
            this.buttonFullName = buttonFullName;
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Both names must match exactly. Unlike the card selectors, this check does not test
        /// whether the element is interactable.
        /// </summary>
        protected override bool ButtonSelector(InteractableElement e)
        {
            if (e.transform.name.Equals(buttonShortName) && e.transform.FullHierachyName().Equals(buttonFullName))
            {
                return true;
            }
            return false;
        }
    }
}
