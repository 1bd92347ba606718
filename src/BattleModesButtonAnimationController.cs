using UnityEngine;
using UIPro;

public class BattleModesButtonAnimationController : MonoBehaviour {
    private bool isPressed;
    private Animator anim;
    InteractableElement ie;

    const string idleAnimName = "Idle";
    const string pressedAnimName = "Pressed";
    const string selectedAnimName = "Selected";
    const string disabledAnimName = "Disabled";

    void Awake () {
		ie = GetComponent<InteractableElement>();
		anim = GetComponent<Animator>();
		ie.eventPointerDown += EventPointerDown;
		ie.eventPointerUp += EventPointerUp;
	}


	void EventPointerUp (UnityEngine.EventSystems.PointerEventData eventdata, bool ismainpointer) {
		// Process pointer up event only when pointer down was triggered by valid pointer
		if (!InteractableElement.GUIMultitouchInteractivityCheck(eventdata))
			return;
		anim.Play(idleAnimName);
        // Clearing the flag lets the next valid pointer down play Pressed again.
        isPressed = false;
	}

	void EventPointerDown (UnityEngine.EventSystems.PointerEventData eventData, bool isMainPointer) {
		// Process pointer down event only when pointer down was triggered by valid pointer
		if (!InteractableElement.GUIMultitouchInteractivityCheck(eventData))
			return;
		// Animation trigger
        if (!isPressed)
        {
			// Guarded by isPressed so repeated valid pointer downs before a release play Pressed
			// only once.
			anim.Play (pressedAnimName);
            isPressed = true;
        }
    }

    void OnDestroy () {
		// Removes the handlers added in Awake so the InteractableElement keeps no delegates to
		// this destroyed component.
		ie.eventPointerDown -= EventPointerDown;
		ie.eventPointerUp -= EventPointerUp;
    }
}
