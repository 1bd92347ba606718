/*
 * Plays press feedback on menu buttons by listening to global pointer-down and pointer-up events.
 * A target animates only when its object is the event system's currently selected object. On
 * pointer down the target plays Pressed and is marked pressed. On pointer up it returns to Idle
 * only if it was marked, so a release without a matching press does nothing.
 */
using UnityEngine;

public class GUIBuildMainMenuAnimationsController : GUIGenericElementAnimationController
{
    private const string idleAnimName = "Idle";
    private const string pressedAnimName = "Pressed";
    private const string selectedAnimName = "Selected";
    private const string disabledAnimName = "Disabled";

    private void Awake()
    {
        Singleton<PointerController>.instance.eventMainPointerDown += EventMainPointerDown;
        Singleton<PointerController>.instance.eventMainPointerUp += EventMainPointerUp;
    }

    private void EventMainPointerDown(int pointerid, Vector2 screenpos)
    {
        foreach (Animations.GenericAnimator animationTarget in animationTargets)
        {
            if (animationTarget.gameObject == Singleton<PointerController>.instance.EventSystem.currentSelectedGameObject)
            {
                animationTarget.Animator.Play(pressedAnimName);
                animationTarget.isPressed = true;
            }
        }
    }

    private void EventMainPointerUp(int pointerid, Vector2 screenpos)
    {
        foreach (Animations.GenericAnimator animationTarget in animationTargets)
        {
            if (animationTarget.gameObject == Singleton<PointerController>.instance.EventSystem.currentSelectedGameObject && animationTarget.isPressed)
            {
                animationTarget.Animator.Play(idleAnimName);
                animationTarget.isPressed = false;
            }
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes only when the controller instance still evaluates true, since it may
        // already be gone at teardown.
        if (Singleton<PointerController>.instance)
        {
            Singleton<PointerController>.instance.eventMainPointerDown -= EventMainPointerDown;
            Singleton<PointerController>.instance.eventMainPointerUp -= EventMainPointerUp;
        }
    }
}
