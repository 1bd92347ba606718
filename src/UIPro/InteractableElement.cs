/*
 * Turns Unity EventSystem pointer callbacks into two sets of events. The always-called set also
 * receives the Interactable flag, and the normal set is raised only while Interactable is true.
 * Each callback first passes a multitouch gate chosen by ItIsNotGUIElement. Pointer-down stores a
 * Pointer under its pointerId, and Update polls each entry for hold and drag events. Exit and
 * enter pause and resume that polling, and pointer-up raises the stop events and removes the
 * entry. Static flags act on every instance, and ProperPosition rescales positions to a canvas
 * found through GUI singletons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

namespace UIPro
{
    /// <summary>
    /// Hold and drag state is tracked whatever Interactable is; only the normal events are
    /// suppressed when it is false.
    /// </summary>
    public class InteractableElement : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler
    {
        /// <summary>
        /// CallEvent maps each value to one always-called event and one normal event of the same
        /// name.
        /// </summary>
        public enum InputEvent
        {
            OnEnter, 
            OnExit,
            OnDown,
            OnUp,
            OnClick,
            OnHoldStart,
            OnHolding,
            OnHoldStop,
            OnDragStart,
            OnDragMove,
            OnDragStop
        }

        public delegate void PointerEvent(PointerEventData eventData, bool isMainPointer);

        /// <summary>
        /// Handlers receive the current Interactable value, so they can react differently to a
        /// disabled element.
        /// </summary>
        public delegate void AlwaysCalledPointerEvent(PointerEventData eventData, bool isMainPointer, bool interactable);

        // Input events which are called
        // even while elements interactable value is set to false
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerEnter;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerExit;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerDown;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerUp;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerClick;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerHoldStart;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerHolding;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerHoldStop;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerDragStart;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerDragMove;
        public event AlwaysCalledPointerEvent eventAlwaysCalledPointerDragStop;

        /// <summary>
        /// These are raised only when Interactable is true and ignoreAnyInteraction is false.
        /// </summary>
        public event PointerEvent eventPointerEnter;
        public event PointerEvent eventPointerExit;
        public event PointerEvent eventPointerDown;
        public event PointerEvent eventPointerUp;
        public event PointerEvent eventPointerClick;
        public event PointerEvent eventPointerHoldStart;
        public event PointerEvent eventPointerHolding;
        public event PointerEvent eventPointerHoldStop;
        public event PointerEvent eventPointerDragStart;
        public event PointerEvent eventPointerDragMove;
        public event PointerEvent eventPointerDragStop;
        /// <summary>
        /// This is a plain delegate field rather than an event. The Interactable setter invokes it
        /// on every assignment, even when the value does not change.
        /// </summary>
        public Action<bool> eventInteractableChanged;

        // It is used to track if a pointer with an id values has already click down
        class Pointer
        {
            /// <summary>
            /// This is the object passed to OnPointerDown. Update reads delta and position from
            /// this stored object on each frame instead of from a fresh event.
            /// </summary>
            public PointerEventData eventData;
            /// <summary>
            /// wasExit is set after an exit while doNotStopUpdateOnExit is false, and it makes
            /// Update skip the entry until the pointer re-enters.
            /// </summary>
            public bool isHolding = false, isDragging = false, wasExit = false;
            /// <summary>
            /// The time comes from Time.realtimeSinceStartup, so hold timing ignores
            /// Time.timeScale.
            /// </summary>
            public float downTime = 0;
            /// <summary>
            /// The position is stored in canvas units via ProperPosition, the same units the drag
            /// check uses.
            /// </summary>
            public Vector2 downPos = Vector2.zero;
        }
        /// <summary>
        /// Holds one entry per pointerId from down until up; OnDisable empties it.
        /// </summary>
        Dictionary<int, Pointer> currentPointers = new Dictionary<int, Pointer>();

        /// <summary>
        /// This is false by default, so GUI elements ignore every pointer except the main one until
        /// this flag and isMultiTouchEnabled are both true.
        /// </summary>
        public static bool isMultiTouchEnabledOnGUI = false;

        public bool showAdvanceOptions = false;

        /// <summary>
        /// Selects which gate the handlers use: the scene check when true, the GUI check when
        /// false.
        /// </summary>
        public bool ItIsNotGUIElement = false;

        /// <summary>
        /// When true, exit and enter raise only OnExit and OnEnter. wasExit is never set, so hold
        /// and drag polling and events continue while the pointer is outside.
        /// </summary>
        public bool doNotStopUpdateOnExit = false;
        /// <summary>
        /// Minimum duration for "holding" input event to be fired
        /// </summary>
        [HideInInspector]
        public float minHoldTime = 0.5f;

        /// <summary>
        /// Minimum move delta to be considered as "dragging"
        /// </summary>
        [HideInInspector]
        public float minDragDistance = 10;

        /// <summary>
        /// Shared by all instances. When true, neither part of any event is raised, though the
        /// debug line in CallEvent is still written.
        /// </summary>
        public static bool ignoreAnyInteraction = false;

        /// <summary>
        /// Master switch: when false, only main pointers pass either gate, whatever the GUI and
        /// scene flags say.
        /// </summary>
        public static bool isMultiTouchEnabled = true;
        public static bool isMultiTouchEnabledOnScene = true;

        /// <summary>
        /// Assigning this field directly, as the inspector does, bypasses the Interactable setter
        /// and does not invoke eventInteractableChanged.
        /// </summary>
        [SerializeField]
        private bool interactable = true;
        public bool Interactable
        {
            get
            {
                return interactable;
            }
            set
            {
                interactable = value;
                if (eventInteractableChanged != null)
                {
                    eventInteractableChanged(Interactable);
                }
            }
        }

        /// <summary>
        /// Checks if the pointer is the main pointer
        /// </summary>
        /// <param name="eventData"></param>
        /// <returns></returns>
        public static bool IsMainPointer(PointerEventData eventData)
        {
            // In EventSystem numbering, -1 is the left mouse button and 0 the first touch; every
            // other id counts as a secondary pointer.
            return eventData.pointerId == 0 || eventData.pointerId == -1;
        }

        public static bool GUIMultitouchInteractivityCheck(PointerEventData eventData)
        {
            // For example, a second finger with pointerId 1 passes only if isMultiTouchEnabled and
            // isMultiTouchEnabledOnGUI are both true. The main pointer always passes.
            return IsMainPointer(eventData) || (isMultiTouchEnabled && isMultiTouchEnabledOnGUI);
        }

        public static bool SceneMultitouchInteractivityCheck(PointerEventData eventData)
        {
            return IsMainPointer(eventData) || (isMultiTouchEnabled && isMultiTouchEnabledOnScene);
        }

        public static Vector2 ProperPosition(Vector2 eventDataPosition)
        {
            // The canvas lookup runs on every call. With a 1920×1080 screen and a 960×540 canvas,
            // position (960, 540) becomes (480, 270). If no canvas is found, the position is
            // returned unchanged.
            SearchForCanvasRT();
            if (canvasRT)
            {
                return new Vector2(eventDataPosition.x / Screen.width * canvasRT.sizeDelta.x, 
                                   eventDataPosition.y / Screen.height * canvasRT.sizeDelta.y);
            }
            else
            {
                return eventDataPosition;
            }
        }

        /// <summary>
        /// Tries GUIBuild, GUIGameplay, GUIMenu and GUICommon in that order, then a single
        /// scene-wide search. Each singleton step that finds an instance overwrites the static
        /// canvasRT, even with null, and returns only when the result is non-null.
        /// </summary>
        private static void SearchForCanvasRT()
        {
            // First search always
            // if GUIBuild is present 
            if (Singleton<GUIBuild>.instance != null)
            {
                canvasRT = Singleton<GUIBuild>.instance.canvasRectTransform;
                if (canvasRT != null)
                {
                    return;
                }
            }

            // if GUIGameplay is present 
            if (Singleton<GUIGameplay>.instance != null)
            {
                canvasRT = Singleton<GUIGameplay>.instance.canvasRT;
                if (canvasRT != null)
                {
                    return;
                }
            }

            // if GUIMenu is present 
            if (Singleton<GUIMenu>.instance != null && canvasRT != null)
            {
                // Here canvasRT can be non-null only if neither GUIBuild nor GUIGameplay exists.
                // In that case, with a GUIMenu present, the value cached by an earlier call is
                // kept and GUICommon is skipped.
                return;
            }

            // if GUICommon is present 
            if (PersistentSingleton<GUICommon>.instance != null)
            {
                canvasRT = PersistentSingleton<GUICommon>.instance.canvasRT;
                if (canvasRT != null)
                {
                    return;
                }
            }

            // Only once search for any canvas
            if (!wasDoneDeepSearchingForCanvas && canvasRT == null)
            {
                // This search runs at most once, because the static flag is set even when
                // FindObjectOfType returns no Canvas. After that, a missing canvas leaves
                // positions unscaled.
                Canvas canvas = FindObjectOfType<Canvas>();
                if (canvas)
                {
                    canvasRT = canvas.GetComponent<RectTransform>();
                }
                wasDoneDeepSearchingForCanvas = true;
            }
        }

        /// <summary>
        /// Static, so the lookup state is shared by every instance.
        /// </summary>
        static bool wasDoneDeepSearchingForCanvas = false;

        static RectTransform canvasRT;

        /// <summary>
        /// Calls the always called and the normal handlers of the input event
        /// </summary>
        /// <param name="inputEvent"></param>
        /// <param name="eventData"></param>
        void CallEvent(InputEvent inputEvent, PointerEventData eventData)
        {
            // For every event value, the always-called part runs before the normal part.
            switch (inputEvent)
            {
                case InputEvent.OnEnter:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerEnter, eventData);
                    CallEventNormalPart(ref eventPointerEnter, eventData);
                    break;

                case InputEvent.OnExit:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerExit, eventData);
                    CallEventNormalPart(ref eventPointerExit, eventData);
                    break;

                case InputEvent.OnDown:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerDown, eventData);
                    CallEventNormalPart(ref eventPointerDown, eventData);
                    break;

                case InputEvent.OnUp:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerUp, eventData);
                    CallEventNormalPart(ref eventPointerUp, eventData);
                    break;

                case InputEvent.OnClick:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerClick, eventData);
                    CallEventNormalPart(ref eventPointerClick, eventData);
                    break;

                case InputEvent.OnHoldStart:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerHoldStart, eventData);
                    CallEventNormalPart(ref eventPointerHoldStart, eventData);
                    break;

                case InputEvent.OnHolding:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerHolding, eventData);
                    CallEventNormalPart(ref eventPointerHolding, eventData);
                    break;

                case InputEvent.OnHoldStop:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerHoldStop, eventData);
                    CallEventNormalPart(ref eventPointerHoldStop, eventData);
                    break;

                case InputEvent.OnDragStart:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerDragStart, eventData);
                    CallEventNormalPart(ref eventPointerDragStart, eventData);
                    break;

                case InputEvent.OnDragMove:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerDragMove, eventData);
                    CallEventNormalPart(ref eventPointerDragMove, eventData);
                    break;

                case InputEvent.OnDragStop:
                    CallEventAlwaysCalledPart(ref eventAlwaysCalledPointerDragStop, eventData);
                    CallEventNormalPart(ref eventPointerDragStop, eventData);
                    break;
            }

            DebugInfo(inputEvent.ToString(), eventData);
        }

        void CallEventAlwaysCalledPart(ref AlwaysCalledPointerEvent acpe, PointerEventData eventData)
        {
            if (ignoreAnyInteraction)
            {
                return;
            }

            if (acpe != null)
            {
                acpe(eventData, IsMainPointer(eventData), Interactable);
            }
        }

        void CallEventNormalPart(ref PointerEvent pe, PointerEventData eventData)
        {
            if (ignoreAnyInteraction)
            {
                return;
            }

            if (Interactable && pe != null)
            {
                pe(eventData, IsMainPointer(eventData));
            }
        }

        void Update()
        {
            // A pointer that has exited is skipped, while the other pointers in the
            // dictionary still get hold and drag updates this frame.
            foreach (KeyValuePair<int, Pointer> p in currentPointers)
            {
                if (p.Value.wasExit)
                {
                    continue;
                }

                //Check for Holding State
                if (p.Value.isHolding)
                {
                    // OnHolding is checked before OnHoldStart, so the frame that starts a hold
                    // raises only OnHoldStart. OnHolding then follows on each later frame.
                    CallEvent(InputEvent.OnHolding, p.Value.eventData);
                }

                // For example, with a down at 3.0 s and minHoldTime 0.5, the first Update after
                // 3.5 s raises OnHoldStart. No movement is checked, so a hold can run alongside a
                // drag.
                if (!p.Value.isHolding && p.Value.downTime + minHoldTime < Time.realtimeSinceStartup)
                {
                    p.Value.isHolding = true;
                    CallEvent(InputEvent.OnHoldStart, p.Value.eventData);
                }

                //Check for DragMove
                if (p.Value.eventData.delta != Vector2.zero && p.Value.isDragging)
                {
                    CallEvent(InputEvent.OnDragMove, p.Value.eventData);
                }

                //Check for DragStart
                if (!p.Value.isDragging && p.Value.eventData.delta != Vector2.zero && Vector2.Distance(p.Value.downPos, ProperPosition(p.Value.eventData.position)) > minDragDistance)
                {
                    p.Value.isDragging = true;
                    CallEvent(InputEvent.OnDragStart, p.Value.eventData);
                }
            }
        }

        void OnDisable()
        {
            // The entries are dropped without raising OnHoldStop or OnDragStop.
            currentPointers.Clear();
        }

        /// <summary>
        /// NonSerialized, so it starts as false on every load and can only be turned on from code.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public bool showDebug = false;

        /// <summary>
        /// Holds every InputEvent value in declaration order.
        /// </summary>
        [HideInInspector]
        public static InputEvent[] InputEvents = new InputEvent[]{
            InputEvent.OnEnter,
            InputEvent.OnExit,
            InputEvent.OnDown,
            InputEvent.OnUp,
            InputEvent.OnClick,
            InputEvent.OnHoldStart,
            InputEvent.OnHolding,
            InputEvent.OnHoldStop,
            InputEvent.OnDragStart,
            InputEvent.OnDragMove,
            InputEvent.OnDragStop
        };

        void DebugInfo(string info, PointerEventData eventData)
        {
            if (showDebug)
            {
                Debug.Log(string.Format("{0} | {1} | id: {2} | is main pointer: {3}", gameObject.name, info, eventData.pointerId, IsMainPointer(eventData)));
            }
        }

        #region EventTriggers
        /// <summary>
        /// A click only passes the gate and is raised; it neither reads nor changes
        /// currentPointers.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (ItIsNotGUIElement && !SceneMultitouchInteractivityCheck(eventData))
                return;
            if (!ItIsNotGUIElement && !GUIMultitouchInteractivityCheck(eventData))
                return;
            CallEvent(InputEvent.OnClick, eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (ItIsNotGUIElement && !SceneMultitouchInteractivityCheck(eventData))
                return;
            if (!ItIsNotGUIElement && !GUIMultitouchInteractivityCheck(eventData))
                return;
            // OnDown is raised before the entry is stored. A second down with the same pointerId
            // replaces the earlier entry without raising stop events.
            CallEvent(InputEvent.OnDown, eventData);
            currentPointers[eventData.pointerId] = new Pointer {
                eventData = eventData,
                downTime = Time.realtimeSinceStartup,
                downPos = ProperPosition(eventData.position)
            };
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (ItIsNotGUIElement && !SceneMultitouchInteractivityCheck(eventData))
                return;
            if (!ItIsNotGUIElement && !GUIMultitouchInteractivityCheck(eventData))
                return;
            CallEvent(InputEvent.OnEnter, eventData);
            if(doNotStopUpdateOnExit)
                return;
           
            // Re-entry after an exit clears wasExit and raises the start events again for any hold
            // or drag that OnPointerExit stopped.
            if (currentPointers.ContainsKey(eventData.pointerId) && currentPointers[eventData.pointerId].wasExit)
            {
                currentPointers[eventData.pointerId].wasExit = false;

                if (currentPointers[eventData.pointerId].isHolding)
                {
                    CallEvent(InputEvent.OnHoldStart, currentPointers[eventData.pointerId].eventData);
                }

                if (currentPointers[eventData.pointerId].isDragging)
                {
                    CallEvent(InputEvent.OnDragStart, currentPointers[eventData.pointerId].eventData);
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (ItIsNotGUIElement && !SceneMultitouchInteractivityCheck(eventData))
                return;
            if (!ItIsNotGUIElement && !GUIMultitouchInteractivityCheck(eventData))
                return;
            CallEvent(InputEvent.OnExit, eventData);
            if(doNotStopUpdateOnExit)
                return;
            
            if (currentPointers.ContainsKey(eventData.pointerId))
            {
                // The hold and drag flags stay set, so OnPointerEnter can restart them; Update
                // skips this entry until then.
                currentPointers[eventData.pointerId].wasExit = true;

                if (currentPointers[eventData.pointerId].isHolding)
                {
                    CallEvent(InputEvent.OnHoldStop, currentPointers[eventData.pointerId].eventData);
                }

                if (currentPointers[eventData.pointerId].isDragging)
                {
                    CallEvent(InputEvent.OnDragStop, currentPointers[eventData.pointerId].eventData);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (ItIsNotGUIElement && !SceneMultitouchInteractivityCheck(eventData))
                return;
            if (!ItIsNotGUIElement && !GUIMultitouchInteractivityCheck(eventData))
                return;
            CallEvent(InputEvent.OnUp, eventData);

            // The stop events here depend only on isHolding and isDragging, not on wasExit.
            if (currentPointers.ContainsKey(eventData.pointerId))
            {
                if (currentPointers[eventData.pointerId].isHolding)
                {
                    CallEvent(InputEvent.OnHoldStop, currentPointers[eventData.pointerId].eventData);
                }

                if (currentPointers[eventData.pointerId].isDragging)
                {
                    CallEvent(InputEvent.OnDragStop, currentPointers[eventData.pointerId].eventData);
                }

                // Removing the entry ends hold and drag polling for this pointerId.
                currentPointers.Remove(eventData.pointerId);
            }
        }
        #endregion
    }

}
