// Stand-in for UnityEngine.UI's auto layout: ILayoutElement/ILayoutController and friends, LayoutElement, the layout
// groups (horizontal, vertical, grid) with real size calculation and child placement, ContentSizeFitter,
// LayoutUtility and LayoutRebuilder (ForceRebuildLayoutImmediate runs the layout of a subtree: sizes bottom-up, then
// placement top-down, horizontal before vertical), and RectOffset for paddings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// LayoutUtility reads each size from the highest-priority enabled ILayoutElement on a
	/// rectangle. Layout groups total their children's sizes in CalculateLayoutInput and then size
	/// and place those children in SetLayout, while ContentSizeFitter resizes its own rectangle.
	/// Group setters and OnEnable, while the group is active, rebuild at once. The rebuild starts
	/// from the highest unbroken chain of ancestors that carry a layout group.
	/// </summary>
	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset() { }

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public Rect Add(Rect rect) { return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical); }
		public Rect Remove(Rect rect) { return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical); }

		public override string ToString() { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController { }
	public interface ILayoutSelfController : ILayoutController { }

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField] bool m_IgnoreLayout;
		[SerializeField] float m_MinWidth = -1f;
		[SerializeField] float m_MinHeight = -1f;
		[SerializeField] float m_PreferredWidth = -1f;
		[SerializeField] float m_PreferredHeight = -1f;
		[SerializeField] float m_FlexibleWidth = -1f;
		[SerializeField] float m_FlexibleHeight = -1f;
		[SerializeField] int m_LayoutPriority = 1;

		/// <summary>
		/// These setters only store the value here, unlike Unity's LayoutElement, whose setters
		/// mark the layout for rebuild when the value changes.
		/// </summary>
		public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
		public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
	}

	public static class LayoutUtility
	{
		// The value of the layout elements on the rectangle with the highest priority that set it (>= 0).
		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
		{
			ILayoutElement source;
			return GetLayoutProperty(rect, property, defaultValue, out source);
		}

		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
		{
			source = null;
			if (rect == null) return 0f;
			float value = defaultValue;
			int priority = int.MinValue;
			foreach (Component c in rect.GetComponents<Component>())
			{
				ILayoutElement e = c as ILayoutElement;
				if (e == null) continue;
				Behaviour b = c as Behaviour;
				if ((object)b != null && !b.isActiveAndEnabled) continue;
				int p = e.layoutPriority;
				if (p < priority) continue;
				float v = property(e);
				if (v < 0f) continue;
				if (p > priority)
				{
					value = v;
					priority = p;
					source = e;
				}
				else if (v > value)
				{
					value = v;
					source = e;
				}
			}
			return value;
		}

		public static float GetMinWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.minWidth, 0f); }
		public static float GetMinHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.minHeight, 0f); }
		public static float GetPreferredWidth(RectTransform rect) { return Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0f)); }
		public static float GetPreferredHeight(RectTransform rect) { return Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0f)); }
		public static float GetFlexibleWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleWidth, 0f); }
		public static float GetFlexibleHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleHeight, 0f); }
		public static float GetMinSize(RectTransform rect, int axis) { return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect); }
		public static float GetPreferredSize(RectTransform rect, int axis) { return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect); }
		public static float GetFlexibleSize(RectTransform rect, int axis) { return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect); }
	}

	public static class LayoutRebuilder
	{
		static void Controllers(RectTransform rect, Action<ILayoutController> action, bool selfFirst)
		{
			List<ILayoutController> list = new List<ILayoutController>();
			foreach (Component c in rect.GetComponents<Component>())
			{
				ILayoutController lc = c as ILayoutController;
				Behaviour b = c as Behaviour;
				if (lc == null || ((object)b != null && !b.isActiveAndEnabled)) continue;
				list.Add(lc);
			}
			// Self controllers (fitters) size the rectangle before groups place its children.
			list.Sort((a, b) => (b is ILayoutSelfController).CompareTo(a is ILayoutSelfController));
			foreach (ILayoutController lc in list) action(lc);
		}

		static void Inputs(RectTransform rect, bool horizontal)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy) return;
			for (int i = 0; i < rect.childCount; i++) Inputs(rect.GetChild(i) as RectTransform, horizontal);
			foreach (Component c in rect.GetComponents<Component>())
			{
				ILayoutElement e = c as ILayoutElement;
				Behaviour b = c as Behaviour;
				if (e == null || ((object)b != null && !b.isActiveAndEnabled)) continue;
				if (horizontal) e.CalculateLayoutInputHorizontal();
				else e.CalculateLayoutInputVertical();
			}
		}

		static void Place(RectTransform rect, bool horizontal)
		{
			if (rect == null || !rect.gameObject.activeInHierarchy) return;
			Controllers(rect, lc => { if (horizontal) lc.SetLayoutHorizontal(); else lc.SetLayoutVertical(); }, true);
			for (int i = 0; i < rect.childCount; i++) Place(rect.GetChild(i) as RectTransform, horizontal);
		}

		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null) return;
			Inputs(layoutRoot, true);
			Place(layoutRoot, true);
			Inputs(layoutRoot, false);
			Place(layoutRoot, false);
		}

		// Unity rebuilds at the next canvas update; with no rendering here the layout is rebuilt at once.
		public static void MarkLayoutForRebuild(RectTransform rect)
		{
			if (rect == null) return;
			RectTransform root = rect;
			for (Transform t = rect.parent; t != null; t = t.parent)
			{
				RectTransform rt = t as RectTransform;
				if (rt == null || rt.GetComponent<ILayoutGroup>() == null) break;
				root = rt;
			}
			ForceRebuildLayoutImmediate(root);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode
		{
			Unconstrained = 0,
			MinSize = 1,
			PreferredSize = 2,
		}

		[SerializeField] FitMode m_HorizontalFit;
		[SerializeField] FitMode m_VerticalFit;

		/// <summary>
		/// These setters only store the mode, and the fitter rebuilds neither on enable nor on a
		/// size change, unlike Unity's ContentSizeFitter. It acts only when a rebuild reaches its
		/// SetLayout methods.
		/// </summary>
		public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
		public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

		RectTransform rectTransform { get { return transform as RectTransform; } }

		void Fit(int axis, FitMode mode)
		{
			if (mode == FitMode.Unconstrained) return;
			float size = mode == FitMode.MinSize ? LayoutUtility.GetMinSize(rectTransform, axis) : LayoutUtility.GetPreferredSize(rectTransform, axis);
			rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		public virtual void SetLayoutHorizontal() { Fit(0, m_HorizontalFit); }
		public virtual void SetLayoutVertical() { Fit(1, m_VerticalFit); }
	}

	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
		Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value ?? new RectOffset(); SetDirty(); } }
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; SetDirty(); } }

		protected RectTransform rectTransform { get { return transform as RectTransform; } }
		protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			RectTransform rt = rectTransform;
			for (int i = 0; i < rt.childCount; i++)
			{
				RectTransform child = rt.GetChild(i) as RectTransform;
				if (child == null || !child.gameObject.activeInHierarchy) continue;
				bool ignored = false;
				foreach (Component c in child.GetComponents<Component>())
				{
					ILayoutIgnorer ig = c as ILayoutIgnorer;
					Behaviour b = c as Behaviour;
					if (ig != null && ig.ignoreLayout && ((object)b == null || b.isActiveAndEnabled)) ignored = true;
				}
				if (!ignored) m_RectChildren.Add(child);
			}
		}

		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		public virtual float minWidth { get { return GetTotalMinSize(0); } }
		public virtual float preferredWidth { get { return GetTotalPreferredSize(0); } }
		public virtual float flexibleWidth { get { return GetTotalFlexibleSize(0); } }
		public virtual float minHeight { get { return GetTotalMinSize(1); } }
		public virtual float preferredHeight { get { return GetTotalPreferredSize(1); } }
		public virtual float flexibleHeight { get { return GetTotalFlexibleSize(1); } }
		public virtual int layoutPriority { get { return 0; } }

		protected float GetTotalMinSize(int axis) { return m_TotalMinSize[axis]; }
		protected float GetTotalPreferredSize(int axis) { return m_TotalPreferredSize[axis]; }
		protected float GetTotalFlexibleSize(int axis) { return m_TotalFlexibleSize[axis]; }

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			m_TotalMinSize[axis] = totalMin;
			m_TotalPreferredSize[axis] = totalPreferred;
			m_TotalFlexibleSize[axis] = totalFlexible;
		}

		protected float GetAlignmentOnAxis(int axis)
		{
			return axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
		}

		// Where content of the given size starts on the axis, from the padding and the alignment of the surplus.
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float required = requiredSpaceWithoutPadding + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
			float available = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
			float surplus = available - required;
			return (axis == 0 ? m_Padding.left : m_Padding.top) + surplus * GetAlignmentOnAxis(axis);
		}

		// Puts a child at pos from the top-left of this rectangle along the axis, keeping or setting its size.
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
		{
			SetChildAlongAxisWithScale(rect, axis, pos, rect.sizeDelta[axis], 1f);
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			SetChildAlongAxisWithScale(rect, axis, pos, size, 1f);
		}

		/// <summary>
		/// No driven properties are recorded here, unlike Unity, which locks the anchors, position
		/// and size a group sets against editing.
		/// </summary>
		protected void SetChildAlongAxisWithScale(RectTransform rect, int axis, float pos, float size, float scaleFactor)
		{
			if (rect == null) return;
			Vector2 min = rect.anchorMin, max = rect.anchorMax;
			min[axis] = axis == 0 ? 0f : 1f;
			max[axis] = min[axis];
			rect.anchorMin = min;
			rect.anchorMax = max;
			Vector2 sd = rect.sizeDelta;
			sd[axis] = size;
			rect.sizeDelta = sd;
			Vector2 ap = rect.anchoredPosition;
			ap[axis] = axis == 0 ? pos + size * rect.pivot[axis] * scaleFactor : -pos - size * (1f - rect.pivot[axis]) * scaleFactor;
			rect.anchoredPosition = ap;
		}

		protected void SetDirty()
		{
			if (!IsActive()) return;
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
		}

		/// <summary>
		/// There is no OnDisable counterpart here, so disabling a group leaves its children in
		/// place, unlike Unity, which marks the layout for rebuild on disable.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		/// <summary>
		/// Empty here, so resizing the group's rectangle does not relayout its children, unlike
		/// Unity, where a root layout group marks itself dirty on a size change.
		/// </summary>
		protected override void OnRectTransformDimensionsChange() { }
		protected virtual void OnTransformChildrenChanged() { SetDirty(); }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;
		[SerializeField] protected bool m_ChildScaleWidth;
		[SerializeField] protected bool m_ChildScaleHeight;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
		public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; SetDirty(); } }
		public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; SetDirty(); } }
		public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; SetDirty(); } }
		public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; SetDirty(); } }
		public bool childScaleWidth { get { return m_ChildScaleWidth; } set { m_ChildScaleWidth = value; SetDirty(); } }
		public bool childScaleHeight { get { return m_ChildScaleHeight; } set { m_ChildScaleHeight = value; SetDirty(); } }

		void ChildSizes(RectTransform child, int axis, bool control, bool forceExpand, out float min, out float preferred, out float flexible)
		{
			if (!control)
			{
				min = child.sizeDelta[axis];
				preferred = min;
				flexible = 0f;
			}
			else
			{
				min = LayoutUtility.GetMinSize(child, axis);
				preferred = LayoutUtility.GetPreferredSize(child, axis);
				flexible = LayoutUtility.GetFlexibleSize(child, axis);
			}
			if (forceExpand) flexible = Mathf.Max(flexible, 1f);
		}

		float Scale(RectTransform child, int axis)
		{
			bool useScale = axis == 0 ? m_ChildScaleWidth : m_ChildScaleHeight;
			return useScale ? child.localScale[axis] : 1f;
		}

		protected void CalcAlongAxis(int axis, bool isVertical)
		{
			float combinedPadding = axis == 0 ? padding.horizontal : padding.vertical;
			bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool forceExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float totalMin = combinedPadding, totalPreferred = combinedPadding, totalFlexible = 0f;
			bool alongOtherAxis = isVertical ^ (axis == 1);
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				ChildSizes(child, axis, control, forceExpand, out min, out preferred, out flexible);
				float s = Scale(child, axis);
				min *= s;
				preferred *= s;
				flexible *= s;
				if (alongOtherAxis)
				{
					totalMin = Mathf.Max(min + combinedPadding, totalMin);
					totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
					totalFlexible = Mathf.Max(flexible, totalFlexible);
				}
				else
				{
					totalMin += min + m_Spacing;
					totalPreferred += preferred + m_Spacing;
					totalFlexible += flexible;
				}
			}
			if (!alongOtherAxis && rectChildren.Count > 0)
			{
				totalMin -= m_Spacing;
				totalPreferred -= m_Spacing;
			}
			totalPreferred = Mathf.Max(totalMin, totalPreferred);
			SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
		}

		protected void SetChildrenAlongAxis(int axis, bool isVertical)
		{
			float size = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
			bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
			bool forceExpand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
			float alignment = GetAlignmentOnAxis(axis);
			bool alongOtherAxis = isVertical ^ (axis == 1);
			if (alongOtherAxis)
			{
				float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
				foreach (RectTransform child in rectChildren)
				{
					float min, preferred, flexible;
					ChildSizes(child, axis, control, forceExpand, out min, out preferred, out flexible);
					float s = Scale(child, axis);
					float required = Mathf.Clamp(innerSize, min, flexible > 0f ? size : preferred);
					float start = GetStartOffset(axis, required * s);
					if (control) SetChildAlongAxisWithScale(child, axis, start, required, s);
					else
					{
						float offsetInCell = (required - child.sizeDelta[axis]) * alignment;
						SetChildAlongAxisWithScale(child, axis, start + offsetInCell, child.sizeDelta[axis], s);
					}
				}
				return;
			}
			float pos = axis == 0 ? padding.left : padding.top;
			float itemFlexibleMultiplier = 0f;
			float surplus = size - GetTotalPreferredSize(axis);
			if (surplus > 0f)
			{
				if (GetTotalFlexibleSize(axis) == 0f)
					pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
				else
					itemFlexibleMultiplier = surplus / GetTotalFlexibleSize(axis);
			}
			float minMaxLerp = 0f;
			if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
				minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
			foreach (RectTransform child in rectChildren)
			{
				float min, preferred, flexible;
				ChildSizes(child, axis, control, forceExpand, out min, out preferred, out flexible);
				float s = Scale(child, axis);
				float childSize = Mathf.Lerp(min, preferred, minMaxLerp) + flexible * itemFlexibleMultiplier;
				if (control) SetChildAlongAxisWithScale(child, axis, pos, childSize, s);
				else
				{
					float offsetInCell = (childSize - child.sizeDelta[axis]) * alignment;
					SetChildAlongAxisWithScale(child, axis, pos + offsetInCell * s, child.sizeDelta[axis], s);
				}
				pos += childSize * s + m_Spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, false);
		}

		public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, false); }
		public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
		public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			CalcAlongAxis(0, true);
		}

		public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
		public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
		public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		[SerializeField] protected Corner m_StartCorner = Corner.UpperLeft;
		[SerializeField] protected Axis m_StartAxis = Axis.Horizontal;
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;
		[SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
		[SerializeField] protected int m_ConstraintCount = 2;

		public Corner startCorner { get { return m_StartCorner; } set { m_StartCorner = value; SetDirty(); } }
		public Axis startAxis { get { return m_StartAxis; } set { m_StartAxis = value; SetDirty(); } }
		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; SetDirty(); } }
		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; SetDirty(); } }
		public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; SetDirty(); } }
		public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); SetDirty(); } }

		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			int count = rectChildren.Count;
			int minColumns, preferredColumns;
			if (m_Constraint == Constraint.FixedColumnCount)
				minColumns = preferredColumns = m_ConstraintCount;
			else if (m_Constraint == Constraint.FixedRowCount)
				minColumns = preferredColumns = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
			else
			{
				minColumns = 1;
				preferredColumns = Mathf.CeilToInt(Mathf.Sqrt(count));
			}
			SetLayoutInputForAxis(
				padding.horizontal + (m_CellSize.x + m_Spacing.x) * minColumns - m_Spacing.x,
				padding.horizontal + (m_CellSize.x + m_Spacing.x) * preferredColumns - m_Spacing.x,
				-1f, 0);
		}

		public override void CalculateLayoutInputVertical()
		{
			int count = rectChildren.Count;
			int minRows;
			if (m_Constraint == Constraint.FixedColumnCount)
				minRows = Mathf.CeilToInt(count / (float)m_ConstraintCount - 0.001f);
			else if (m_Constraint == Constraint.FixedRowCount)
				minRows = m_ConstraintCount;
			else
			{
				float width = rectTransform.rect.width;
				int cellCountX = Mathf.Max(1, Mathf.FloorToInt((width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
				minRows = Mathf.CeilToInt(count / (float)cellCountX);
			}
			float minSpace = padding.vertical + (m_CellSize.y + m_Spacing.y) * minRows - m_Spacing.y;
			SetLayoutInputForAxis(minSpace, minSpace, -1f, 1);
		}

		public override void SetLayoutHorizontal() { SetCells(0); }
		public override void SetLayoutVertical() { SetCells(1); }

		/// <summary>
		/// Here the horizontal pass places columns and the vertical pass places rows. Unity's
		/// GridLayoutGroup only sets cell sizes on the horizontal pass and places both axes on the
		/// vertical one.
		/// </summary>
		void SetCells(int axis)
		{
			int count = rectChildren.Count;
			if (count == 0) return;
			Rect r = rectTransform.rect;
			int cellsX, cellsY;
			if (m_Constraint == Constraint.FixedColumnCount)
			{
				cellsX = m_ConstraintCount;
				cellsY = count > cellsX ? count / cellsX + (count % cellsX > 0 ? 1 : 0) : 1;
			}
			else if (m_Constraint == Constraint.FixedRowCount)
			{
				cellsY = m_ConstraintCount;
				cellsX = count > cellsY ? count / cellsY + (count % cellsY > 0 ? 1 : 0) : 1;
			}
			else
			{
				cellsX = m_CellSize.x + m_Spacing.x <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((r.width - padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
				cellsY = m_CellSize.y + m_Spacing.y <= 0f ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt((r.height - padding.vertical + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
			}
			int cornerX = (int)m_StartCorner % 2;
			int cornerY = (int)m_StartCorner / 2;
			int cellsPrimary, actualX, actualY;
			if (m_StartAxis == Axis.Horizontal)
			{
				cellsPrimary = cellsX;
				actualX = Mathf.Clamp(cellsX, 1, count);
				actualY = Mathf.Clamp(cellsY, 1, Mathf.CeilToInt(count / (float)cellsPrimary));
			}
			else
			{
				cellsPrimary = cellsY;
				actualY = Mathf.Clamp(cellsY, 1, count);
				actualX = Mathf.Clamp(cellsX, 1, Mathf.CeilToInt(count / (float)cellsPrimary));
			}
			Vector2 required = new Vector2(actualX * m_CellSize.x + (actualX - 1) * m_Spacing.x, actualY * m_CellSize.y + (actualY - 1) * m_Spacing.y);
			Vector2 start = new Vector2(GetStartOffset(0, required.x), GetStartOffset(1, required.y));
			for (int i = 0; i < count; i++)
			{
				int posX, posY;
				if (m_StartAxis == Axis.Horizontal)
				{
					posX = i % cellsPrimary;
					posY = i / cellsPrimary;
				}
				else
				{
					posX = i / cellsPrimary;
					posY = i % cellsPrimary;
				}
				if (cornerX == 1) posX = actualX - 1 - posX;
				if (cornerY == 1) posY = actualY - 1 - posY;
				if (axis == 0) SetChildAlongAxis(rectChildren[i], 0, start.x + (m_CellSize.x + m_Spacing.x) * posX, m_CellSize.x);
				else SetChildAlongAxis(rectChildren[i], 1, start.y + (m_CellSize.y + m_Spacing.y) * posY, m_CellSize.y);
			}
		}
	}
}
