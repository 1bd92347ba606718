/*
 * Finds the album card with a given base code name and reports it through the onButtonFound
 * callback, which goes to AbsSearchForButton; only the selector is defined here.
 */
using System;
using Newtonsoft.Json;
using Foundation.Databinding;
using UIPro;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    public class SearchForCardInAlbum : AbsSearchForButton
    {
        public string baseCodeName;
        public SearchForCardInAlbum(string baseCodeName, Action<InteractableElement> onButtonFound) : base(onButtonFound)
        {
            this.baseCodeName = baseCodeName;
        }

        public override string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        // If a BindingContext & CollectiveCard with BaseCodeName matches
        protected override bool ButtonSelector(InteractableElement x)
        {
            // Non-interactable elements never match. While GUIBuild is missing or its card view is
            // hidden, every element is rejected.
            if (x.Interactable == false) return false;

            if (Singleton<GUIBuild>.instance != null
                && Singleton<GUIBuild>.instance.Cards.IsVisible == true)
            {
                var e = x.GetComponent<BindingContext>();
                if (e != null && e.DataType == typeof(CollectionCard))
                {
                    var card = (CollectionCard)e.DataInstance;
                    if (card == null) return false;

                    // The base code name must match exactly, including case.
                    return card.linkedCard.Card.BaseCodeName == this.baseCodeName;
                }
            }
            return false;
        }
    }
}
