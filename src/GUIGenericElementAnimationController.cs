/*
 * Plays staged Show, Hide and Click animations on a set of GenericAnimator targets, which are
 * either assigned or gathered from children in Start, where they are also deactivated.
 * ShowElements and HideElements each start a coroutine that waits for the end of the frame, steps
 * through the targets with delayBetweenElements between them, and then invokes the caller's
 * callback. Hiding turns InteractableElement input off before it starts, and showing turns it back
 * on at the end, so targets can't be clicked while they leave or enter. The
 * isHidingCoroutineRunning flag lets OnDisable still raise onElementsHide when the object is
 * disabled partway through a hide.
 */
using Animations;
using System;
using System.Collections;
using UIPro;
using UnityEngine;

public class GUIGenericElementAnimationController : MonoBehaviour
{
    /// <summary>
    /// Raised when a hide pass ends, or from OnDisable if the object is disabled while one is
    /// running.
    /// </summary>
    public event Action onElementsHide;
    /// <summary>
    /// Play order follows the array order; when this is empty or unassigned, Start fills it from
    /// the children.
    /// </summary>
    public GenericAnimator[] animationTargets;
    public bool doShow = true;
    public bool doHide = true;
    public bool doClick = true;
    /// <summary>
    /// When set, ShowElements shows the even indexes first and then the odd ones.
    /// </summary>
    public bool Do2ndAnimation;
    public float delayBetweenElements;
    public float showDelay;

    /// <summary>
    /// True only while HideElementsCoroutine runs, so OnDisable can tell that a hide was cut short.
    /// </summary>
    private bool isHidingCoroutineRunning = false;

    public void ShowElements(Action onFinishCallback = null)
    {
        StartCoroutine(ShowElementsCoroutine(onFinishCallback));
    }

    public void HideElements(Action onFinishCallback = null)
    {
        // Coroutines can't be started on an inactive object, so when the object or this component
        // is off nothing happens here and the callback is never invoked.
        if (gameObject.activeSelf && enabled)
        {
            foreach (var element in animationTargets)
            {
                var interactableElement = element.GetComponent<InteractableElement>();
                if (interactableElement)
                {
                    interactableElement.Interactable = false;
                }
            }
            StartCoroutine(HideElementsCoroutine(onFinishCallback));
        }
    }

    public void ClickElement(int ix)
    {
        if (!doClick)
        {
            return;
        }
        // Indexes at or past the end only log a warning; the target is activated first because an
        // Animator on an inactive object does not play.
        if (ix >= animationTargets.Length)
        {
            Debug.LogWarning("Not found animation target with index: " + ix);
            return;
        }

        CheckForGameObjectActivity(animationTargets[ix]);
        animationTargets[ix].Animator.Play("Click");
    }

    protected virtual void Start()
    {

        if (animationTargets == null || animationTargets.Length <= 0)
        {
            // Passing true includes inactive children, and the search also covers this object
            // itself.
            animationTargets = GetComponentsInChildren<GenericAnimator>(true);
        }
        // Targets start hidden and are activated only when a show or a click reaches them.
        foreach (var animationTarget in animationTargets)
        {
            animationTarget.gameObject.SetActive(false);
        }

    }

    protected virtual void OnDisable()
    {
        // Listeners still hear that the hide ended even though the coroutine never got to raise
        // the event.
        if (isHidingCoroutineRunning && onElementsHide != null)
        {
            onElementsHide.Invoke();
            isHidingCoroutineRunning = false;
        }
        // Resets every target to inactive so the next show starts from a hidden state.
        foreach (var animationTarget in animationTargets)
        {
            animationTarget.gameObject.SetActive(false);
        }
    }

    protected void CheckForGameObjectActivity(GenericAnimator ga)
    {
        if (!ga.gameObject.activeSelf)
        {
            ga.gameObject.SetActive(true);
        }
    }

    private IEnumerator ShowElementsCoroutine(Action onFinishCallback = null)
    {
        // The first element waits for the end of the frame and then for showDelay.
        yield return new WaitForEndOfFrame();

        yield return new WaitForSeconds(showDelay);
        if (!Do2ndAnimation)
        {
            for (int i = 0; i < animationTargets.Length; i++)
            {
                CheckForGameObjectActivity(animationTargets[i]);
                if (doShow && animationTargets[i].Animator)
                {
                    var prom = animationTargets[i].GetComponent<GUIBuildPromotionsButtons>();
                    if (prom)
                    {
                        prom.Show();
                    }
                    animationTargets[i].Animator.Play("Show");
                }
                if (delayBetweenElements > 0)
                {
                    yield return new WaitForSeconds(delayBetweenElements);
                }
            }
        }
        else
        {
            // Example with five targets: 0, 2 and 4 show first, then 1 and 3, with each followed
            // by delayBetweenElements when it is positive.
            for (int i = 0; i < animationTargets.Length; i += 2)
            {
                CheckForGameObjectActivity(animationTargets[i]);
                if (doShow && animationTargets[i].Animator)
                {
                    animationTargets[i].Animator.Play("Show");
                }
                if (delayBetweenElements > 0)
                {
                    yield return new WaitForSeconds(delayBetweenElements);
                }
            }

            for (int i = 1; i < animationTargets.Length; i += 2)
            {
                CheckForGameObjectActivity(animationTargets[i]);
                if (doShow && animationTargets[i].Animator)
                {
                    animationTargets[i].Animator.Play("Show");
                }
                if (delayBetweenElements > 0)
                {
                    yield return new WaitForSeconds(delayBetweenElements);
                }
            }
        }

        // Re-enables the input that HideElements turned off, and only after every target has
        // started its Show.
        foreach (var animationTarget in animationTargets)
        {
            InteractableElement interactableElement = animationTarget.GetComponent<InteractableElement>();
            if (interactableElement)
            {
                interactableElement.Interactable = true;
            }
        }

        if (onFinishCallback != null)
        {
            onFinishCallback.Invoke();
        }
    }

    private IEnumerator HideElementsCoroutine(Action onFinishCallback = null)
    {
        isHidingCoroutineRunning = true;
        yield return new WaitForEndOfFrame();

        GUIBuildPromotionsButtons prom = null;
        // Each target waits delayBetweenElements after its Hide, even when doHide is off or the
        // wait is zero. prom keeps the first GUIBuildPromotionsButtons found among the animated
        // targets.
        foreach (var animationTarget in animationTargets)
        {
            if (doHide && animationTarget.Animator)
            {
                if (prom == null)
                {
                    prom = animationTarget.GetComponent<GUIBuildPromotionsButtons>();
                }
                animationTarget.Animator.Play("Hide");
            }
            yield return new WaitForSeconds(delayBetweenElements);
        }
        // After the last element, waits for the length of the clip now playing on layer 0 of the
        // first target, which is taken as the time the hide needs to finish.
        if (animationTargets.Length > 0 && animationTargets[0].Animator && animationTargets[0].Animator.GetCurrentAnimatorClipInfo(0).Length > 0)
        {
            yield return new WaitForSeconds(animationTargets[0].Animator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
        }
        else
        {
            Debug.LogWarning("AnimationTargets array is empty or there is no clip info, but you're still trying to animate");
        }

        // prom.Hide runs only after that wait, so the promotion buttons hide after the animations.
        if (prom)
        {
            prom.Hide();
        }

        // The flag is cleared before the event fires so that OnDisable will not raise
        // onElementsHide a second time.
        isHidingCoroutineRunning = false;
        if (onElementsHide != null)
        {
            onElementsHide.Invoke();
        }
        if (onFinishCallback != null)
        {
            onFinishCallback.Invoke();
        }
    }
}
