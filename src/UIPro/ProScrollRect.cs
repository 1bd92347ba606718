/*
 * Extends ScrollRect with optional per-axis limits on how far the content may be dragged past the
 * viewport edges. Start registers CheckElasticityLimits on onValueChanged. After every scroll
 * change, the content's anchoredPosition is checked, and if it overshoots the configured offset at
 * either edge it is snapped back to exactly that offset. When the content is smaller than the
 * view, the view's size stands in for the content's size, so the content is treated as filling the
 * viewport.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIPro
{
    [AddComponentMenu("UIPro/ProScrollRect")]
    public class ProScrollRect : ScrollRect
    {
        /// <summary>
        /// Enables the horizontal clamp; horizontalElasticOffset is the largest gap allowed between
        /// a content edge and the matching viewport edge.
        /// </summary>
        public bool limitElasticityHorizontal;
        public float horizontalElasticOffset;
        public bool limitElasticityVertical;
        public float verticalElasticOffset;

        /// <summary>
        /// Viewport size minus content size on each axis, refreshed on every check; a positive
        /// value means the content is smaller than the view.
        /// </summary>
        private float viewsWidthDelta;
        private float viewsHeightDelta;

        protected override void Start()
        {
            base.Start();
            onValueChanged.AddListener(CheckElasticityLimits);

        }

        /// <summary>
        /// The position argument is unused; the method reads content and viewRect directly.
        /// </summary>
        private void CheckElasticityLimits (Vector2 position)
        {
            if (limitElasticityHorizontal)
            {
                if (viewsWidthDelta != viewRect.rect.width - content.rect.width)
                {
                    viewsWidthDelta = viewRect.rect.width - content.rect.width;
                }
                if(viewsWidthDelta>0)
                {
                    // Left edge check. anchoredPosition minus pivot times width, plus anchorMin
                    // times view width, gives the content's left edge measured from the view's
                    // left edge, and it is clamped when above the offset. Example: with view 400,
                    // content 600, pivot 0, anchorMin 0 and offset 50, an x of 80 becomes 50.
                    if (content.anchoredPosition.x-content.pivot.x*(viewRect.rect.width) > horizontalElasticOffset-content.anchorMin.x*viewRect.rect.width)
                    {
                        content.anchoredPosition = new Vector2(horizontalElasticOffset + content.pivot.x*(viewRect.rect.width)-content.anchorMin.x*viewRect.rect.width, content.anchoredPosition.y);
                    }
                }
                else
                {
                    // Same left edge check, taking the content's sizeDelta.x as its width.
                    if (content.anchoredPosition.x-content.pivot.x*(content.sizeDelta.x) > horizontalElasticOffset-content.anchorMin.x*viewRect.rect.width)
                    {
                        content.anchoredPosition = new Vector2(horizontalElasticOffset + content.pivot.x*(content.sizeDelta.x)-content.anchorMin.x*viewRect.rect.width, content.anchoredPosition.y);
                    }
                }
                if (viewsWidthDelta>0)
                {
                    // Right edge check: the left edge plus the width must not fall below the view
                    // width minus the offset. With the numbers above, any x below -250 (where the
                    // right edge sits at 350) is set to -250.
                    if (content.anchoredPosition.x-content.pivot.x*(viewRect.rect.width) + viewRect.rect.width < -horizontalElasticOffset - content.anchorMin.x * (viewRect.rect.width) + viewRect.rect.width)
                    {
                        content.anchoredPosition = new Vector2(-horizontalElasticOffset + content.pivot.x*(viewRect.rect.width)-content.anchorMin.x*(viewRect.rect.width)- viewRect.rect.width + viewRect.rect.width, content.anchoredPosition.y);
                    }
                }
                else
                {
                    // Same right edge check with sizeDelta.x as the content width; the assigned
                    // value solves the inequality for anchoredPosition.x.
                    if (content.anchoredPosition.x-content.pivot.x*(content.sizeDelta.x) + content.sizeDelta.x < -horizontalElasticOffset - content.anchorMin.x * (viewRect.rect.width) + viewRect.rect.width)
                    {
                        content.anchoredPosition = new Vector2(-horizontalElasticOffset + content.pivot.x*(content.sizeDelta.x)-content.anchorMin.x*(viewRect.rect.width)- content.sizeDelta.x + viewRect.rect.width, content.anchoredPosition.y);
                    }
                }
            }
            // Repeats the horizontal logic on y using pivot.y, anchorMin.y and
            // verticalElasticOffset. The first check stops the content's bottom edge rising more
            // than the offset above the view's bottom, and the second stops its top edge dropping
            // more than the offset below the view's top.
            if (limitElasticityVertical)
            {
                if (viewsHeightDelta!= viewRect.rect.height - content.rect.height)
                {
                    viewsHeightDelta = viewRect.rect.height - content.rect.height;
                }
                if (viewsHeightDelta>0)
                {
                    if (content.anchoredPosition.y-content.pivot.y*(viewRect.rect.height) > verticalElasticOffset-content.anchorMin.y*viewRect.rect.height)
                    {
                        content.anchoredPosition = new Vector2(content.anchoredPosition.x, verticalElasticOffset + content.pivot.y*(viewRect.rect.height)-content.anchorMin.y*viewRect.rect.height);
                    }
                }
                else
                {
                    if (content.anchoredPosition.y-content.pivot.y*(content.sizeDelta.y) > verticalElasticOffset-content.anchorMin.y*viewRect.rect.height)
                    {
                        content.anchoredPosition = new Vector2(content.anchoredPosition.x, verticalElasticOffset + content.pivot.y*(content.sizeDelta.y)-content.anchorMin.y*viewRect.rect.height);
                    }
                }
                if (viewsHeightDelta>0)
                {
                    if (content.anchoredPosition.y-content.pivot.y*(viewRect.rect.height) + viewRect.rect.height < -verticalElasticOffset - content.anchorMin.y * (viewRect.rect.height) + viewRect.rect.height)
                    {
                        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -verticalElasticOffset + content.pivot.y*(viewRect.rect.height)-content.anchorMin.y*(viewRect.rect.height) - viewRect.rect.height + viewRect.rect.height);
                    }
                }
                else
                {
                    if (content.anchoredPosition.y-content.pivot.y*(content.sizeDelta.y) + content.sizeDelta.y < -verticalElasticOffset - content.anchorMin.y * (viewRect.rect.height) + viewRect.rect.height)
                    {
                        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -verticalElasticOffset + content.pivot.y*(content.sizeDelta.y)-content.anchorMin.y*(viewRect.rect.height) - content.sizeDelta.y + viewRect.rect.height);
                    }
                }
            }
        }
    }
}
