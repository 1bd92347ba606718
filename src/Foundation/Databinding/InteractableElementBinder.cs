/*
 * Forwards pointer events from the sibling InteractableElement to bound commands, and drives the
 * element's Interactable flag from a bound bool property. Init subscribes one handler per pointer
 * event, and OnDestroy removes the same set. Each handler passes through TryCallBinder, which
 * applies the multitouch check and the event mask. CallBinder then looks up two separate lists,
 * both keyed by input event: one holds the command binding and the other its parameters. It
 * resolves the parameter values and hands SetValue nothing, one value or an array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UIPro;

namespace Foundation.Databinding
{
    [RequireComponent(typeof(InteractableElement))]
    [AddComponentMenu("Foundation/Databinding/Interactable Element Binder")]
    public class InteractableElementBinder : BindingBase
    {
        /// <summary>
        /// Holds the command binding for each input event. CreateInputEventBindingInfo allows one
        /// entry per event, and lookups return the first entry that matches.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        private List<InputEventBindingInfo> inputEventsBindingInfos = new List<InputEventBindingInfo>();

        /// <summary>
        /// Command parameters for each input event. They are matched to inputEventsBindingInfos by
        /// event, not by index, and an event may have a binding without a parameter list.
        /// </summary>
        [HideInInspector]
        public List<InputEventBindingCommandParametersList> inputEventsBindingCommandParametersLists =
            new List<InputEventBindingCommandParametersList>();

        [HideInInspector]
        public BindingInfo InteractableBinding = new BindingInfo()
            { BindingName = "Interactable", Filters = BindingFilter.Properties, FilterTypes = new Type[] { typeof(bool) } };

        /// <summary>
        /// A bit mask indexed by the event's integer value. The default 16 sets only bit 4, so only
        /// the event whose value is 4 passes IsInputEventInEventsMask.
        /// </summary>
        [HideInInspector]
        public int displayedEventsMask = 16;

        protected InteractableElement iElement;

        /// <summary>
        /// Guards Init, since it can run from Awake and from outside. A second pass would subscribe
        /// every handler again, and each pointer event would then call the binding twice.
        /// </summary>
        protected bool IsInit;

        private void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (IsInit)
                return;

            // The bound value is cast to bool inside UpdateInteractableFlag, so a non-bool value
            // throws InvalidCastException.
            InteractableBinding.Action = value =>
            {
                UpdateInteractableFlag(value);
            };

            // The RequireComponent attribute on the class ensures this lookup finds the element.
            iElement = GetComponent<InteractableElement>();

            iElement.eventPointerEnter += EventPointerEnter;
            iElement.eventPointerExit += EventPointerExit;
            iElement.eventPointerDown += EventPointerDown;
            iElement.eventPointerUp += EventPointerUp;
            iElement.eventPointerClick += EventPointerClick;
            iElement.eventPointerHoldStart += EventPointerHoldStart;
            iElement.eventPointerHolding += EventPointerHolding;
            iElement.eventPointerHoldStop += EventPointerHoldStop;
            iElement.eventPointerDragStart += EventPointerDragStart;
            iElement.eventPointerDragMove += EventPointerDragMove;
            iElement.eventPointerDragStop += EventPointerDragStop;

            IsInit = true;
        }

        private void UpdateInteractableFlag(object arg)
        {
            iElement.Interactable = (bool)arg;
        }

        private void OnDestroy()
        {
            // Uses Unity's null check, because the element may already be destroyed or Init may
            // never have run.
            if (iElement)
            {
                iElement.eventPointerEnter -= EventPointerEnter;
                iElement.eventPointerExit -= EventPointerExit;
                iElement.eventPointerDown -= EventPointerDown;
                iElement.eventPointerUp -= EventPointerUp;
                iElement.eventPointerClick -= EventPointerClick;
                iElement.eventPointerHoldStart -= EventPointerHoldStart;
                iElement.eventPointerHolding -= EventPointerHolding;
                iElement.eventPointerHoldStop -= EventPointerHoldStop;
                iElement.eventPointerDragStart -= EventPointerDragStart;
                iElement.eventPointerDragMove -= EventPointerDragMove;
                iElement.eventPointerDragStop -= EventPointerDragStop;
            }
        }

        /// <summary>
        /// Each handler ignores isMainPointer and forwards only the event data, tagged with its own
        /// InputEvent value.
        /// </summary>
        private void EventPointerEnter(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnEnter, eventData);
        }

        private void EventPointerExit(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnExit, eventData);
        }

        private void EventPointerDown(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnDown, eventData);
        }

        private void EventPointerUp(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnUp, eventData);
        }

        private void EventPointerClick(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnClick, eventData);
        }

        private void EventPointerHoldStart(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnHoldStart, eventData);
        }

        private void EventPointerHolding(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnHolding, eventData);
        }

        private void EventPointerHoldStop(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnHoldStop, eventData);
        }

        private void EventPointerDragStart(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnDragStart, eventData);
        }

        private void EventPointerDragMove(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnDragMove, eventData);
        }

        private void EventPointerDragStop(PointerEventData eventData, bool isMainPointer)
        {
            TryCallBinder(InteractableElement.InputEvent.OnDragStop, eventData);
        }

        private void TryCallBinder(InteractableElement.InputEvent inputEvent, PointerEventData eventData)
        {
            // The static multitouch check runs first, so an event it rejects is dropped before the
            // mask is consulted.
            if (!InteractableElement.GUIMultitouchInteractivityCheck(eventData))
                return;

            if (!IsInputEventInEventsMask(inputEvent))
                return;

            CallBinder(inputEvent, eventData);
        }

        private void CallBinder(InteractableElement.InputEvent inputEvent, PointerEventData eventData)
        {
            // An event with no command binding does nothing, even if a parameter list exists for
            // it.
            var ieBindingInfo = FindInputEventBindingInfo(inputEvent);

            if (ieBindingInfo == null)
                return;

            var ieBindingCPL = FindInputEventBindingCommandParametersList(inputEvent);

            // With no parameter list, or an empty one, the command gets a null object as its
            // value.
            if (ieBindingCPL == null || ieBindingCPL.commandParameters.Count == 0)
            {
                SetValue(ieBindingInfo.bindingInfo.MemberName, (object)null);
            }
            else
            {
                // Stores the current pointer data on every parameter bound to event data before
                // any value is resolved, so GetParameterValue returns this event's data. The data
                // stays on the shared parameter object after the call.
                for (int i = 0; i < ieBindingCPL.commandParameters.Count; i++)
                {
                    if (ieBindingCPL.commandParameters[i].HasEventDataBinding())
                    {
                        ieBindingCPL.commandParameters[i].eventDataParameter = eventData;
                    }
                }

                // One parameter is passed as a bare value. Several are passed as an object array
                // in list order; for example, a Static parameter 5 followed by an EventData
                // parameter gives [5, eventData].
                if (ieBindingCPL.commandParameters.Count == 1)
                    SetValue(ieBindingInfo.bindingInfo.MemberName, GetParameterValue(ieBindingCPL.commandParameters[0]));
                else
                {
                    SetValue(ieBindingInfo.bindingInfo.MemberName, ieBindingCPL.commandParameters.Select((p) =>
                    {
                        return GetParameterValue(p);
                    }).ToArray());
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first entry whose event matches, or null.
        /// </summary>
        public InputEventBindingInfo FindInputEventBindingInfo(InteractableElement.InputEvent inputEvent)
        {
            foreach (var ieBinding in inputEventsBindingInfos)
            {
                if (ieBinding.inputEvent == inputEvent)
                {
                    return ieBinding;
                }
            }
            return null;
        }

        public InputEventBindingInfo CreateInputEventBindingInfo(InteractableElement.InputEvent inputEvent)
        {
            // Returns null rather than a second entry when the event already has a binding, so
            // callers must handle null.
            if (FindInputEventBindingInfo(inputEvent) != null)
                return null;
            var newBinding = new InputEventBindingInfo()
            {
                inputEvent = inputEvent,
                bindingInfo = new BindingInfo() { BindingName = inputEvent.ToString(), Filters = BindingFilter.Commands }
            };
            inputEventsBindingInfos.Add(newBinding);
            return newBinding;
        }

        public void RemoveInputEventBindingInfo(InteractableElement.InputEvent inputEvent)
        {
            var binding = FindInputEventBindingInfo(inputEvent);
            // Passing the found entry straight on is fine when none exists, because the overload
            // ignores null.
            RemoveInputEventBindingInfo(binding);
        }

        public void RemoveInputEventBindingInfo(InputEventBindingInfo iebi)
        {
            if (iebi != null)
                inputEventsBindingInfos.Remove(iebi);
        }

        /// <summary>
        /// Same first-match search as FindInputEventBindingInfo, over the parameter lists.
        /// </summary>
        public InputEventBindingCommandParametersList FindInputEventBindingCommandParametersList(InteractableElement.InputEvent inputEvent)
        {
            foreach (var ieBinding in inputEventsBindingCommandParametersLists)
            {
                if (ieBinding.inputEvent == inputEvent)
                {
                    return ieBinding;
                }
            }
            return null;
        }

        public InputEventBindingCommandParametersList CreateInputEventBindingCommandParametersList(InteractableElement.InputEvent inputEvent)
        {
            // Returns null when a list for this event already exists, keeping at most one list per
            // event through this path.
            if (FindInputEventBindingCommandParametersList(inputEvent) != null)
                return null;
            var newBinding = new InputEventBindingCommandParametersList()
            {
                inputEvent = inputEvent,
                commandParameters = new List<CommandParameter>()
            };
            inputEventsBindingCommandParametersLists.Add(newBinding);
            return newBinding;
        }

        public void RemoveInputEventBindingCommandParametersList(InteractableElement.InputEvent inputEvent)
        {
            var binding = FindInputEventBindingCommandParametersList(inputEvent);
            RemoveInputEventBindingCommandParametersList(binding);
        }

        public void RemoveInputEventBindingCommandParametersList(InputEventBindingCommandParametersList iebcpl)
        {
            if (iebcpl != null)
                inputEventsBindingCommandParametersLists.Remove(iebcpl);
        }

        /// <summary>
        /// Resolves a parameter by its type. Binding reads the bound member through GetValue,
        /// Context returns the context's data instance, Static returns the stored value and
        /// EventData returns the pointer data last stored by CallBinder. Any other type gives null.
        /// </summary>
        public object GetParameterValue(CommandParameter ieParameter)
        {
            switch (ieParameter.parameterType)
            {
                default:
                    return null;
                case ParameterTypeEnum.Binding:
                    return GetValue(ieParameter.parameterBinding.MemberName);
                case ParameterTypeEnum.Context:
                    return Context.DataInstance;
                case ParameterTypeEnum.Static:
                    return ieParameter.staticParameter;
                case ParameterTypeEnum.EventData:
                    return ieParameter.eventDataParameter;
            }
        }

        public bool IsInputEventInEventsMask(InteractableElement.InputEvent inputEvent)
        {
            // The event value is used as a bit index. With the default mask 16, an event with
            // value 4 gives 16 & 16 = 16, which passes; value 0 gives 16 & 1 = 0, which fails.
            return (displayedEventsMask & (1 << (int)inputEvent)) > 0;
        }
    }

    /// <summary>
    /// Pairs one input event with the command binding it triggers.
    /// </summary>
    [Serializable]
    public class InputEventBindingInfo
    {
        public InteractableElement.InputEvent inputEvent;
        public BindingBase.BindingInfo bindingInfo;
    }

    /// <summary>
    /// Pairs one input event with the ordered parameters resolved for its command.
    /// </summary>
    [Serializable]
    public class InputEventBindingCommandParametersList
    {
        public InteractableElement.InputEvent inputEvent;

        public List<CommandParameter> commandParameters;
    }
}
