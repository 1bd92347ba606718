/*
 * Supplies the match rule for an AbsSearchForRectTransform search. A RectTransform qualifies when
 * its name equals rectTransformShortName and its full hierarchy name equals rectTransformFullName.
 * onRectTransformFound is passed to the base class.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class SearchForStaticRectTransform : AbsSearchForRectTransform
    {
        public string rectTransformFullName;
        public string rectTransformShortName;

        public SearchForStaticRectTransform(string rectTransformShortName, string rectTransformFullName, Action<RectTransform> onRectTransformFound)
            : base(onRectTransformFound)
        {
            this.rectTransformShortName = rectTransformShortName;
            this.rectTransformFullName = rectTransformFullName;
        }

        public override string ToJson() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// Uses the same two-part, case-sensitive rule as FocusOnUI.Selector.
        /// </summary>
        protected override bool RectTransformSelector(RectTransform x)
        {
            if (x.transform.name.Equals(rectTransformShortName) && x.transform.FullHierachyName().Equals(rectTransformFullName))
                return true;

            return false;
        }
    }
}
