// Stand-in for UnityEngine.Vector2Int: a 2D integer vector. The explicit conversion from Vector2 truncates toward zero.
// Computed properties carry [JsonIgnore] so Json.NET writes x, y only.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2Int : IEquatable<Vector2Int>
	{
		[SerializeField] int m_X;
		[SerializeField] int m_Y;

		public Vector2Int(int x, int y) { m_X = x; m_Y = y; }

		public int x { get { return m_X; } set { m_X = value; } }
		public int y { get { return m_Y; } set { m_Y = value; } }

		public int this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m_X;
					case 1: return m_Y;
					default: throw new IndexOutOfRangeException("Invalid Vector2Int index addressed: " + index + "!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m_X = value; break;
					case 1: m_Y = value; break;
					default: throw new IndexOutOfRangeException("Invalid Vector2Int index addressed: " + index + "!");
				}
			}
		}

		public void Set(int x, int y) { m_X = x; m_Y = y; }

		[JsonIgnore]
		public float magnitude { get { return (float)Math.Sqrt(m_X * m_X + m_Y * m_Y); } }
		[JsonIgnore]
		public int sqrMagnitude { get { return m_X * m_X + m_Y * m_Y; } }

		public static Vector2Int zero { get { return new Vector2Int(0, 0); } }
		public static Vector2Int one { get { return new Vector2Int(1, 1); } }
		public static Vector2Int up { get { return new Vector2Int(0, 1); } }
		public static Vector2Int down { get { return new Vector2Int(0, -1); } }
		public static Vector2Int left { get { return new Vector2Int(-1, 0); } }
		public static Vector2Int right { get { return new Vector2Int(1, 0); } }

		public static float Distance(Vector2Int a, Vector2Int b) { return (a - b).magnitude; }
		public static Vector2Int Min(Vector2Int lhs, Vector2Int rhs) { return new Vector2Int(Math.Min(lhs.x, rhs.x), Math.Min(lhs.y, rhs.y)); }
		public static Vector2Int Max(Vector2Int lhs, Vector2Int rhs) { return new Vector2Int(Math.Max(lhs.x, rhs.x), Math.Max(lhs.y, rhs.y)); }
		public static Vector2Int Scale(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x * b.x, a.y * b.y); }

		/// <summary>
		/// Unity's Vector2Int.Clamp raises to min first and then lowers to max, so when min exceeds
		/// max it ends at max; this lowers first and so ends at min. With min.x 5, max.x 2 and x 3,
		/// Unity gives 2 and this gives 5; when min &lt;= max both agree.
		/// </summary>
		public void Clamp(Vector2Int min, Vector2Int max)
		{
			m_X = Math.Max(min.x, Math.Min(max.x, m_X));
			m_Y = Math.Max(min.y, Math.Min(max.y, m_Y));
		}

		public static Vector2Int FloorToInt(Vector2 v) { return new Vector2Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y)); }
		public static Vector2Int CeilToInt(Vector2 v) { return new Vector2Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y)); }
		public static Vector2Int RoundToInt(Vector2 v) { return new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }

		public static implicit operator Vector2(Vector2Int v) { return new Vector2(v.x, v.y); }
		public static explicit operator Vector2Int(Vector2 v) { return new Vector2Int((int)v.x, (int)v.y); }

		public static Vector2Int operator -(Vector2Int v) { return new Vector2Int(-v.x, -v.y); }
		public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
		public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x - b.x, a.y - b.y); }
		public static Vector2Int operator *(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x * b.x, a.y * b.y); }
		public static Vector2Int operator *(Vector2Int a, int b) { return new Vector2Int(a.x * b, a.y * b); }
		public static Vector2Int operator *(int a, Vector2Int b) { return new Vector2Int(a * b.x, a * b.y); }
		public static Vector2Int operator /(Vector2Int a, int b) { return new Vector2Int(a.x / b, a.y / b); }
		public static bool operator ==(Vector2Int lhs, Vector2Int rhs) { return lhs.x == rhs.x && lhs.y == rhs.y; }
		public static bool operator !=(Vector2Int lhs, Vector2Int rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Vector2Int && Equals((Vector2Int)other); }
		public bool Equals(Vector2Int other) { return m_X == other.m_X && m_Y == other.m_Y; }
		public override int GetHashCode() { return m_X.GetHashCode() ^ (m_Y.GetHashCode() << 2); }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", m_X, m_Y); }
	}
}
