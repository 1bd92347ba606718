// Stand-in for UnityEngine's RectTransform (and RectTransformUtility): a Transform with a rectangle placed by anchors
// in its parent's rectangle, a pivot and a size delta, all with the real math. The Transform's local position stays
// the one truth: anchoredPosition is read from it relative to the anchor reference point, and changes to anchors,
// pivot or size keep the anchored positions of this rectangle and of the ones below it, as Unity does. The
// RectTransform of a root Canvas that is not in world space is sized to the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every layout getter first reapplies the root canvas sizing. Each anchor, pivot or size
	/// setter saves the anchored positions of the whole subtree, makes its change, then writes
	/// those positions back, so layout values and local positions change together.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public enum Edge
		{
			Left = 0,
			Right = 1,
			Top = 2,
			Bottom = 3,
		}

		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1,
		}

		public delegate void ReapplyDrivenProperties(RectTransform driven);

#pragma warning disable CS0067
		/// <summary>
		/// Nothing in this stub ever raises this event, whereas Unity raises it when driven
		/// properties need to be reapplied.
		/// </summary>
		public static event ReapplyDrivenProperties reapplyDrivenProperties;
#pragma warning restore CS0067

		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		RectTransform() { }

		// ---- the canvas that drives a root rectangle ----

		Canvas DrivingCanvas
		{
			get
			{
				if (gameObject == null) return null;
				Canvas c = gameObject.GetComponent<Canvas>();
				if ((object)c == null || c.renderMode == RenderMode.WorldSpace) return null;
				Transform p = parent;
				return (object)p != null && (object)p.GetComponentInParent<Canvas>(true) != null ? null : c;
			}
		}

		void ApplyDriven()
		{
			Canvas c = DrivingCanvas;
			if ((object)c == null) return;
			float scale = c.scaleFactor <= 0f ? 1f : c.scaleFactor;
			m_AnchorMin = Vector2.zero;
			m_AnchorMax = Vector2.zero;
			m_Pivot = new Vector2(0.5f, 0.5f);
			m_SizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
			// A Screen Space - Camera root canvas only gets its size set here and keeps its own
			// position and scale, whereas Unity also places that canvas in front of its camera.
			if (c.renderMode == RenderMode.ScreenSpaceOverlay && (object)parent == null)
			{
				m_LocalPosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
				m_LocalScale = new Vector3(scale, scale, scale);
			}
		}

		// ---- geometry ----

		Rect ParentRect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				return (object)p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
			}
		}

		Vector2 AnchorReference(Rect parentRect)
		{
			return new Vector2(
				parentRect.x + parentRect.width * Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x),
				parentRect.y + parentRect.height * Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
		}

		public Rect rect
		{
			get
			{
				ApplyDriven();
				Rect p = ParentRect;
				Vector2 size = new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 anchoredPosition
		{
			get
			{
				ApplyDriven();
				Vector2 reference = AnchorReference(ParentRect);
				Vector3 lp = localPosition;
				return new Vector2(lp.x - reference.x, lp.y - reference.y);
			}
			set
			{
				Vector2 reference = AnchorReference(ParentRect);
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set
			{
				Vector2 reference = AnchorReference(ParentRect);
				localPosition = new Vector3(reference.x + value.x, reference.y + value.y, value.z);
			}
		}

		// Runs a change to this rectangle's layout values, keeping the anchored positions of it and all below it.
		void KeepingAnchoredPositions(Action change)
		{
			List<KeyValuePair<RectTransform, Vector2>> kept = new List<KeyValuePair<RectTransform, Vector2>>();
			Collect(this, kept);
			change();
			foreach (KeyValuePair<RectTransform, Vector2> k in kept) k.Key.anchoredPosition = k.Value;
		}

		static void Collect(RectTransform rt, List<KeyValuePair<RectTransform, Vector2>> into)
		{
			into.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
			for (int i = 0; i < rt.childCount; i++)
			{
				RectTransform child = rt.GetChild(i) as RectTransform;
				if ((object)child != null) Collect(child, into);
			}
		}

		public Vector2 anchorMin
		{
			get { ApplyDriven(); return m_AnchorMin; }
			set { if (m_AnchorMin != value) KeepingAnchoredPositions(() => m_AnchorMin = value); }
		}

		public Vector2 anchorMax
		{
			get { ApplyDriven(); return m_AnchorMax; }
			set { if (m_AnchorMax != value) KeepingAnchoredPositions(() => m_AnchorMax = value); }
		}

		public Vector2 pivot
		{
			get { ApplyDriven(); return m_Pivot; }
			set { if (m_Pivot != value) KeepingAnchoredPositions(() => m_Pivot = value); }
		}

		public Vector2 sizeDelta
		{
			get { ApplyDriven(); return m_SizeDelta; }
			set
			{
				if (m_SizeDelta == value) return;
				Vector2 old = rect.size;
				KeepingAnchoredPositions(() => m_SizeDelta = value);
				// Here only a sizeDelta change sends OnRectTransformDimensionsChange, and only to
				// this object. In Unity, anchor changes and parent resizes that change the
				// rectangle's size send it too, children included.
				if (old != rect.size) DimensionsChanged();
			}
		}

		void DimensionsChanged()
		{
			if (gameObject == null) return;
			gameObject.SendMessage("OnRectTransformDimensionsChange", SendMessageOptions.DontRequireReceiver);
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				Vector2 ap = anchoredPosition;
				sizeDelta -= offset;
				anchoredPosition = ap + Vector2.Scale(offset, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				Vector2 ap = anchoredPosition;
				sizeDelta += offset;
				anchoredPosition = ap + Vector2.Scale(offset, pivot);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Rect p = ParentRect;
			float parentSize = i == 0 ? p.width : p.height;
			Vector2 sd = sizeDelta;
			sd[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
			sizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 min = anchorMin, max = anchorMax;
			min[axis] = anchor;
			max[axis] = anchor;
			anchorMin = min;
			anchorMax = max;
			Vector2 sd = sizeDelta;
			sd[axis] = size;
			sizeDelta = sd;
			Vector2 ap = anchoredPosition;
			ap[axis] = end ? -inset - size * (1f - pivot[axis]) : inset + size * pivot[axis];
			anchoredPosition = ap;
		}

		public void ForceUpdateRectTransforms() { ApplyDriven(); }
	}

	public static class RectTransformUtility
	{
		static Vector2 ToScreen(Camera cam, Vector3 world)
		{
			if (cam == null) return new Vector2(world.x, world.y);
			Vector3 s = cam.WorldToScreenPoint(world);
			return new Vector2(s.x, s.y);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return ToScreen(cam, worldPoint); }

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
			return rect.rect.Contains(local);
		}

		// The point on the rectangle's plane under the screen point, in the rectangle's local space.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(normal, ray.direction);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float t = Vector3.Dot(normal, rect.position - ray.origin) / denom;
			worldPoint = ray.origin + ray.direction * t;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			return cam == null ? new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPos);
		}

		/// <summary>
		/// Returns the rectangle unchanged, whereas Unity snaps it to pixels when the canvas is
		/// pixel perfect.
		/// </summary>
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) { return rectTransform.rect; }

		/// <summary>
		/// Returns the point unchanged, whereas Unity snaps it to pixels when the canvas is pixel
		/// perfect.
		/// </summary>
		public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) { return point; }

		public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
		{
			RectTransform[] rects = child.GetComponentsInChildren<RectTransform>(false);
			if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3[] corners = new Vector3[4];
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			foreach (RectTransform r in rects)
			{
				r.GetWorldCorners(corners);
				foreach (Vector3 c in corners)
				{
					Vector3 p = root.InverseTransformPoint(c);
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
			Bounds b = new Bounds(min, Vector3.zero);
			b.Encapsulate(max);
			return b;
		}

		public static Bounds CalculateRelativeRectTransformBounds(Transform trans) { return CalculateRelativeRectTransformBounds(trans, trans); }

		public static void FlipLayoutOnAxis(RectTransform rect, int axis, bool keepPositioning, bool recursive)
		{
			if (rect == null) return;
			if (recursive)
				for (int i = 0; i < rect.childCount; i++)
				{
					RectTransform child = rect.GetChild(i) as RectTransform;
					if (child != null) FlipLayoutOnAxis(child, axis, false, true);
				}
			Vector2 pivot = rect.pivot; pivot[axis] = 1f - pivot[axis]; rect.pivot = pivot;
			if (keepPositioning) return;
			Vector2 ap = rect.anchoredPosition; ap[axis] = -ap[axis]; rect.anchoredPosition = ap;
			Vector2 min = rect.anchorMin, max = rect.anchorMax;
			float t = min[axis]; min[axis] = 1f - max[axis]; max[axis] = 1f - t;
			rect.anchorMin = min; rect.anchorMax = max;
		}
	}
}
