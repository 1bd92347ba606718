/*
 * Selects the album card in the build screen whose linked card has a given base code name. The tap
 * flow and the spotlight callbacks come from AbsPlayerTapOnButton.
 */
using System;
using Newtonsoft.Json;
using Foundation.Databinding;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    internal class PlayerTapOnCardInAlbum : AbsPlayerTapOnButton
    {
        public string baseCodeName;

        public PlayerTapOnCardInAlbum(string baseCodeName, GUIPointer guiPointer = null, Action actionBeforeSpotlightOn = null, Action actionAfterSpotlightOff = null) : base(guiPointer, actionBeforeSpotlightOn, actionAfterSpotlightOff)
        {
            this.baseCodeName = baseCodeName;
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns false unless GUIBuild exists and its Cards view is visible, so no card matches
        /// while the album is hidden. Only CollectionCard bindings are compared, by exact string
        /// equality on BaseCodeName.
        /// </summary>
        protected override bool ButtonSelector(InteractableElement x)
        {
            if (x.Interactable == false) return false;

            if (Singleton<GUIBuild>.instance != null
                && Singleton<GUIBuild>.instance.Cards.IsVisible == true)
            {
                var e = x.GetComponent<BindingContext>();
                if (e != null && e.DataType == typeof(CollectionCard))
                {
                    var card = (CollectionCard)e.DataInstance;
                    if (card == null) return false;

                    return card.linkedCard.Card.BaseCodeName == this.baseCodeName;
                }
            }
            return false;
        }
    }
}
