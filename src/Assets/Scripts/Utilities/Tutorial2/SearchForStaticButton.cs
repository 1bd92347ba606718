/*
 * Finds a button by its GameObject name and its full hierarchy name, and reports it through the
 * onButtonFound callback given to AbsSearchForButton.
 */
using System;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SearchForStaticButton : AbsSearchForButton
    {
        public string buttonFullName;
        public string buttonShortName;

        public SearchForStaticButton(string buttonShortName, string buttonFullName, Action<InteractableElement> onButtonFound) : base(onButtonFound)
        {
            this.buttonShortName = buttonShortName;
            this.buttonFullName = buttonFullName;
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }


        /// <summary>
        /// Both names must be equal; interactability is not checked here.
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
