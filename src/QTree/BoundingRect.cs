using System;
using UnityEngine;

namespace QTree
{
	/// <summary>
	/// Axis-aligned rectangle on the ground plane (world X and Z as x and y), given by its
	/// left-bottom corner and size. Compared by value; Empty (all zero) marks "not in the tree".
	/// </summary>
	public struct BoundingRect : IEquatable<BoundingRect>
	{
		public static readonly BoundingRect Empty = new BoundingRect(0f, 0f, 0f, 0f);

		public readonly float x;
		public readonly float y;
		public readonly float width;
		public readonly float height;

		public BoundingRect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The square around center reaching radius to each side.
		/// </summary>
		public BoundingRect(Vector2 center, float radius)
			: this(center.x - radius, center.y - radius, radius * 2f, radius * 2f)
		{
		}

		public static BoundingRect FromCenter(float centerX, float centerY, float width, float height)
		{
			return new BoundingRect(centerX - width * 0.5f, centerY - height * 0.5f, width, height);
		}

		public float Right { get { return x + width; } }
		public float Top { get { return y + height; } }
		public Vector2 Center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }

		/// <summary>
		/// True when other lies wholly inside this rectangle (edges may touch).
		/// </summary>
		public bool Contains(BoundingRect other)
		{
			return other.x >= x && other.y >= y && other.Right <= Right && other.Top <= Top;
		}

		/// <summary>
		/// True when the rectangles overlap or touch.
		/// </summary>
		public bool Intersects(BoundingRect other)
		{
			return other.x <= Right && other.Right >= x && other.y <= Top && other.Top >= y;
		}

		public bool Equals(BoundingRect other)
		{
			return x == other.x && y == other.y && width == other.width && height == other.height;
		}

		public override bool Equals(object obj)
		{
			return obj is BoundingRect && Equals((BoundingRect)obj);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(x, y, width, height);
		}

		public static bool operator ==(BoundingRect a, BoundingRect b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(BoundingRect a, BoundingRect b)
		{
			return !a.Equals(b);
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + width + "x" + height + ")";
		}
	}
}
