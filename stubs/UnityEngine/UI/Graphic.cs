// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic, VertexHelper, UIVertex and CanvasUpdate: a UI element with a
// colour, a material (the shared "Default UI Material" when none is set) and a mesh that OnPopulateMesh builds into a
// VertexHelper when the graphic is rebuilt (its mesh, colour and material then go to its CanvasRenderer). Nothing is
// drawn. CrossFadeColor/CrossFadeAlpha tween the CanvasRenderer's colour over time. Also the graphic raycasting used
// by EventSystem.RaycastAll.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Setters, OnEnable and size changes raise a graphic's dirty flags. Rebuild at the PreRender
	/// stage then does two things and clears the flags it used. It rebuilds the mesh:
	/// OnPopulateMesh fills a VertexHelper, each IMeshModifier component edits it in component
	/// order, and the result goes into one Mesh the graphic reuses. It also resolves the material
	/// by passing it through each IMaterialModifier. GraphicRaycasting collects hits across root
	/// canvases.
	/// </summary>
	public enum CanvasUpdate
	{
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
		LatePreRender = 4,
		MaxUpdateValue = 5,
	}

	public interface ICanvasElement
	{
		void Rebuild(CanvasUpdate executing);
		Transform transform { get; }
		void LayoutComplete();
		void GraphicUpdateComplete();
		bool IsDestroyed();
	}

	public interface IMaterialModifier
	{
		Material GetModifiedMaterial(Material baseMaterial);
	}

	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0;
		public Vector2 uv1;
		public Vector2 uv2;
		public Vector2 uv3;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = Vector3.back,
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
			uv1 = Vector2.zero,
		};
	}

	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Vertices = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public VertexHelper() { }

		public VertexHelper(Mesh m)
		{
			Vector3[] v = m.vertices;
			Vector2[] uv = m.uv;
			Color[] c = m.colors;
			for (int i = 0; i < v.Length; i++)
				AddVert(v[i], i < c.Length ? (Color32)c[i] : new Color32(255, 255, 255, 255), i < uv.Length ? uv[i] : Vector2.zero);
			m_Indices.AddRange(m.triangles);
		}

		public int currentVertCount { get { return m_Vertices.Count; } }
		public int currentIndexCount { get { return m_Indices.Count; } }

		public void Clear()
		{
			m_Vertices.Clear();
			m_Indices.Clear();
		}

		public void Dispose() { Clear(); }

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
		{
			m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			AddVert(position, color, uv0, Vector2.zero, Vector3.back, new Vector4(1f, 0f, 0f, -1f));
		}

		public void AddVert(UIVertex v) { m_Vertices.Add(v); }

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Vertices.Count;
			for (int i = 0; i < 4; i++) AddVert(verts[i]);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}

		public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
		{
			int start = m_Vertices.Count;
			m_Vertices.AddRange(verts);
			foreach (int i in indices) m_Indices.Add(start + i);
		}

		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			int start = m_Vertices.Count;
			m_Vertices.AddRange(verts);
			for (int i = 0; i < verts.Count; i++) m_Indices.Add(start + i);
		}

		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in m_Indices) stream.Add(m_Vertices[i]);
		}

		/// <summary>
		/// Only positions, uv0 and colours reach the mesh here, unlike Unity's FillMesh, which also
		/// writes normals, tangents and the extra UV channels.
		/// </summary>
		public void FillMesh(Mesh mesh)
		{
			mesh.Clear();
			Vector3[] pos = new Vector3[m_Vertices.Count];
			Vector2[] uv = new Vector2[m_Vertices.Count];
			Color[] col = new Color[m_Vertices.Count];
			for (int i = 0; i < pos.Length; i++)
			{
				pos[i] = m_Vertices[i].position;
				uv[i] = m_Vertices[i].uv0;
				col[i] = m_Vertices[i].color;
			}
			mesh.vertices = pos;
			mesh.uv = uv;
			mesh.colors = col;
			mesh.triangles = m_Indices.ToArray();
		}
	}

	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	[DisallowMultipleComponent]
	public abstract class Graphic : UIBehaviour, ICanvasElement
	{
		static Material s_DefaultUI;
		static Texture2D s_WhiteTexture;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;

		bool m_VertsDirty = true;
		bool m_MaterialDirty = true;
		bool m_LayoutDirty = true;
		Coroutine m_Tween;
		Mesh m_Mesh;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
					s_DefaultUI.name = "Default UI Material";
				}
				return s_DefaultUI;
			}
		}

		protected static Texture2D s_WhiteTexture2D
		{
			get { return s_WhiteTexture ?? (s_WhiteTexture = Texture2D.whiteTexture); }
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value) return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value) return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering
		{
			get
			{
				Material m = material;
				foreach (Component c in GetComponents<Component>())
				{
					IMaterialModifier mod = c as IMaterialModifier;
					if (mod != null) m = mod.GetModifiedMaterial(m);
				}
				return m;
			}
		}

		public virtual Texture mainTexture { get { return s_WhiteTexture2D; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public int depth { get { CanvasRenderer r = canvasRenderer; return r == null ? -1 : r.absoluteDepth; } }

		// ---- dirtiness and rebuild ----

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// These only raise flags in this stub, unlike Unity, which also registers the graphic for
		/// a canvas rebuild before the next render.
		/// </summary>
		public virtual void SetLayoutDirty() { m_LayoutDirty = true; }
		public virtual void SetVerticesDirty() { m_VertsDirty = true; }
		public virtual void SetMaterialDirty() { m_MaterialDirty = true; }

		// Builds what would be drawn and hands it to the CanvasRenderer.
		public virtual void Rebuild(CanvasUpdate update)
		{
			if (update != CanvasUpdate.PreRender) return;
			CanvasRenderer r = canvasRenderer;
			if (r == null) return;
			if (m_VertsDirty)
			{
				UpdateGeometry();
				m_VertsDirty = false;
			}
			if (m_MaterialDirty)
			{
				UpdateMaterial();
				m_MaterialDirty = false;
			}
		}

		protected virtual void UpdateGeometry()
		{
			using (VertexHelper vh = new VertexHelper())
			{
				if (rectTransform != null && rectTransform.rect.width >= 0f && rectTransform.rect.height >= 0f) OnPopulateMesh(vh);
				foreach (Component c in GetComponents<Component>())
				{
					IMeshModifier mod = c as IMeshModifier;
					if (mod != null) mod.ModifyMesh(vh);
				}
				if (m_Mesh == null) m_Mesh = new Mesh { name = "Shared UI Mesh" };
				vh.FillMesh(m_Mesh);
				canvasRenderer.SetMesh(m_Mesh);
			}
		}

		protected virtual void UpdateMaterial()
		{
			canvasRenderer.materialCount = 1;
			canvasRenderer.SetMaterial(materialForRendering, 0);
			canvasRenderer.SetTexture(mainTexture);
		}

		public virtual void LayoutComplete() { m_LayoutDirty = false; }
		public virtual void GraphicUpdateComplete() { }
		public virtual void OnCullingChanged() { }

		// A quad over the rectangle in the graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		/// <summary>
		/// Always the plain rectangle here, unlike Unity, which snaps it to pixels on a
		/// pixel-perfect screen-space canvas.
		/// </summary>
		public Rect GetPixelAdjustedRect()
		{
			RectTransform rt = rectTransform;
			return rt == null ? new Rect() : rt.rect;
		}

		public Vector2 PixelAdjustPoint(Vector2 point) { return point; }

		public virtual void SetNativeSize() { }

		// Whether a screen point hits this graphic (its rectangle as seen through the camera).
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return false;
			return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			CanvasRenderer r = canvasRenderer;
			if (r != null) r.Clear();
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			SetVerticesDirty();
		}

		// ---- tweens ----

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			CanvasRenderer r = canvasRenderer;
			if (r == null || (!useRGB && !useAlpha)) return;
			Color from = r.GetColor();
			Color to = new Color(useRGB ? targetColor.r : from.r, useRGB ? targetColor.g : from.g, useRGB ? targetColor.b : from.b, useAlpha ? targetColor.a : from.a);
			if (m_Tween != null) StopCoroutine(m_Tween);
			m_Tween = null;
			if (duration <= 0f || !isActiveAndEnabled)
			{
				r.SetColor(to);
				return;
			}
			m_Tween = StartCoroutine(Tween(r, from, to, duration, ignoreTimeScale));
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}

		IEnumerator Tween(CanvasRenderer r, Color from, Color to, float duration, bool ignoreTimeScale)
		{
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				r.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
				yield return null;
			}
			r.SetColor(to);
			m_Tween = null;
		}
	}

	public abstract class MaskableGraphic : Graphic, IMaterialModifier
	{
		[field: SerializeField] public bool maskable { get; set; } = true;
		[field: SerializeField] public bool isMaskingGraphic { get; set; }
		public MaskableGraphic.CullStateChangedEvent onCullStateChanged = new CullStateChangedEvent();

		public class CullStateChangedEvent : Events.UnityEvent<bool> { }

		/// <summary>
		/// The material comes back unchanged and the two recalculate methods do nothing, unlike
		/// Unity, where a masked graphic gets a stencil material and can be clipped.
		/// </summary>
		public virtual Material GetModifiedMaterial(Material baseMaterial) { return baseMaterial; }

		public virtual void RecalculateClipping() { }
		public virtual void RecalculateMasking() { }
	}

	// The raycasting that graphic raycasters do: every active raycast-target graphic whose rectangle holds the point,
	// and which no canvas group blocks.
	internal static class GraphicRaycasting
	{
		internal static void RaycastGraphics(EventSystem system, PointerEventData eventData, List<RaycastResult> results)
		{
			int index = 0;
			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
			{
				if (!canvas.isActiveAndEnabled || !canvas.isRootCanvas) continue;
				List<Graphic> graphics = new List<Graphic>();
				canvas.GetComponentsInChildren(false, graphics);
				for (int depth = 0; depth < graphics.Count; depth++)
				{
					Graphic g = graphics[depth];
					if (!g.isActiveAndEnabled || !g.raycastTarget || g.canvasRenderer == null || g.canvasRenderer.cull) continue;
					Canvas own = g.canvas;
					Camera cam = own == null ? null : own.EventCamera;
					if (!g.Raycast(eventData.position, cam)) continue;
					float alpha;
					bool interactable, blocks;
					CanvasGroup.Combined(g.gameObject, out alpha, out interactable, out blocks);
					if (!blocks) continue;
					// Here depth is the graphic's place in the root canvas's child list, hits stay
					// in find order and module is null. Unity's GraphicRaycaster uses the
					// renderer's absolute depth, sorts hits and names itself as module.
					results.Add(new RaycastResult
					{
						gameObject = g.gameObject,
						module = null,
						distance = cam == null ? 0f : Vector3.Distance(cam.transform.position, g.transform.position),
						screenPosition = eventData.position,
						index = index++,
						depth = depth,
						sortingLayer = own == null ? 0 : own.sortingLayerID,
						sortingOrder = own == null ? 0 : own.EffectiveSortingOrder,
					});
				}
			}
		}
	}
}
