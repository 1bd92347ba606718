// Stand-in for UnityEngine.AI (NavMesh, NavMeshAgent, NavMeshObstacle, NavMeshPath, NavMeshHit, OffMeshLink...): the
// whole world is open, walkable ground. SamplePosition finds the point itself; CalculatePath gives the straight
// two-corner path; Raycast never hits. A NavMeshAgent moves straight toward its destination at its speed each frame
// (in Update), turning toward where it goes at its angular speed, and stops within its stopping distance.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2,
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		MedQualityObstacleAvoidance = 2,
		GoodQualityObstacleAvoidance = 3,
		HighQualityObstacleAvoidance = 4,
	}

	public enum NavMeshObstacleShape
	{
		Capsule = 0,
		Box = 1,
	}

	public enum OffMeshLinkType
	{
		LinkTypeManual = 0,
		LinkTypeDropDown = 1,
		LinkTypeJumpAcross = 2,
	}

	public struct NavMeshHit
	{
		[field: SerializeField] public Vector3 position { get; set; }
		[field: SerializeField] public Vector3 normal { get; set; }
		[field: SerializeField] public float distance { get; set; }
		[field: SerializeField] public int mask { get; set; }
		[field: SerializeField] public bool hit { get; set; }
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_Corners = new Vector3[0];

		public NavMeshPath() { }

		public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }

		[field: SerializeField] public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

		public int GetCornersNonAlloc(Vector3[] results)
		{
			int n = Math.Min(results.Length, m_Corners.Length);
			Array.Copy(m_Corners, results, n);
			return n;
		}

		public void ClearCorners()
		{
			m_Corners = new Vector3[0];
			status = NavMeshPathStatus.PathInvalid;
		}

		internal void SetStraight(Vector3 from, Vector3 to)
		{
			m_Corners = new Vector3[] { from, to };
			status = NavMeshPathStatus.PathComplete;
		}
	}

	public struct NavMeshQueryFilter
	{
		[field: SerializeField] public int areaMask { get; set; }
		[field: SerializeField] public int agentTypeID { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static float avoidancePredictionTime { get; set; } = 2f;
		public static int pathfindingIterationsPerFrame { get; set; } = 100;

		/// <summary>
		/// maxDistance is ignored here and the call never fails, whereas Unity returns false when
		/// no NavMesh point lies within maxDistance of the source.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = true };
			return true;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, NavMeshQueryFilter filter)
		{
			return SamplePosition(sourcePosition, out hit, maxDistance, filter.areaMask);
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.SetStraight(sourcePosition, targetPosition);
			return true;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshQueryFilter filter, NavMeshPath path)
		{
			return CalculatePath(sourcePosition, targetPosition, filter.areaMask, path);
		}

		// Nothing blocks the way: no hit, and the hit record ends at the target.
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = areaMask, hit = false };
			return false;
		}

		// Open ground has no edges.
		public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, distance = float.PositiveInfinity, mask = areaMask, hit = false };
			return false;
		}

		/// <summary>
		/// Only the three built-in area names are known here, so an area the project adds gives -1,
		/// whereas Unity returns its index.
		/// </summary>
		public static int GetAreaFromName(string areaName)
		{
			switch (areaName)
			{
				case "Walkable": return 0;
				case "Not Walkable": return 1;
				case "Jump": return 2;
				default: return -1;
			}
		}

		/// <summary>
		/// Every area costs 1 here and SetAreaCost stores nothing, whereas Unity keeps a cost for
		/// each area (Jump defaults to 2) that SetAreaCost changes.
		/// </summary>
		public static float GetAreaCost(int areaIndex) { return 1f; }
		public static void SetAreaCost(int areaIndex, float cost) { }
	}

	public struct OffMeshLinkData
	{
		[field: SerializeField] public bool valid { get; internal set; }
		[field: SerializeField] public bool activated { get; internal set; }
		[field: SerializeField] public OffMeshLinkType linkType { get; internal set; }
		[field: SerializeField] public Vector3 startPos { get; internal set; }
		[field: SerializeField] public Vector3 endPos { get; internal set; }
		[field: SerializeField] public OffMeshLink offMeshLink { get; internal set; }
	}

	public sealed class OffMeshLink : Behaviour
	{
		[field: SerializeField] public Transform startTransform { get; set; }
		[field: SerializeField] public Transform endTransform { get; set; }
		[field: SerializeField] public bool activated { get; set; } = true;
		public bool occupied { get { return false; } }
		[field: SerializeField] public float costOverride { get; set; } = -1f;
		[field: SerializeField] public bool biDirectional { get; set; } = true;
		[field: SerializeField] public bool autoUpdatePositions { get; set; }
		[field: SerializeField] public int area { get; set; }
		public void UpdatePositions() { }
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		[field: SerializeField] public float height { get; set; } = 2f;
		[field: SerializeField] public float radius { get; set; } = 0.5f;
		[field: SerializeField] public Vector3 velocity { get; set; }
		[field: SerializeField] public bool carving { get; set; }
		[field: SerializeField] public bool carveOnlyStationary { get; set; } = true;
		[field: SerializeField] public float carvingMoveThreshold { get; set; } = 0.1f;
		[field: SerializeField] public float carvingTimeToStationary { get; set; } = 0.5f;
		[field: SerializeField] public Vector3 center { get; set; }
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
		[field: SerializeField] public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Capsule;
	}

	public sealed class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_HasPath;
		bool m_Stopped;
		Vector3 m_Velocity;
		Vector3? m_NextPosition;

		[field: SerializeField] public float speed { get; set; } = 3.5f;
		[field: SerializeField] public float angularSpeed { get; set; } = 120f;
		[field: SerializeField] public float acceleration { get; set; } = 8f;
		[field: SerializeField] public float stoppingDistance { get; set; }
		[field: SerializeField] public bool autoBraking { get; set; } = true;
		[field: SerializeField] public bool autoRepath { get; set; } = true;
		[field: SerializeField] public bool autoTraverseOffMeshLink { get; set; } = true;
		[field: SerializeField] public float radius { get; set; } = 0.5f;
		[field: SerializeField] public float height { get; set; } = 2f;
		[field: SerializeField] public float baseOffset { get; set; }
		[field: SerializeField] public int avoidancePriority { get; set; } = 50;
		[field: SerializeField] public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		[field: SerializeField] public bool updatePosition { get; set; } = true;
		[field: SerializeField] public bool updateRotation { get; set; } = true;
		[field: SerializeField] public bool updateUpAxis { get; set; } = true;
		[field: SerializeField] public int areaMask { get; set; } = NavMesh.AllAreas;
		[field: SerializeField] public int agentTypeID { get; set; }

		Vector3 Position { get { return m_NextPosition ?? transform.position; } }

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			if (!isOnNavMesh) return false;
			m_Destination = target;
			m_HasPath = true;
			if (GetComponent<NavMeshAgentDriver>() == null) gameObject.AddComponent<NavMeshAgentDriver>();
			return true;
		}

		/// <summary>
		/// This is true whenever the agent is enabled and active, whereas Unity's isOnNavMesh also
		/// requires the agent to be placed on a NavMesh.
		/// </summary>
		public bool isOnNavMesh { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public bool isOnOffMeshLink { get { return false; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }
		public OffMeshLinkData nextOffMeshLinkData { get { return new OffMeshLinkData(); } }
		public void CompleteOffMeshLink() { }
		/// <summary>
		/// Paths are ready at once here, whereas Unity may compute a path over several frames, with
		/// pathPending true meanwhile.
		/// </summary>
		public bool pathPending { get { return false; } }
		public bool hasPath { get { return m_HasPath; } }
		public bool isPathStale { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return m_HasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid; } }
		public Vector3 pathEndPosition { get { return m_HasPath ? m_Destination : Position; } }
		public Vector3 steeringTarget { get { return m_HasPath ? m_Destination : Position; } }

		public float remainingDistance { get { return m_HasPath ? Vector3.Distance(Position, m_Destination) : 0f; } }

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector3 desiredVelocity
		{
			get
			{
				if (!m_HasPath || m_Stopped) return Vector3.zero;
				Vector3 to = m_Destination - Position;
				return to.magnitude <= stoppingDistance ? Vector3.zero : to.normalized * speed;
			}
		}

		public Vector3 nextPosition
		{
			get { return Position; }
			set { m_NextPosition = value; }
		}

		public bool isStopped
		{
			get { return m_Stopped; }
			set { m_Stopped = value; if (value) m_Velocity = Vector3.zero; }
		}

		public void Stop() { isStopped = true; }
		public void Stop(bool stopUpdates) { isStopped = true; }
		public void Resume() { isStopped = false; }

		public NavMeshPath path
		{
			get
			{
				NavMeshPath p = new NavMeshPath();
				if (m_HasPath) p.SetStraight(Position, m_Destination);
				return p;
			}
			set
			{
				if (value == null || value.m_Corners.Length == 0) { ResetPath(); return; }
				SetDestination(value.m_Corners[value.m_Corners.Length - 1]);
			}
		}

		public bool SetPath(NavMeshPath path)
		{
			this.path = path;
			return m_HasPath;
		}

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.SetStraight(Position, targetPosition);
			return true;
		}

		public void ResetPath()
		{
			m_HasPath = false;
			m_Velocity = Vector3.zero;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_NextPosition = null;
			ResetPath();
			return true;
		}

		public void Move(Vector3 offset)
		{
			if (updatePosition) transform.position += offset;
			else m_NextPosition = Position + offset;
		}

		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
		{
			return NavMesh.Raycast(Position, targetPosition, out hit, areaMask);
		}

		public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
		{
			Vector3 to = m_HasPath ? m_Destination - Position : Vector3.zero;
			float d = Mathf.Min(maxDistance, to.magnitude);
			hit = new NavMeshHit { position = Position + to.normalized * d, normal = Vector3.up, distance = d, mask = areaMask, hit = false };
			return false;
		}

		public bool FindClosestEdge(out NavMeshHit hit) { return NavMesh.FindClosestEdge(Position, out hit, areaMask); }

		// One simulated frame of movement (run by the NavMeshAgentDriver in the frame loop).
		internal void Step()
		{
			if (!isActiveAndEnabled) return;
			if (!m_HasPath || m_Stopped)
			{
				m_Velocity = Vector3.zero;
				return;
			}
			Vector3 pos = Position;
			Vector3 to = m_Destination - pos;
			float remaining = to.magnitude;
			// The agent moves at full speed from its first frame here, and acceleration,
			// autoBraking and avoidance are not applied, whereas Unity's agent speeds up, brakes
			// into its stop and steers around other agents.
			float step = Mathf.Min(speed * Time.deltaTime, Mathf.Max(0f, remaining - stoppingDistance));
			if (step <= 0f || remaining <= 0f)
			{
				m_Velocity = Vector3.zero;
				return;
			}
			Vector3 dir = to / remaining;
			Vector3 next = pos + dir * step;
			m_Velocity = Time.deltaTime > 0f ? dir * (step / Time.deltaTime) : Vector3.zero;
			if (updatePosition)
			{
				transform.position = next;
				m_NextPosition = null;
			}
			else m_NextPosition = next;

			Vector3 flat = new Vector3(dir.x, 0f, dir.z);
			if (updateRotation && flat.sqrMagnitude > 1e-8f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
		}
	}

	// Runs its GameObject's agent each frame: the stand-in's frame loop updates scripts (MonoBehaviours), and the agent
	// is a Behaviour. Added by the agent when it is first given somewhere to go.
	[AddComponentMenu("")]
	internal sealed class NavMeshAgentDriver : MonoBehaviour
	{
		void Update()
		{
			foreach (NavMeshAgent agent in GetComponents<NavMeshAgent>()) agent.Step();
		}
	}
}
