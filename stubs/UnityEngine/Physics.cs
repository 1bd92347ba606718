// Stand-in for UnityEngine's 3D physics queries: Physics (Raycast, RaycastAll, OverlapSphere, CheckSphere), Collider,
// BoxCollider, SphereCollider, CapsuleCollider, RaycastHit, LayerMask, QueryTriggerInteraction. Rays are tested against the
// enabled colliders on active GameObjects in the live scene: boxes exactly (oriented), spheres exactly, capsules by their
// bounds. No simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2,
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m;
			m.m_Mask = intVal;
			return m;
		}

		// Built-in layers; the project's own layers get the free user slots (8..31) by name on first use.
		static readonly string[] s_Names = Builtins();

		static string[] Builtins()
		{
			string[] n = new string[32];
			n[0] = "Default";
			n[1] = "TransparentFX";
			n[2] = "Ignore Raycast";
			n[4] = "Water";
			n[5] = "UI";
			return n;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer > 31) return string.Empty;
			return s_Names[layer] ?? string.Empty;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++)
				if (s_Names[i] == layerName) return i;
			// Unity's NameToLayer returns -1 for a name not set up as a layer. This stub instead
			// gives an unknown name the first free slot from 8, so NameToLayer and GetMask accept
			// any name until all 24 slots are taken.
			for (int i = 8; i < 32; i++)
			{
				if (s_Names[i] != null) continue;
				s_Names[i] = layerName;
				return i;
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException("layerNames");
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}

		public override string ToString() { return m_Mask.ToString(); }
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Vector2 textureCoord { get { return Vector2.zero; } }
		public int triangleIndex { get { return -1; } }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		public float contactOffset { get; set; }

		// World-space axis-aligned bounds.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		/// <summary>
		/// Unity returns the closest point on the collider's own shape. This stub uses the world
		/// bounds, so for spheres, capsules and rotated boxes the point can lie off the surface and
		/// differ from Unity's.
		/// </summary>
		public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			Vector3 n;
			if (!IntersectRay(ray, out d, out n) || d > maxDistance) return false;
			hitInfo.m_Point = ray.GetPoint(d);
			hitInfo.m_Normal = n;
			hitInfo.m_Distance = d;
			hitInfo.m_Collider = this;
			return true;
		}

		internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			Bounds b = bounds;
			normal = -ray.direction;
			if (!b.IntersectRay(ray, out distance)) return false;
			Vector3 p = ray.GetPoint(distance) - b.center;
			Vector3 e = b.extents;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				if (e[i] <= 0f) continue;
				float r = Math.Abs(p[i]) / e[i];
				if (r > best)
				{
					best = r;
					Vector3 axis = Vector3.zero;
					axis[i] = p[i] >= 0f ? 1f : -1f;
					normal = axis;
				}
			}
			return true;
		}

		internal static Bounds WorldBoundsOfBox(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 h = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public override Bounds bounds { get { return WorldBoundsOfBox(transform, m_Center, m_Size); } }

		// Exact test in the box's own space.
		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 far = t.InverseTransformPoint(ray.origin + ray.direction);
			Vector3 dir = far - o;
			normal = -ray.direction;
			distance = 0f;
			if (dir.sqrMagnitude < 1e-20f) return false;
			Bounds local = new Bounds(m_Center, m_Size);
			Vector3 lo = local.min, hi = local.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / dir[i];
				float t2 = (hi[i] - o[i]) / dir[i];
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1; t1 = t2; t2 = tmp;
					s = 1f;
				}
				if (t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s;
				}
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			// When the origin is inside the box, tmin is negative and tmax is positive, so this
			// stub reports a hit at distance 0 with the normal -direction. Unity's raycasts do not
			// hit a collider that contains the ray origin.
			if (tmax < 0f) return false;
			// dir is the local image of a unit world step, so the parameter is a world distance.
			distance = tmin > 0f ? tmin : 0f;
			if (axis >= 0 && tmin > 0f)
			{
				Vector3 ln = Vector3.zero;
				ln[axis] = sign;
				normal = t.TransformDirection(ln).normalized;
			}
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius;
				return new Bounds(transform.TransformPoint(m_Center), new Vector3(r, r, r) * 2f);
			}
		}

		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(m_Center);
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float cc = oc.sqrMagnitude - r * r;
			distance = 0f;
			normal = -ray.direction;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			// An origin inside the sphere gives a negative t, which becomes a hit at distance 0
			// here. Unity does not report colliders that contain the ray origin.
			if (t < 0f) t = 0f;
			distance = t;
			Vector3 n = ray.GetPoint(t) - c;
			if (n.sqrMagnitude > 0f) normal = n.normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Radius * 2f, m_Radius * 2f, m_Radius * 2f);
				size[m_Direction] = Math.Max(m_Height, m_Radius * 2f);
				return WorldBoundsOfBox(transform, m_Center, size);
			}
		}
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;

		static bool Accept(Collider c, int layerMask, QueryTriggerInteraction q)
		{
			if (c.m_Destroyed || !c.enabled) return false;
			GameObject go = c.gameObject;
			if (((1 << go.layer) & layerMask) == 0) return false;
			if (c.isTrigger)
			{
				if (q == QueryTriggerInteraction.Ignore) return false;
				if (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers) return false;
			}
			return true;
		}

		static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in StandIn.Runtime.EnumerateObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (!Accept(c, layerMask, q)) continue;
				RaycastHit hit;
				if (c.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
			}
			return hits;
		}

		static bool Closest(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (RaycastHit h in Cast(ray, maxDistance, layerMask, q))
			{
				if (!found || h.distance < hitInfo.distance)
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Closest(new Ray(origin, direction), out h, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Closest(new Ray(origin, direction), out h, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { RaycastHit h; return Closest(new Ray(origin, direction), out h, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { RaycastHit h; return Closest(new Ray(origin, direction), out h, maxDistance, layerMask, queryTriggerInteraction); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Closest(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Closest(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Closest(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return Closest(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }
		public static bool Raycast(Ray ray) { RaycastHit h; return Closest(ray, out h, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Ray ray, float maxDistance) { RaycastHit h; return Closest(ray, out h, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Closest(ray, out h, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { RaycastHit h; return Closest(ray, out h, maxDistance, layerMask, queryTriggerInteraction); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Closest(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Closest(ray, out hitInfo, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Closest(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return Closest(ray, out hitInfo, maxDistance, layerMask, queryTriggerInteraction); }

		public static RaycastHit[] RaycastAll(Ray ray) { return Cast(ray, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray(); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return Cast(ray, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray(); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return Cast(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray(); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) { return Cast(ray, maxDistance, layerMask, queryTriggerInteraction).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return Cast(new Ray(origin, direction), maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Cast(new Ray(origin, direction), maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray(); }

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers, QueryTriggerInteraction.UseGlobal); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask, QueryTriggerInteraction.UseGlobal); }

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			List<Collider> result = new List<Collider>();
			foreach (Object o in StandIn.Runtime.EnumerateObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (!Accept(c, layerMask, queryTriggerInteraction)) continue;
				// Unity tests against the collider's real shape. Here the test is against the
				// world bounds, so a sphere that only reaches a corner of a rotated box's or a
				// sphere's bounds still counts as overlapping.
				if (c.bounds.SqrDistance(position) <= radius * radius) result.Add(c);
			}
			return result.ToArray();
		}

		/// <summary>
		/// Unity's CheckSphere defaults to DefaultRaycastLayers. This overload goes through
		/// OverlapSphere's AllLayers default, so colliders on the Ignore Raycast layer count here.
		/// </summary>
		public static bool CheckSphere(Vector3 position, float radius) { return OverlapSphere(position, radius).Length > 0; }
		public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }
	}
}
