// Stand-in for UnityEngine.UI's Selectable and its controls (Button, Toggle, Slider, Scrollbar, InputField) with
// SpriteState, ColorBlock, Navigation: each keeps its state and raises its UnityEvents as Unity does when the
// pointer/submit handlers are called (by the code, tests or ExecuteEvents). Interactability takes the canvas groups
// above into account. Nothing is drawn; the selection-state transition sets the target graphic's colour or sprite.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		[field: SerializeField] public Sprite highlightedSprite { get; set; }
		[field: SerializeField] public Sprite pressedSprite { get; set; }
		[field: SerializeField] public Sprite selectedSprite { get; set; }
		[field: SerializeField] public Sprite disabledSprite { get; set; }
	}

	[Serializable]
	public struct ColorBlock
	{
		[field: SerializeField] public Color normalColor { get; set; }
		[field: SerializeField] public Color highlightedColor { get; set; }
		[field: SerializeField] public Color pressedColor { get; set; }
		[field: SerializeField] public Color selectedColor { get; set; }
		[field: SerializeField] public Color disabledColor { get; set; }
		[field: SerializeField] public float colorMultiplier { get; set; }
		[field: SerializeField] public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color32(255, 255, 255, 255),
					highlightedColor = new Color32(245, 245, 245, 255),
					pressedColor = new Color32(200, 200, 200, 255),
					selectedColor = new Color32(245, 245, 245, 255),
					disabledColor = new Color32(200, 200, 200, 128),
					colorMultiplier = 1f,
					fadeDuration = 0.1f,
				};
			}
		}
	}

	[Serializable]
	public class AnimationTriggers
	{
		[field: SerializeField] public string normalTrigger { get; set; } = "Normal";
		[field: SerializeField] public string highlightedTrigger { get; set; } = "Highlighted";
		[field: SerializeField] public string pressedTrigger { get; set; } = "Pressed";
		[field: SerializeField] public string selectedTrigger { get; set; } = "Selected";
		[field: SerializeField] public string disabledTrigger { get; set; } = "Disabled";
	}

	[Serializable]
	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4,
		}

		[field: SerializeField] public Mode mode { get; set; }
		[field: SerializeField] public Selectable selectOnUp { get; set; }
		[field: SerializeField] public Selectable selectOnDown { get; set; }
		[field: SerializeField] public Selectable selectOnLeft { get; set; }
		[field: SerializeField] public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
	}

	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IMoveHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3,
		}

		protected enum SelectionState
		{
			Normal = 0,
			Highlighted = 1,
			Pressed = 2,
			Selected = 3,
			Disabled = 4,
		}

		static readonly List<Selectable> s_Selectables = new List<Selectable>();

		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] SpriteState m_SpriteState;
		[SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;

		bool m_PointerInside;
		bool m_PointerDown;
		bool m_HasSelection;

		public static Selectable[] allSelectablesArray { get { return s_Selectables.ToArray(); } }
		public static List<Selectable> allSelectables { get { return new List<Selectable>(s_Selectables); } }

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
				OnSetProperty();
			}
		}

		public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
		public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
		public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; OnSetProperty(); } }
		public AnimationTriggers animationTriggers { get { return m_AnimationTriggers; } set { m_AnimationTriggers = value; OnSetProperty(); } }
		public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public Animator animator { get { return GetComponent<Animator>(); } }

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable()) return SelectionState.Disabled;
				if (m_PointerDown) return SelectionState.Pressed;
				if (m_HasSelection) return SelectionState.Selected;
				if (m_PointerInside) return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		// Interactable, and no enabled canvas group above makes it non-interactable.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			float a;
			bool groupsInteractable, b;
			CanvasGroup.Combined(gameObject, out a, out groupsInteractable, out b);
			return groupsInteractable;
		}

		protected override void Awake()
		{
			base.Awake();
			if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
		}

		/// <summary>
		/// Unity's OnEnable also marks the control as selected when the EventSystem already has
		/// this object selected. This stub starts with no selection.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			s_Selectables.Add(this);
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			s_Selectables.Remove(this);
			m_PointerInside = false;
			m_PointerDown = false;
			m_HasSelection = false;
			DoStateTransition(currentSelectionState, true);
			base.OnDisable();
		}

		protected override void OnCanvasGroupChanged() { OnSetProperty(); }

		void OnSetProperty() { DoStateTransition(currentSelectionState, false); }

		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			if (!isActiveAndEnabled) return;
			switch (m_Transition)
			{
				case Transition.ColorTint:
				{
					Color c;
					switch (state)
					{
						case SelectionState.Highlighted: c = m_Colors.highlightedColor; break;
						case SelectionState.Pressed: c = m_Colors.pressedColor; break;
						case SelectionState.Selected: c = m_Colors.selectedColor; break;
						case SelectionState.Disabled: c = m_Colors.disabledColor; break;
						default: c = m_Colors.normalColor; break;
					}
					if (m_TargetGraphic != null)
						m_TargetGraphic.CrossFadeColor(c * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
					break;
				}
				case Transition.SpriteSwap:
				{
					Sprite s;
					switch (state)
					{
						case SelectionState.Highlighted: s = m_SpriteState.highlightedSprite; break;
						case SelectionState.Pressed: s = m_SpriteState.pressedSprite; break;
						case SelectionState.Selected: s = m_SpriteState.selectedSprite; break;
						case SelectionState.Disabled: s = m_SpriteState.disabledSprite; break;
						default: s = null; break;
					}
					if (image != null) image.overrideSprite = s;
					break;
				}
				case Transition.Animation:
				{
					Animator a = animator;
					if (a == null || !a.isActiveAndEnabled) break;
					string trigger;
					switch (state)
					{
						case SelectionState.Highlighted: trigger = m_AnimationTriggers.highlightedTrigger; break;
						case SelectionState.Pressed: trigger = m_AnimationTriggers.pressedTrigger; break;
						case SelectionState.Selected: trigger = m_AnimationTriggers.selectedTrigger; break;
						case SelectionState.Disabled: trigger = m_AnimationTriggers.disabledTrigger; break;
						default: trigger = m_AnimationTriggers.normalTrigger; break;
					}
					// Unity resets every other state trigger before setting this one, and skips
					// the call when the animator has no bound playables. This stub only sets the
					// trigger.
					if (!string.IsNullOrEmpty(trigger)) a.SetTrigger(trigger);
					break;
				}
			}
		}

		protected bool IsHighlighted() { return IsActive() && IsInteractable() && m_PointerInside && !m_PointerDown && !m_HasSelection; }
		protected bool IsPressed() { return IsActive() && IsInteractable() && m_PointerInside && m_PointerDown; }

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			m_PointerDown = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_PointerDown = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_PointerInside = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_PointerInside = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			m_HasSelection = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			m_HasSelection = false;
			DoStateTransition(currentSelectionState, false);
		}

		/// <summary>
		/// Empty here, so move events navigate nowhere. Unity selects the neighbour that the
		/// matching FindSelectableOn call returns.
		/// </summary>
		public virtual void OnMove(AxisEventData eventData) { }

		/// <summary>
		/// These return the explicit navigation targets whatever the mode is. Unity returns them
		/// only in Explicit mode and otherwise searches for the nearest selectable by geometry.
		/// </summary>
		public Selectable FindSelectableOnLeft() { return m_Navigation.selectOnLeft; }
		public Selectable FindSelectableOnRight() { return m_Navigation.selectOnRight; }
		public Selectable FindSelectableOnUp() { return m_Navigation.selectOnUp; }
		public Selectable FindSelectableOnDown() { return m_Navigation.selectOnDown; }
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		void Press()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			Press();
		}

		/// <summary>
		/// Unity starts a coroutine that fades back to the current state after fadeDuration. In
		/// this stub the button keeps its pressed look until some other state change.
		/// </summary>
		public virtual void OnSubmit(BaseEventData eventData)
		{
			Press();
			if (!IsActive() || !IsInteractable()) return;
			DoStateTransition(SelectionState.Pressed, false);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		[field: SerializeField] public bool allowSwitchOff { get; set; }

		internal void Register(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
		internal void Unregister(Toggle t) { m_Toggles.Remove(t); }

		/// <summary>
		/// Other toggles are always switched off through isOn, so they raise their callbacks even
		/// when the change came from SetIsOnWithoutNotify. Unity passes the notify choice on to
		/// them.
		/// </summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in m_Toggles.ToArray())
				if (t != toggle) t.isOn = false;
		}

		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.FindAll(t => t.isOn); }
		public void SetAllTogglesOff() { foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false; }
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ToggleTransition { None = 0, Fade = 1 }

		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		[field: SerializeField] public ToggleTransition toggleTransition { get; set; } = ToggleTransition.Fade;
		[field: SerializeField] public Graphic graphic { get; set; }
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.Unregister(this);
				m_Group = value;
				if (m_Group != null && IsActive()) m_Group.Register(this);
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn) m_Group.NotifyToggleOn(this);
				else if (!m_Group.allowSwitchOff && !m_Group.AnyTogglesOn())
				{
					// When the last toggle in a group cannot switch off, Unity still raises
					// onValueChanged with true and replays the effect. This stub returns without
					// either.
					m_IsOn = true;
					return;
				}
			}
			// Always instant here. Unity fades over 0.1 seconds when toggleTransition is Fade.
			if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null) m_Group.Register(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.Unregister(this);
			base.OnDisable();
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			InternalToggle();
		}

		public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		[field: SerializeField] public RectTransform fillRect { get; set; }
		[field: SerializeField] public RectTransform handleRect { get; set; }
		[field: SerializeField] public Direction direction { get; set; }

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }

		float ClampValue(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			return m_WholeNumbers ? Mathf.Round(v) : v;
		}

		public virtual float value
		{
			get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
			set { Set(value, true); }
		}

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

		protected virtual void Set(float input, bool sendCallback)
		{
			float newValue = ClampValue(input);
			if (m_Value == newValue) return;
			m_Value = newValue;
			UpdateVisuals();
			if (sendCallback) m_OnValueChanged.Invoke(newValue);
		}

		// The fill stretches from the start to the value; the handle sits at the value.
		void UpdateVisuals()
		{
			int axis = direction == Direction.LeftToRight || direction == Direction.RightToLeft ? 0 : 1;
			bool reverse = direction == Direction.RightToLeft || direction == Direction.TopToBottom;
			float n = normalizedValue;
			if (fillRect != null)
			{
				Vector2 min = Vector2.zero, max = Vector2.one;
				if (reverse) min[axis] = 1f - n; else max[axis] = n;
				fillRect.anchorMin = min;
				fillRect.anchorMax = max;
			}
			if (handleRect != null)
			{
				Vector2 min = Vector2.zero, max = Vector2.one;
				min[axis] = max[axis] = reverse ? 1f - n : n;
				handleRect.anchorMin = min;
				handleRect.anchorMax = max;
			}
		}

		/// <summary>
		/// Empty in this stub, so dragging does not change the value. Unity sets the value from the
		/// pointer position along the slider.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}

	public class Scrollbar : Selectable, IDragHandler, IBeginDragHandler, IInitializePotentialDragHandler
	{
		public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

		[Serializable]
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;

		[field: SerializeField] public RectTransform handleRect { get; set; }
		[field: SerializeField] public Direction direction { get; set; }
		[field: SerializeField] public int numberOfSteps { get; set; }
		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			get
			{
				float v = m_Value;
				if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
				return v;
			}
			set { Set(value, true); }
		}

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

		public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

		/// <summary>
		/// Unity also moves the handle from the value and size. This stub only stores the value and
		/// never touches handleRect.
		/// </summary>
		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp01(input);
			if (m_Value == v) return;
			m_Value = v;
			if (sendCallback) onValueChanged.Invoke(value);
		}

		/// <summary>
		/// Both are empty here, so dragging never changes the value, unlike Unity.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }
	}

	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
		public enum CharacterValidation { None = 0, Integer = 1, Decimal = 2, Alphanumeric = 3, Name = 4, EmailAddress = 5 }
		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		bool m_Focused;
		GameObject m_Caret;

		[field: SerializeField] public Text textComponent { get; set; }
		[field: SerializeField] public Graphic placeholder { get; set; }
		[field: SerializeField] public ContentType contentType { get; set; }
		[field: SerializeField] public InputType inputType { get; set; }
		[field: SerializeField] public CharacterValidation characterValidation { get; set; }
		[field: SerializeField] public LineType lineType { get; set; }
		[field: SerializeField] public TouchScreenKeyboardType keyboardType { get; set; }
		[field: SerializeField] public bool readOnly { get; set; }
		[field: SerializeField] public bool shouldHideMobileInput { get; set; }
		public bool multiLine { get { return lineType != LineType.SingleLine; } }
		[field: SerializeField] public char asteriskChar { get; set; } = '*';
		[field: SerializeField] public float caretBlinkRate { get; set; } = 0.85f;
		[field: SerializeField] public int caretWidth { get; set; } = 1;
		[field: SerializeField] public int caretPosition { get; set; }
		[field: SerializeField] public int selectionAnchorPosition { get; set; }
		[field: SerializeField] public int selectionFocusPosition { get; set; }
		public bool isFocused { get { return m_Focused; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text.Substring(0, m_CharacterLimit);
			}
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public void SetTextWithoutNotify(string input) { SetText(input, false); }

		/// <summary>
		/// characterValidation and onValidateInput are not applied here. Unity drops the characters
		/// that fail validation before storing the text.
		/// </summary>
		void SetText(string value, bool sendCallback)
		{
			string v = value ?? string.Empty;
			if (!multiLine) v = v.Replace("\n", "").Replace("\t", "");
			if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
			if (m_Text == v) return;
			m_Text = v;
			caretPosition = Math.Min(caretPosition, v.Length);
			if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string(asteriskChar, v.Length) : v;
			if (placeholder != null) placeholder.enabled = v.Length == 0;
			if (sendCallback) m_OnValueChanged.Invoke(m_Text);
		}

		// The field's caret object, named after the field.
		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Caret == null)
			{
				m_Caret = new GameObject(transform.name + " Input Caret", typeof(RectTransform));
				m_Caret.hideFlags = HideFlags.DontSave;
				m_Caret.transform.SetParent(transform, false);
				m_Caret.transform.SetAsFirstSibling();
				m_Caret.layer = gameObject.layer;
			}
		}

		protected override void OnDestroy()
		{
			if (m_Caret != null) Destroy(m_Caret);
			base.OnDestroy();
		}

		/// <summary>
		/// Focus is taken at once here. Unity only flags activation and focuses in its next
		/// LateUpdate, so isFocused stays false until then.
		/// </summary>
		public void ActivateInputField()
		{
			if (readOnly || !IsActive() || !IsInteractable()) return;
			m_Focused = true;
			caretPosition = m_Text.Length;
		}

		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		/// <summary>
		/// Unlike Unity's label update, this writes the raw text, so a Password field shows its
		/// characters instead of asterisks.
		/// </summary>
		public void ForceLabelUpdate() { if (textComponent != null) textComponent.text = m_Text; }
		/// <summary>
		/// shift is ignored and the selection positions are left unchanged. Unity extends the
		/// selection when shift is true.
		/// </summary>
		public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
		public void MoveTextStart(bool shift) { caretPosition = 0; }

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}

		/// <summary>
		/// A submit on a focused field ends the edit here. Unity's OnSubmit only activates a field
		/// that is not focused and otherwise does nothing.
		/// </summary>
		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (m_Focused) DeactivateInputField();
			else ActivateInputField();
		}

		/// <summary>
		/// Empty here, so no keyboard input reaches the text. Unity processes key events for the
		/// focused field in this callback.
		/// </summary>
		public virtual void OnUpdateSelected(BaseEventData eventData) { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		public virtual void OnDrag(PointerEventData eventData) { }
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}
}
