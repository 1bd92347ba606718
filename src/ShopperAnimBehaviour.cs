/*
 * On each state machine entry, starts a random speech text animation once the scheduled time has
 * passed, the shopper can show a speech bubble and the chest group isn't visible, then schedules
 * the next one 20 to 40 seconds later; leaving the state machine turns the flag off.
 */
using UnityEngine;

public class ShopperAnimBehaviour : StateMachineBehaviour {
    private float minTextInterval = 20f;
    private float maxTextInterval = 40f;

    private float lastTextTime;
    private float nextTextTime;

    private const int textAnimationsCount = 5;

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
        if (nextTextTime < Time.time && Singleton<GUIBuild>.instance != null &&
            Singleton<GUIBuild>.instance.Shop.shopperController.CanShowSpeechBubble &&
            !DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.IsVisible) {
            animator.SetBool("ShowTextAnimation", true);
            nextTextTime = Time.time + Random.Range(minTextInterval, maxTextInterval);
            // Integer Random.Range excludes its upper bound, giving values 1 to 4.
            animator.SetInteger("RandomTextAnimation", Random.Range(1, textAnimationsCount));
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        if (animator.GetBool("ShowTextAnimation"))
            animator.SetBool("ShowTextAnimation", false);
    }

    private void OnEnable() {
        nextTextTime = Time.time + Random.Range(minTextInterval, maxTextInterval);
    }
}
