/*
 * Shows or hides the assigned arrow renderer by toggling its enabled flag; both calls do nothing
 * when no renderer is assigned.
 */
using UnityEngine;

namespace Animations
{
    public class BalistaAnimator : GenericAnimator
    {
        public Renderer arrowRenderer;

        public void ShowArrow()
        {
            if (arrowRenderer)
            {
                arrowRenderer.enabled = true;
            }
        }

        public void HideArrow()
        {
            if (arrowRenderer)
            {
                arrowRenderer.enabled = false;
            }
        }
    }
}
