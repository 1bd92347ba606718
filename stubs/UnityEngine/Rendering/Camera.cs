// Stand-in for UnityEngine's Camera (with CameraClearFlags, DepthTextureMode): the projection and viewport math for
// real, from the camera's Transform (looking down its +Z), perspective or orthographic, over a pixel area taken from
// Screen (or the target texture) and the viewport rect. Render draws nothing: it clears the target texture as the
// clear flags say and runs OnPreRender/OnPostRender on the camera's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4,
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4,
	}

	public enum OpaqueSortMode
	{
		Default = 0,
		FrontToBack = 1,
		NoDistanceSort = 2,
	}

	[RequireComponent(typeof(Transform))]
	public sealed class Camera : Behaviour
	{
		float m_Aspect = -1f;
		Matrix4x4? m_Projection;

		[field: SerializeField] public float fieldOfView { get; set; } = 60f;
		[field: SerializeField] public bool orthographic { get; set; }
		[field: SerializeField] public float orthographicSize { get; set; } = 5f;
		[field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
		[field: SerializeField] public float farClipPlane { get; set; } = 1000f;
		[field: SerializeField] public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		[field: SerializeField] public int cullingMask { get; set; } = -1;
		[field: SerializeField] public int eventMask { get; set; } = -1;
		[field: SerializeField] public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		[field: SerializeField] public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		[field: SerializeField] public float depth { get; set; }
		[field: SerializeField] public RenderTexture targetTexture { get; set; }
		[field: SerializeField] public DepthTextureMode depthTextureMode { get; set; }
		[field: SerializeField] public bool allowHDR { get; set; }
		[field: SerializeField] public bool allowMSAA { get; set; } = true;
		[field: SerializeField] public bool useOcclusionCulling { get; set; } = true;
		[field: SerializeField] public OpaqueSortMode opaqueSortMode { get; set; }
		[field: SerializeField] public int targetDisplay { get; set; }
		[field: SerializeField] public Shader replacementShader { get; private set; }
		[field: SerializeField] public string replacementTag { get; private set; }

		public static Camera current { get; private set; }

		// Enabled cameras in active objects, by depth (then creation order).
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled) list.Add(c);
				Camera[] arr = list.ToArray();
				int[] order = new int[arr.Length];
				for (int i = 0; i < order.Length; i++) order[i] = i;
				Array.Sort(order, (a, b) => arr[a].depth != arr[b].depth ? arr[a].depth.CompareTo(arr[b].depth) : a.CompareTo(b));
				Camera[] sorted = new Camera[arr.Length];
				for (int i = 0; i < order.Length; i++) sorted[i] = arr[order[i]];
				return sorted;
			}
		}

		public static int allCamerasCount { get { return allCameras.Length; } }

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all)
					if (c.CompareTag("MainCamera")) return c;
				// With no enabled camera tagged MainCamera this falls back to the first enabled
				// camera by depth, whereas Unity's Camera.main returns null then.
				return all.Length > 0 ? all[0] : null;
			}
		}

		// ---- pixel area ----

		int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		Rect ClampedRect
		{
			get
			{
				Rect r = rect;
				float xMin = Mathf.Clamp01(r.xMin), yMin = Mathf.Clamp01(r.yMin);
				float xMax = Mathf.Clamp01(r.xMax), yMax = Mathf.Clamp01(r.yMax);
				return Rect.MinMaxRect(xMin, yMin, Mathf.Max(xMin, xMax), Mathf.Max(yMin, yMax));
			}
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = ClampedRect;
				return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
			}
			set
			{
				float w = TargetWidth, h = TargetHeight;
				rect = new Rect(w == 0 ? 0 : value.x / w, h == 0 ? 0 : value.y / h, w == 0 ? 0 : value.width / w, h == 0 ? 0 : value.height / h);
			}
		}

		public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }
		/// <summary>
		/// No dynamic resolution scaling is applied here, so the scaled sizes always equal the
		/// pixel sizes.
		/// </summary>
		public int scaledPixelWidth { get { return pixelWidth; } }
		public int scaledPixelHeight { get { return pixelHeight; } }

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect p = pixelRect;
				return p.height <= 0f ? 1f : p.width / p.height;
			}
			set { m_Aspect = value; }
		}

		public void ResetAspect() { m_Aspect = -1f; }

		// ---- matrices ----

		// World to camera space (camera space looks down -Z, as in Unity/OpenGL).
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.Scale(new Vector3(1f, 1f, -1f));
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Projection.HasValue) return m_Projection.Value;
				return orthographic
					? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_Projection = value; }
		}

		public void ResetProjectionMatrix() { m_Projection = null; }

		// ---- conversions ----

		// Half extents of the view at a distance along the view axis.
		void HalfSize(float distance, out float halfW, out float halfH)
		{
			halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
			halfW = halfH * aspect;
		}

		/// <summary>
		/// This works from fieldOfView or orthographicSize directly, so a matrix set through
		/// projectionMatrix has no effect here, whereas Unity projects through the camera's
		/// projection matrix.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			if (orthographic)
			{
				float halfH = orthographicSize, halfW = halfH * aspect;
				return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
			}
			if (local.z == 0f) return new Vector3(0.5f, 0.5f, 0f);
			// Perspective divide by the depth (a point behind the camera comes out mirrored, as in Unity).
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(0.5f + local.x / (2f * h * aspect * local.z), 0.5f + local.y / (2f * h * local.z), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfW, halfH;
			HalfSize(position.z, out halfW, out halfH);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width == 0 ? 0 : (position.x - p.x) / p.width, p.height == 0 ? 0 : (position.y - p.y) / p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : (origin - transform.position).normalized;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// Whether any part of the box lies in the view volume (tested on its corners and centre).
		internal bool SeesBox(Bounds b)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector3 c = b.center, e = b.extents;
			for (int i = 0; i < 9; i++)
			{
				Vector3 p = i == 8 ? c : c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				Vector3 v = WorldToViewportPoint(p);
				if (v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
			}
			return false;
		}

		// ---- rendering (nothing is drawn) ----

		// The camera's target is active while it renders, and so during OnPostRender.
		public void Render()
		{
			Camera previous = current;
			RenderTexture previousTarget = RenderTexture.active;
			current = this;
			try
			{
				// Only OnPreRender and OnPostRender are sent here; OnPreCull and OnRenderImage,
				// which Unity calls on camera scripts, are not.
				gameObject.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
				RenderTexture.active = targetTexture;
				// Skybox is handled like SolidColor, filling the target with backgroundColor
				// instead of drawing a skybox, and with no targetTexture nothing is cleared at
				// all.
				if (targetTexture != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
					targetTexture.Fill(backgroundColor);
				gameObject.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
			}
			finally
			{
				current = previous;
				RenderTexture.active = previousTarget;
			}
		}

		// What the engine does at the end of each frame: every enabled camera renders, by depth. For the frame loop.
		internal static void RenderAll()
		{
			foreach (Camera c in allCameras)
				if (c != null && c.isActiveAndEnabled) c.Render();
		}

		/// <summary>
		/// The shader and replacementTag are ignored and this is a plain Render, whereas Unity
		/// renders once with the replacement shader.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag) { Render(); }

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			replacementShader = shader;
			this.replacementTag = replacementTag;
		}

		public void ResetReplacementShader()
		{
			replacementShader = null;
			replacementTag = null;
		}

		public void CopyFrom(Camera other)
		{
			// useOcclusionCulling, opaqueSortMode and targetDisplay are not copied here, although
			// Unity's CopyFrom copies the other camera's settings.
			if (other == null) return;
			fieldOfView = other.fieldOfView;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			rect = other.rect;
			cullingMask = other.cullingMask;
			eventMask = other.eventMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			depth = other.depth;
			targetTexture = other.targetTexture;
			depthTextureMode = other.depthTextureMode;
			allowHDR = other.allowHDR;
			allowMSAA = other.allowMSAA;
			m_Aspect = other.m_Aspect;
			m_Projection = other.m_Projection;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}
	}

	// Stand-in for UnityEngine's Gizmos: editor-only drawing; here it only keeps its colour and matrix.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }
	}

	// Stand-in for UnityEngine's Graphics: no GPU. Blit copies the source pixels into the destination (resampled to
	// its size; a material's shader cannot run here).
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, (Material)null); }

		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
			if ((object)source == null || source.m_Pixels == null) return;
			RenderTexture target = dest;
			// A null destination does nothing here, whereas Unity blits to the screen;
			// RenderTexture.active is also left as it was, while Unity's Blit makes dest the
			// active target.
			if ((object)target == null) return;
			target.Create();
			Color[] to = target.m_Pixels;
			int w = target.width, h = target.height;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
					to[y * w + x] = source.m_Pixels[(y * source.height / Math.Max(1, h)) * source.width + (x * source.width / Math.Max(1, w))];
		}

		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}
}
