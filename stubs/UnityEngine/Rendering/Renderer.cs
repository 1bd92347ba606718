// Stand-in for UnityEngine's Renderer family (Renderer, MeshRenderer, MeshFilter, SpriteRenderer, TrailRenderer,
// LineRenderer): components that keep what they would draw. Renderer.material(s) hand out the renderer's own copies
// of the shared materials on first use, as Unity does; bounds follow the mesh (or sprite) through the transform;
// isVisible tells whether the bounds fall inside an enabled camera's view. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3,
	}
}

namespace UnityEngine
{
	using UnityEngine.Rendering;

	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		bool[] m_Instanced = new bool[0];
		[SerializeField] bool m_Enabled = true;
		MaterialPropertyBlock m_Block;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		[field: SerializeField] public int sortingOrder { get; set; }
		/// <summary>
		/// sortingLayerName and sortingLayerID are stored apart, so setting one leaves the other
		/// unchanged; in Unity both name the same sorting layer and change together.
		/// </summary>
		[field: SerializeField] public string sortingLayerName { get; set; } = "Default";
		[field: SerializeField] public int sortingLayerID { get; set; }
		[field: SerializeField] public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		[field: SerializeField] public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length == 0 ? null : m_Materials[0]; }
			set
			{
				if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Instanced = new bool[1]; }
				m_Materials[0] = value;
				m_Instanced[0] = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_Instanced = new bool[m_Materials.Length];
			}
		}

		Material Instance(int i)
		{
			if (m_Instanced.Length != m_Materials.Length) System.Array.Resize(ref m_Instanced, m_Materials.Length);
			if (!m_Instanced[i] && m_Materials[i] != null)
			{
				Material copy = new Material(m_Materials[i]);
				copy.name = m_Materials[i].name + " (Instance)";
				m_Materials[i] = copy;
				m_Instanced[i] = true;
			}
			return m_Materials[i];
		}

		public Material material
		{
			get { return m_Materials.Length == 0 ? null : Instance(0); }
			set
			{
				if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Instanced = new bool[1]; }
				m_Materials[0] = value;
				m_Instanced[0] = true;
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++) Instance(i);
				return (Material[])m_Materials.Clone();
			}
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_Instanced = new bool[m_Materials.Length];
				for (int i = 0; i < m_Instanced.Length; i++) m_Instanced[i] = true;
			}
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null) { m_Block = null; return; }
			if (m_Block == null) m_Block = new MaterialPropertyBlock();
			m_Block.CopyFrom(properties);
		}

		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			if (m_Block == null) dest.Clear();
			else dest.CopyFrom(m_Block);
		}

		public bool HasPropertyBlock() { return m_Block != null && !m_Block.isEmpty; }

		// Local-space box of what this renderer draws.
		internal virtual Bounds LocalBounds()
		{
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Transform t = transform;
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					world.Encapsulate(t.TransformPoint(c + corner));
				}
				return world;
			}
		}

		public bool isVisible
		{
			get
			{
				if (!m_Enabled || gameObject == null || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera cam in Camera.allCameras)
					if (cam.SeesBox(b)) return true;
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		[field: SerializeField] public Mesh additionalVertexStreams { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; m_Instanced = false; }
		}

		// The filter's own copy of the shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced)
				{
					Mesh copy = new Mesh();
					if (m_Mesh != null)
					{
						copy.name = m_Mesh.name + " Instance";
						copy.vertices = m_Mesh.vertices;
						copy.normals = m_Mesh.normals;
						copy.tangents = m_Mesh.tangents;
						copy.uv = m_Mesh.uv;
						copy.uv2 = m_Mesh.uv2;
						copy.colors = m_Mesh.colors;
						copy.triangles = m_Mesh.triangles;
						copy.bounds = m_Mesh.bounds;
					}
					m_Mesh = copy;
					m_Instanced = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_Instanced = true; }
		}
	}

	public enum SpriteDrawMode
	{
		Simple = 0,
		Sliced = 1,
		Tiled = 2,
	}

	public sealed class SpriteRenderer : Renderer
	{
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public bool flipX { get; set; }
		[field: SerializeField] public bool flipY { get; set; }
		[field: SerializeField] public SpriteDrawMode drawMode { get; set; }
		[field: SerializeField] public Vector2 size { get; set; }

		/// <summary>
		/// The sprite alone gives the bounds here: size, drawMode and the flips are kept but never
		/// used, while Unity sizes sliced and tiled sprites by size.
		/// </summary>
		internal override Bounds LocalBounds()
		{
			return sprite == null ? new Bounds(Vector3.zero, Vector3.zero) : sprite.bounds;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		[field: SerializeField] public float time { get; set; } = 5f;
		[field: SerializeField] public float startWidth { get; set; } = 1f;
		[field: SerializeField] public float endWidth { get; set; } = 1f;
		[field: SerializeField] public float widthMultiplier { get; set; } = 1f;
		[field: SerializeField] public float minVertexDistance { get; set; } = 0.1f;
		[field: SerializeField] public bool autodestruct { get; set; }
		[field: SerializeField] public bool emitting { get; set; } = true;
		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public Color endColor { get; set; } = Color.white;
		/// <summary>
		/// The trail never records points in this stub, so positionCount is always 0 and Clear has
		/// nothing to remove, while Unity's trail gathers positions as its transform moves.
		/// </summary>
		public int positionCount { get { return 0; } }

		public void Clear() { }
	}

	public sealed class LineRenderer : Renderer
	{
		readonly List<Vector3> m_Positions = new List<Vector3>();

		[field: SerializeField] public float startWidth { get; set; } = 1f;
		[field: SerializeField] public float endWidth { get; set; } = 1f;
		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public Color endColor { get; set; } = Color.white;
		[field: SerializeField] public bool useWorldSpace { get; set; } = true;

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
				if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
			}
		}

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions) { m_Positions.Clear(); m_Positions.AddRange(positions); }
	}
}
