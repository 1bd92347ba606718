// Stand-in for UnityEngine.UI's ScrollRect: a content rectangle moved inside a view rectangle. The normalized
// positions are worked out from the content's and the view's bounds for real, setting them moves the content,
// dragging (OnBeginDrag/OnDrag/OnEndDrag/OnScroll) moves it by the pointer, and in LateUpdate the content coasts on
// its velocity (slowed by the deceleration rate) and, when clamped, stays inside the view. Every move raises
// onValueChanged with the normalized position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, ILayoutGroup
	{
		public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
		public enum ScrollbarVisibility { Permanent = 0, AutoHide = 1, AutoHideAndExpandViewport = 2 }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		Vector2 m_Velocity;
		bool m_Dragging;
		Vector2 m_PointerStartLocal;
		Vector2 m_ContentStart;
		Vector2 m_PrevPosition;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		[field: SerializeField] public bool horizontal { get; set; } = true;
		[field: SerializeField] public bool vertical { get; set; } = true;
		[field: SerializeField] public MovementType movementType { get; set; } = MovementType.Elastic;
		[field: SerializeField] public float elasticity { get; set; } = 0.1f;
		[field: SerializeField] public bool inertia { get; set; } = true;
		[field: SerializeField] public float decelerationRate { get; set; } = 0.135f;
		[field: SerializeField] public float scrollSensitivity { get; set; } = 1f;
		/// <summary>
		/// Assigning a scrollbar here does not subscribe to its onValueChanged, so moving the
		/// scrollbar does not scroll the content. Unity's setter adds that listener.
		/// </summary>
		[field: SerializeField] public Scrollbar horizontalScrollbar { get; set; }
		[field: SerializeField] public Scrollbar verticalScrollbar { get; set; }
		[field: SerializeField] public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
		[field: SerializeField] public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
		[field: SerializeField] public float horizontalScrollbarSpacing { get; set; }
		[field: SerializeField] public float verticalScrollbarSpacing { get; set; }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		// ---- bounds in the view's space ----

		void Bounds(out Rect view, out Rect contentRect)
		{
			view = viewRect.rect;
			contentRect = new Rect();
			if (m_Content == null) return;
			Vector3[] corners = new Vector3[4];
			m_Content.GetWorldCorners(corners);
			Vector3 min = viewRect.InverseTransformPoint(corners[0]), max = min;
			for (int i = 1; i < 4; i++)
			{
				Vector3 p = viewRect.InverseTransformPoint(corners[i]);
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
			contentRect = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}

		float GetNormalized(int axis)
		{
			Rect view, c;
			Bounds(out view, out c);
			float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? view.xMin : view.yMin;
			float cSize = axis == 0 ? c.width : c.height, vSize = axis == 0 ? view.width : view.height;
			if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
			return (vMin - cMin) / (cSize - vSize);
		}

		void SetNormalized(float value, int axis)
		{
			if (m_Content == null) return;
			Rect view, c;
			Bounds(out view, out c);
			float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? view.xMin : view.yMin;
			float cSize = axis == 0 ? c.width : c.height, vSize = axis == 0 ? view.width : view.height;
			float offset = (cSize - vSize) * value;
			float newMin = vMin - offset;
			float delta = newMin - cMin;
			if (Mathf.Abs(delta) <= 0.01f) return;
			Vector2 ap = m_Content.anchoredPosition;
			ap[axis] += delta;
			SetContentAnchoredPosition(ap);
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalized(value.x, 0);
				SetNormalized(value.y, 1);
			}
		}

		/// <summary>
		/// Unlike Unity, this stub raises onValueChanged at once, inside this call. Unity's
		/// ScrollRect only updates its bounds here and raises the event in its next LateUpdate,
		/// when it sees that the position or bounds have changed.
		/// </summary>
		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			if (m_Content == null) return;
			Vector2 current = m_Content.anchoredPosition;
			if (!horizontal) position.x = current.x;
			if (!vertical) position.y = current.y;
			if (position == current) return;
			m_Content.anchoredPosition = position;
			UpdateScrollbars();
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		/// <summary>
		/// Only the scrollbars' values are set here. Unity also sets each scrollbar's size from the
		/// ratio of view to content.
		/// </summary>
		void UpdateScrollbars()
		{
			if (horizontalScrollbar != null) horizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
			if (verticalScrollbar != null) verticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
		}

		// How far the content must move to lie within the view (zero when it does).
		Vector2 CalculateOffset(Vector2 delta)
		{
			Vector2 offset = Vector2.zero;
			if (movementType == MovementType.Unrestricted) return offset;
			Rect view, c;
			Bounds(out view, out c);
			Vector2 min = c.min + delta, max = c.max + delta;
			for (int axis = 0; axis < 2; axis++)
			{
				if (axis == 0 && !horizontal || axis == 1 && !vertical) continue;
				float vMin = view.min[axis], vMax = view.max[axis];
				// Unity handles smaller content differently: it pads the content bounds out to the
				// view's size, splitting the padding by the content's pivot, rather than pinning
				// the content to the left or top edge.
				if (max[axis] - min[axis] < vMax - vMin)
				{
					// Smaller content is held against the top (vertical) or left (horizontal) of the view.
					offset[axis] = axis == 0 ? vMin - min[axis] : vMax - max[axis];
				}
				else if (min[axis] > vMin) offset[axis] = vMin - min[axis];
				else if (max[axis] < vMax) offset[axis] = vMax - max[axis];
			}
			return offset;
		}

		public virtual void StopMovement() { m_Velocity = Vector2.zero; }

		protected virtual void LateUpdate()
		{
			if (m_Content == null) return;
			float dt = Time.unscaledDeltaTime;
			Vector2 offset = CalculateOffset(Vector2.zero);
			if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
			{
				Vector2 position = m_Content.anchoredPosition;
				for (int axis = 0; axis < 2; axis++)
				{
					// Unity's elastic return uses Mathf.SmoothDamp and keeps the velocity. This
					// stub instead moves a linear fraction dt / elasticity of the offset each
					// frame and zeroes the velocity.
					if (movementType == MovementType.Elastic && offset[axis] != 0f)
					{
						// Springs back within the elasticity time.
						float t = elasticity <= 0f ? 1f : Mathf.Clamp01(dt / elasticity);
						position[axis] += offset[axis] * t;
						m_Velocity[axis] = 0f;
					}
					else if (inertia)
					{
						m_Velocity[axis] *= Mathf.Pow(decelerationRate, dt);
						if (Mathf.Abs(m_Velocity[axis]) < 1f) m_Velocity[axis] = 0f;
						position[axis] += m_Velocity[axis] * dt;
					}
					else m_Velocity[axis] = 0f;
				}
				if (movementType == MovementType.Clamped)
				{
					Vector2 delta = position - m_Content.anchoredPosition;
					position += CalculateOffset(delta);
				}
				SetContentAnchoredPosition(position);
			}
			if (m_Dragging && inertia && dt > 0f)
			{
				Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / dt;
				m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
			}
			m_PrevPosition = m_Content.anchoredPosition;
		}

		// ---- dragging ----

		Vector2 LocalPointer(PointerEventData eventData)
		{
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local);
			return local;
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
			m_PointerStartLocal = LocalPointer(eventData);
			m_ContentStart = m_Content.anchoredPosition;
			m_Dragging = true;
		}

		/// <summary>
		/// With Elastic movement, Unity damps a drag past the edges with a rubber-band factor. Here
		/// the content follows the pointer one to one, and only Clamped movement is held back.
		/// </summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
			Vector2 position = m_ContentStart + (LocalPointer(eventData) - m_PointerStartLocal);
			if (movementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
			SetContentAnchoredPosition(position);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || m_Content == null) return;
			Vector2 delta = data.scrollDelta;
			delta.y *= -1f;
			if (vertical && !horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
			if (horizontal && !vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
			Vector2 position = m_Content.anchoredPosition + delta * scrollSensitivity;
			if (movementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
			SetContentAnchoredPosition(position);
		}

		/// <summary>
		/// These layout callbacks are empty in this stub. In Unity they refresh the bounds and
		/// scrollbars and lay out auto-hidden scrollbars.
		/// </summary>
		public virtual void Rebuild(CanvasUpdate executing) { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}
	}
}
