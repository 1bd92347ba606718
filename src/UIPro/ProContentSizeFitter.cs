/*
 * Resizes its own RectTransform on each axis to the minimum or preferred total size reported by a
 * Pro layout group, then asks the layout element to recompute its inputs. Awake picks the object
 * that holds the group and the element: customProLayout's object if set, otherwise this one. Start
 * subscribes this fitter to the update events of each direct child fitter. A child that finishes a
 * resize therefore re-runs its parent's fit, and the change climbs the hierarchy one level per
 * event. OnDestroy removes those subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UIPro
{
    [ExecuteInEditMode]
    public class ProContentSizeFitter : MonoBehaviour, ILayoutController
    {
        /// <summary>
        /// Chooses the target size per axis: None keeps the current sizeDelta, and the other two
        /// read the group's totals.
        /// </summary>
        public enum FitMode
        {
            None,
            MinimumSize,
            PreferedSize
        }

        /// <summary>
        /// When set, the layout group and layout element come from this object's GameObject instead
        /// of the fitter's own; it is read only in Awake.
        /// </summary>
        public IProLayoutGroup customProLayout;
        public FitMode horizontalFit;
        public FitMode verticalFit;

        private ILayoutElement iLayoutElement;
        private IProLayoutGroup iProLayoutGroup;
        private RectTransform rectTransform;
        /// <summary>
        /// Children whose events call back into this fitter, kept so OnDestroy can detach the same
        /// handlers.
        /// </summary>
        private readonly List<ProContentSizeFitter> subscribedChildren = new List<ProContentSizeFitter>();

        private RectTransform RectTransform
        {
            // Fetched on first use and cached afterwards.
            get { return rectTransform ?? (rectTransform = GetComponent<RectTransform>()); }
        }

        private void Awake()
        {
            var layoutGo = customProLayout != null ? customProLayout.ThisGameObject : gameObject;
            iLayoutElement = layoutGo.GetComponent<ILayoutElement>();
            iProLayoutGroup = layoutGo.GetComponent<IProLayoutGroup>();
        }

        private void Start()
        {
            ProContentSizeFitter child = null;
            // Only direct children present when Start runs are subscribed; children added later
            // never trigger this fitter.
            for (int i = 0; i < transform.childCount; i++)
            {
                child = transform.GetChild(i).GetComponent<ProContentSizeFitter>();
                if (child!=null)
                {
                    child.onUpdateVerticalLayout += SetLayoutVertical;
                    child.onUpdateHorizontalLayout += SetLayoutHorizontal;
                    subscribedChildren.Add(child);
                }                   
            }
        }

        /// <summary>
        /// Unsubscribes from every child subscribed in Start, including children reparented since.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var child in subscribedChildren)
            {
                if (child != null)
                {
                    child.onUpdateVerticalLayout -= SetLayoutVertical;
                    child.onUpdateHorizontalLayout -= SetLayoutHorizontal;
                }
            }
            subscribedChildren.Clear();
        }

        public void SetLayoutHorizontal()
        {
            // Outside play mode a fitter whose layout object lacks the group or element does
            // nothing, instead of failing in the editor.
            if (!Application.isPlaying)
            {
                if (iProLayoutGroup == null || iLayoutElement == null)
                {
                    return;
                }
            }
            float layoutSize = 0;

            switch (horizontalFit)
            {
                case FitMode.None:
                    layoutSize = RectTransform.sizeDelta.x;
                    break;
                case FitMode.MinimumSize:
                    // Axis 0 is horizontal in Unity's layout API.
                    layoutSize = iProLayoutGroup.GetTotalMinSize(0);
                    break;
                case FitMode.PreferedSize:
                    layoutSize = iProLayoutGroup.GetTotalPreferredSize(0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Writes only when the sizes differ by more than 0.1. For example, 100 against 100.05
            // keeps 100, while 100 against 102 sets 102, so float noise never rewrites sizeDelta.
            if (Math.Abs(RectTransform.sizeDelta.x - layoutSize) > 0.1f)
            {
                RectTransform.sizeDelta = new Vector2(layoutSize, RectTransform.sizeDelta.y);
            }
            // Runs after the resize so the element's inputs reflect the new width; the event then
            // lets a subscribed parent fitter refit around this one.
            iLayoutElement.CalculateLayoutInputHorizontal();

            if (onUpdateHorizontalLayout != null)
            {
                onUpdateHorizontalLayout();
            }
        }

        /// <summary>
        /// Mirrors SetLayoutHorizontal on axis 1 using sizeDelta.y; the event it raises drives the
        /// parent's SetLayoutVertical.
        /// </summary>
        public void SetLayoutVertical()
        {
            if (!Application.isPlaying)
            {
                if (iProLayoutGroup == null || iLayoutElement == null)
                {
                    return;
                }
            }
            float layoutSize = 0;

            switch (verticalFit)
            {
                case FitMode.None:
                    layoutSize = RectTransform.sizeDelta.y;
                    break;
                case FitMode.MinimumSize:
                    layoutSize = iProLayoutGroup.GetTotalMinSize(1);
                    break;
                case FitMode.PreferedSize:
                    layoutSize = iProLayoutGroup.GetTotalPreferredSize(1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            if (Math.Abs(RectTransform.sizeDelta.y - layoutSize) > 0.1f)
            {
                RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, layoutSize);
            }
            iLayoutElement.CalculateLayoutInputVertical();

            if (onUpdateVerticalLayout != null)
            {
                onUpdateVerticalLayout();
            }
        }

        public event Action onUpdateHorizontalLayout;
        public event Action onUpdateVerticalLayout;
    }
}
