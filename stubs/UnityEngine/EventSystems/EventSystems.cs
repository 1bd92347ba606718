// Stand-in for UnityEngine.EventSystems: UIBehaviour (the base of UI components, with its lifecycle virtuals), the
// event data types, the handler interfaces, ExecuteEvents (sends an event to the handlers on an object), RaycastResult
// and the EventSystem with its input modules. There is no pointer device: IsPointerOverGameObject is false and the
// modules read no input, but RaycastAll really finds the raycast-target graphics under a screen position, and
// SetSelectedGameObject sends the select/deselect events.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }

		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnValidate() { }
		protected virtual void Reset() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		protected virtual void OnBeforeTransformParentChanged() { }
		protected virtual void OnTransformParentChanged() { }
		protected virtual void OnDidApplyAnimationProperties() { }
		protected virtual void OnCanvasGroupChanged() { }
		protected virtual void OnCanvasHierarchyChanged() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}

	// ---- handler interfaces ----

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	// ---- event data ----

	public enum MoveDirection
	{
		Left = 0,
		Up = 1,
		Right = 2,
		Down = 3,
		None = 4,
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;

		public virtual void Reset() { m_Used = false; }
		public virtual void Use() { m_Used = true; }
		public virtual bool used { get { return m_Used; } }
	}

	public class BaseEventData : AbstractEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public BaseInputModule currentInputModule { get { return m_EventSystem == null ? null : m_EventSystem.currentInputModule; } }

		public GameObject selectedObject
		{
			get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
		[field: SerializeField] public Vector2 moveVector { get; set; }
		[field: SerializeField] public MoveDirection moveDir { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		public enum FramePressState
		{
			Pressed = 0,
			Released = 1,
			PressedAndReleased = 2,
			NotChanged = 3,
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
			pointerId = -1;
			position = Vector2.zero;
			delta = Vector2.zero;
			pressPosition = Vector2.zero;
			clickTime = 0f;
			clickCount = 0;
			scrollDelta = Vector2.zero;
			useDragThreshold = true;
			dragging = false;
			button = InputButton.Left;
		}

		[field: SerializeField] public GameObject pointerEnter { get; set; }
		[field: SerializeField] public GameObject lastPress { get; private set; }
		[field: SerializeField] public GameObject rawPointerPress { get; set; }
		[field: SerializeField] public GameObject pointerDrag { get; set; }
		[field: SerializeField] public RaycastResult pointerCurrentRaycast { get; set; }
		[field: SerializeField] public RaycastResult pointerPressRaycast { get; set; }
		public List<GameObject> hovered = new List<GameObject>();
		[field: SerializeField] public bool eligibleForClick { get; set; }
		[field: SerializeField] public int pointerId { get; set; }
		[field: SerializeField] public Vector2 position { get; set; }
		[field: SerializeField] public Vector2 delta { get; set; }
		[field: SerializeField] public Vector2 pressPosition { get; set; }
		[field: SerializeField] public Vector3 worldPosition { get; set; }
		[field: SerializeField] public Vector3 worldNormal { get; set; }
		[field: SerializeField] public float clickTime { get; set; }
		[field: SerializeField] public int clickCount { get; set; }
		[field: SerializeField] public Vector2 scrollDelta { get; set; }
		[field: SerializeField] public bool useDragThreshold { get; set; }
		[field: SerializeField] public bool dragging { get; set; }
		[field: SerializeField] public InputButton button { get; set; }

		GameObject m_PointerPress;

		public GameObject pointerPress
		{
			get { return m_PointerPress; }
			set
			{
				if (m_PointerPress == value) return;
				lastPress = m_PointerPress;
				m_PointerPress = value;
			}
		}

		public Camera enterEventCamera { get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; } }
		public Camera pressEventCamera { get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; } }

		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
		public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }

		public override string ToString()
		{
			return "Position: " + position + "\nDelta: " + delta + "\nPointer id: " + pointerId + "\nButton: " + button;
		}
	}

	// ---- raycasting ----

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract Camera eventCamera { get; }
		public virtual int sortOrderPriority { get { return int.MinValue; } }
		public virtual int renderOrderPriority { get { return int.MinValue; } }
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
	}

	public struct RaycastResult
	{
		GameObject m_GameObject;

		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
		public int displayIndex;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}

		public bool isValid { get { return module != null && gameObject != null; } }

		public void Clear()
		{
			gameObject = null;
			module = null;
			distance = 0f;
			index = 0f;
			depth = 0;
			sortingLayer = 0;
			sortingOrder = 0;
			worldNormal = Vector3.up;
			worldPosition = Vector3.zero;
			screenPosition = Vector2.zero;
		}

		public override string ToString()
		{
			return gameObject == null ? "" : "Name: " + gameObject + "\nsortingOrder: " + sortingOrder + "\ndepth: " + depth;
		}
	}

	// ---- ExecuteEvents ----

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			T t = data as T;
			if (t == null) throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
			return t;
		}

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get { return (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IDropHandler> dropHandler { get { return (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IScrollHandler> scrollHandler { get { return (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d)); } }
		public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get { return (h, d) => h.OnUpdateSelected(d); } }
		public static EventFunction<ISelectHandler> selectHandler { get { return (h, d) => h.OnSelect(d); } }
		public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, d) => h.OnDeselect(d); } }
		public static EventFunction<IMoveHandler> moveHandler { get { return (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d)); } }
		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }
		public static EventFunction<ICancelHandler> cancelHandler { get { return (h, d) => h.OnCancel(d); } }

		static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
		{
			List<T> list = new List<T>();
			if (target == null || !target.activeInHierarchy) return list;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T)) continue;
				Behaviour b = c as Behaviour;
				if ((object)b != null && !b.isActiveAndEnabled) continue;
				list.Add((T)(object)c);
			}
			return list;
		}

		// Sends the event to every active handler on the object; true when there was one.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(target);
			foreach (T h in handlers)
			{
				try
				{
					functor(h, eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return handlers.Count > 0;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return Handlers<T>(go).Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null) return null;
			for (Transform t = root.transform; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			return null;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			if (handler == null) return null;
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}

	// ---- input modules (no device) ----

	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

		public virtual bool IsModuleSupported() { return true; }
		public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
		public virtual void ActivateModule() { }
		public virtual void DeactivateModule() { }
		public virtual void UpdateModule() { }
		public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
		public abstract void Process();

		protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
		{
			foreach (RaycastResult r in candidates)
				if (r.gameObject != null) return r;
			return new RaycastResult();
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		public const int kMouseLeftId = -1;
		public const int kMouseRightId = -2;
		public const int kMouseMiddleId = -3;
		public const int kFakeTouchesId = -4;
	}

	// Reads keyboard, mouse and touch; there are none here, so each frame finds nothing to send.
	public class StandaloneInputModule : PointerInputModule
	{
		[field: SerializeField] public string horizontalAxis { get; set; } = "Horizontal";
		[field: SerializeField] public string verticalAxis { get; set; } = "Vertical";
		[field: SerializeField] public string submitButton { get; set; } = "Submit";
		[field: SerializeField] public string cancelButton { get; set; } = "Cancel";
		[field: SerializeField] public float inputActionsPerSecond { get; set; } = 10f;
		[field: SerializeField] public float repeatDelay { get; set; } = 0.5f;
		[field: SerializeField] public bool forceModuleActive { get; set; }

		public override void Process() { }
	}

	public class TouchInputModule : PointerInputModule
	{
		[field: SerializeField] public bool allowActivationOnStandalone { get; set; }
		[field: SerializeField] public bool forceModuleActive { get; set; }

		/// <summary>
		/// Does nothing, unlike Unity's touch module, which turns touches into pointer events.
		/// </summary>
		public override void Process() { }
	}

	// ---- the event system ----

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();

		GameObject m_Selected;
		bool m_SelectionGuard;

		/// <summary>
		/// Gives the most recently enabled active system, unlike Unity, which gives the earliest
		/// enabled one, so with two enabled systems the stub and Unity pick different ones. The
		/// setter here moves the value to the end of the list.
		/// </summary>
		public static EventSystem current
		{
			get
			{
				for (int i = s_Systems.Count - 1; i >= 0; i--)
					if (s_Systems[i] != null && s_Systems[i].isActiveAndEnabled) return s_Systems[i];
				return null;
			}
			set
			{
				if (value == null) return;
				s_Systems.Remove(value);
				s_Systems.Add(value);
			}
		}

		[field: SerializeField] public bool sendNavigationEvents { get; set; } = true;
		[field: SerializeField] public int pixelDragThreshold { get; set; } = 10;
		[field: SerializeField] public GameObject firstSelectedGameObject { get; set; }
		public GameObject currentSelectedGameObject { get { return m_Selected; } }
		[field: SerializeField] public GameObject lastSelectedGameObject { get; private set; }
		public bool alreadySelecting { get { return m_SelectionGuard; } }
		/// <summary>
		/// Fixed at true, unlike Unity, which tracks application focus here.
		/// </summary>
		public bool isFocused { get { return true; } }

		/// <summary>
		/// Picks the first active and enabled module on every read, unlike Unity, which keeps the
		/// module chosen in its frame update through IsModuleSupported and ShouldActivateModule.
		/// Overrides of those two have no effect here.
		/// </summary>
		public BaseInputModule currentInputModule
		{
			get
			{
				foreach (BaseInputModule m in GetComponents<BaseInputModule>())
					if (m.isActiveAndEnabled) return m;
				return null;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Systems.Remove(this);
			s_Systems.Add(this);
		}

		protected override void OnDisable()
		{
			s_Systems.Remove(this);
			base.OnDisable();
		}

		protected override void Start()
		{
			base.Start();
			if (firstSelectedGameObject != null && m_Selected == null) SetSelectedGameObject(firstSelectedGameObject);
		}

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_SelectionGuard)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_SelectionGuard = true;
			try
			{
				if (selected == m_Selected) return;
				ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
				lastSelectedGameObject = m_Selected;
				m_Selected = selected;
				ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
			}
			finally
			{
				m_SelectionGuard = false;
			}
		}

		// There is no pointer device, so no pointer is ever over anything.
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }

		// Finds the raycast-target graphics (and other raycasters' hits) under eventData.position, topmost first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster r in Object.FindObjectsOfType<BaseRaycaster>())
				if (r.isActiveAndEnabled) r.Raycast(eventData, raycastResults);
			UI.GraphicRaycasting.RaycastGraphics(this, eventData, raycastResults);
			// Orders only by sortingOrder, depth, distance and index, unlike Unity's comparer.
			// Unity first ranks hits from different raycasters by their camera depth and
			// priorities, then by sorting layer, so results from different cameras or layers can
			// come out in another order here.
			raycastResults.Sort((a, b) =>
			{
				if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
				if (a.depth != b.depth) return b.depth.CompareTo(a.depth);
				if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
				return a.index.CompareTo(b.index);
			});
		}

		/// <summary>
		/// Empty, and this stub has no per-frame update, so the event system never calls any
		/// module's UpdateModule or Process. Unity's EventSystem gathers its input modules here and
		/// each frame activates one and calls its Process.
		/// </summary>
		public void UpdateModules() { }

		public override string ToString() { return "Selected: " + m_Selected; }
	}
}
