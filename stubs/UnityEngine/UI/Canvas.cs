// Stand-in for UnityEngine's Canvas, CanvasGroup and CanvasRenderer (with RenderMode): the canvas keeps its render
// mode, camera and sorting and sizes its root RectTransform to the screen (see RectTransform); ForceUpdateCanvases
// rebuilds the dirty graphics and layouts. A CanvasGroup keeps alpha/interactable/blocksRaycasts and combines with
// the groups above it; a CanvasRenderer keeps the colour, alpha, cull flag, materials and mesh it would draw.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Canvas keeps its render settings as plain properties and finds its root canvas, sorting
	/// order and event camera by walking up to the topmost canvas. ForceUpdateCanvases raises
	/// willRenderCanvases, then rebuilds the layout and graphics under each root canvas.
	/// CanvasGroup.Combined multiplies the alpha and ANDs the flags of the enabled groups going
	/// upward until a group ignores its parents. CanvasRenderer uses that result for its inherited
	/// alpha.
	/// </summary>
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2,
	}

	[Flags]
	public enum AdditionalCanvasShaderChannels
	{
		None = 0,
		TexCoord1 = 1,
		TexCoord2 = 2,
		TexCoord3 = 4,
		Normal = 8,
		Tangent = 16,
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();

#pragma warning disable CS0067
		public static event WillRenderCanvases willRenderCanvases;
#pragma warning restore CS0067

		int m_SortingOrder;

		[field: SerializeField] public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		[field: SerializeField] public Camera worldCamera { get; set; }
		[field: SerializeField] public bool overrideSorting { get; set; }
		[field: SerializeField] public bool pixelPerfect { get; set; }
		[field: SerializeField] public bool overridePixelPerfect { get; set; }
		[field: SerializeField] public float scaleFactor { get; set; } = 1f;
		[field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100f;
		[field: SerializeField] public float planeDistance { get; set; } = 100f;
		[field: SerializeField] public float normalizedSortingGridSize { get; set; } = 0.1f;
		[field: SerializeField] public string sortingLayerName { get; set; } = "Default";
		[field: SerializeField] public int sortingLayerID { get; set; }
		[field: SerializeField] public int targetDisplay { get; set; }
		[field: SerializeField] public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		Canvas ParentCanvas
		{
			get
			{
				Transform p = transform.parent;
				return p == null ? null : p.GetComponentInParent<Canvas>(true);
			}
		}

		public bool isRootCanvas { get { return ParentCanvas == null; } }

		public Canvas rootCanvas
		{
			get
			{
				Canvas c = this;
				for (Canvas p = c.ParentCanvas; p != null; p = p.ParentCanvas) c = p;
				return c;
			}
		}

		// The sorting in force: a nested canvas takes its root's unless it overrides it.
		internal int EffectiveSortingOrder
		{
			get { return isRootCanvas || overrideSorting ? m_SortingOrder : ParentCanvas.EffectiveSortingOrder; }
		}

		public int renderOrder { get { return EffectiveSortingOrder; } }
		public int cachedSortingLayerValue { get { return sortingLayerID; } }

		public Rect pixelRect
		{
			get
			{
				if (renderMode == RenderMode.ScreenSpaceCamera && worldCamera != null) return worldCamera.pixelRect;
				return new Rect(0f, 0f, Screen.width, Screen.height);
			}
		}

		// The camera that events on this canvas are seen through (none for an overlay canvas).
		internal Camera EventCamera
		{
			get
			{
				Canvas root = rootCanvas;
				if (root.renderMode == RenderMode.ScreenSpaceOverlay) return null;
				return root.worldCamera != null ? root.worldCamera : Camera.main;
			}
		}

		public static void ForceUpdateCanvases()
		{
			WillRenderCanvases handler = willRenderCanvases;
			if (handler != null) handler();
			foreach (Canvas c in Object.FindObjectsOfType<Canvas>())
			{
				if (!c.isRootCanvas) continue;
				UI.LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)c.transform);
				foreach (UI.Graphic g in c.GetComponentsInChildren<UI.Graphic>())
					g.Rebuild(UI.CanvasUpdate.PreRender);
			}
		}

		public static Material GetDefaultCanvasMaterial() { return UI.Graphic.defaultGraphicMaterial; }
		public static Material GetETC1SupportedCanvasMaterial() { return UI.Graphic.defaultGraphicMaterial; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		float m_Alpha = 1f;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
		[field: SerializeField] public bool ignoreParentGroups { get; set; }

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }

		// Combined state of the enabled groups from an object up to the first that ignores its parents.
		internal static void Combined(GameObject go, out float alpha, out bool interactable, out bool blocksRaycasts)
		{
			alpha = 1f;
			interactable = true;
			blocksRaycasts = true;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					alpha *= g.alpha;
					interactable &= g.interactable;
					blocksRaycasts &= g.blocksRaycasts;
					stop |= g.ignoreParentGroups;
				}
				if (stop) break;
			}
		}
	}

	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		float m_Alpha = 1f;
		Material[] m_Materials = new Material[0];
		Texture m_Texture;
		Mesh m_Mesh;

		[field: SerializeField] public bool cull { get; set; }
		[field: SerializeField] public bool cullTransparentMesh { get; set; }
		[field: SerializeField] public bool hasPopInstruction { get; set; }
		/// <summary>
		/// Always false, unlike Unity, which reports true once a change has made the positions of
		/// the generated geometry out of date.
		/// </summary>
		public bool hasMoved { get { return false; } }
		[field: SerializeField] public bool hasRectClipping { get; private set; }
		[field: SerializeField] public Rect clipRect { get; private set; }
		[field: SerializeField] public int absoluteDepth { get; internal set; }
		[field: SerializeField] public int relativeDepth { get; internal set; }
		[field: SerializeField] public int popMaterialCount { get; set; }

		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }

		public void SetAlpha(float alpha) { m_Alpha = alpha; }
		public float GetAlpha() { return m_Alpha; }

		// The alpha that reaches the screen: own alpha, colour alpha and the canvas groups above.
		public float GetInheritedAlpha()
		{
			float groups;
			bool i, b;
			CanvasGroup.Combined(gameObject, out groups, out i, out b);
			return m_Alpha * m_Color.a * groups;
		}

		public int materialCount
		{
			get { return m_Materials.Length; }
			set { Array.Resize(ref m_Materials, Math.Max(0, value)); }
		}

		public void SetMaterial(Material material, int index)
		{
			if (index >= m_Materials.Length) materialCount = index + 1;
			m_Materials[index] = material;
		}

		public void SetMaterial(Material material, Texture texture)
		{
			SetMaterial(material, 0);
			m_Texture = texture;
		}

		public Material GetMaterial() { return GetMaterial(0); }
		public Material GetMaterial(int index) { return index < m_Materials.Length ? m_Materials[index] : null; }

		public void SetTexture(Texture texture) { m_Texture = texture; }
		public Texture GetTexture() { return m_Texture; }

		public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
		public Mesh GetMesh() { return m_Mesh; }

		public void Clear()
		{
			m_Mesh = null;
			m_Texture = null;
			m_Materials = new Material[0];
		}

		public void EnableRectClipping(Rect rect)
		{
			hasRectClipping = true;
			clipRect = rect;
		}

		public void DisableRectClipping() { hasRectClipping = false; }
	}
}
