/*
 * Makes the player tap one given InteractableElement. It stores the element as the stage's focused
 * UI element, focuses the tutorial decorator on it and optionally attaches a pointer. It then
 * waits until the element is clicked or alternativeConditionToContinue returns true. The click
 * handler is subscribed only for that wait, and the pointer is detached at the end. Focus is
 * turned off and actionAfterFocusOff runs only inside the click handler, so both are skipped when
 * the alternative condition ends the wait.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UIPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Utilities.Tutorial2
{
    internal class PlayerTapOnInteractable : Task
    {
        public Action actionBeforeFocusOn;
        public Action actionAfterFocusOff;


        public GUIPointer guiPointer;

        //Used for custom continue conditions without requireing clicking
        public Func<bool> alternativeConditionToContinue;

        private UIPro.InteractableElement interactableElement;

        public PlayerTapOnInteractable(UIPro.InteractableElement interactableElement, GUIPointer guiPointer = null, Action actionBeforeFocusOn = null, Action actionAfterFocusOff = null, Func<bool> alternativeConditionToContinue = null)
        {
            this.interactableElement = interactableElement;
            this.guiPointer = guiPointer;
            this.actionBeforeFocusOn = actionBeforeFocusOn;
            this.actionAfterFocusOff = actionAfterFocusOff;
            this.alternativeConditionToContinue = alternativeConditionToContinue;
        }

        public IEnumerator Run(Action onTaskDone = null)
        {
            // The element is stored only when a tutorial stage is active; PlayerPlaceBuilding
            // reads it back to find a card's buttons.
            if (PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage != null)
            {
                PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedUIElement = interactableElement.gameObject;
            }

            if (actionBeforeFocusOn != null) actionBeforeFocusOn();
            RectTransform ieRT = interactableElement.GetComponent<RectTransform>();
            PersistentSingleton<TutorialDecorator>.instance.GUIFocusOn(ieRT);

            // With AtTarget the pointer's Target is set, and with Follower its TargetToFollow is
            // set, to the element's RectTransform. Simple is rejected and the field is set to
            // null, so this instance has no pointer from then on. Any other type is only logged
            // and is still attached.
            if (guiPointer != null)
            {
                if (guiPointer.AttachType == GUIPointerAttachType.Simple)
                {
                    Debug.LogError("GUIPointer in PlayerTapOnInteractable don't support GUIPointerAttachType.Simple!");
                    guiPointer = null;
                }
                else if (guiPointer.AttachType == GUIPointerAttachType.AtTarget)
                {
                    guiPointer.Target = ieRT;
                }
                else if (guiPointer.AttachType == GUIPointerAttachType.Follower)
                {
                    guiPointer.TargetToFollow = ieRT;
                }
                else
                {
                    Debug.Log("Unknown GUIPointerAttachType: " + guiPointer.AttachType);
                }

                if (guiPointer != null)
                {
                    PersistentSingleton<TutorialDecorator>.instance.AttachGUIPointer(guiPointer);
                }
            }

            bool isClicked = false;
            InteractableElement.PointerEvent pe = null;
            // The handler is kept in a local so that the same delegate instance can be removed
            // from eventPointerClick afterward.
            pe = new InteractableElement.PointerEvent((PointerEventData data, bool isMain) =>
            {
                // When multitouch is enabled, clicks from non-main pointers are ignored; when it
                // is disabled, any pointer counts.
                if (!isMain && InteractableElement.isMultiTouchEnabled) return;

                isClicked = true;

                PersistentSingleton<TutorialDecorator>.instance.GUIFocusOff();

                if (actionAfterFocusOff != null) actionAfterFocusOff();
            });
            interactableElement.eventPointerClick += pe;

            // WaitUntil checks the condition every frame, and the alternative condition is
            // evaluated only when it is set.
            yield return new UnityEngine.WaitUntil(() =>
            {
                return isClicked || (alternativeConditionToContinue != null && alternativeConditionToContinue());
            });

            interactableElement.eventPointerClick -= pe;
            // The pointer is detached by its Type, and only if it survived the attach-type check
            // above.
            if (guiPointer != null)
            {
                PersistentSingleton<TutorialDecorator>.instance.DettachPointer(guiPointer.Type);
            }
            if (onTaskDone != null) onTaskDone();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
