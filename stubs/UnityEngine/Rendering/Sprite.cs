// Stand-in for UnityEngine's Sprite: a rectangle of a texture with a pivot and pixels-per-unit; its geometry is the
// rectangle as two triangles (vertices in units around the pivot, uvs in the texture), bounds in units.
using System;

namespace UnityEngine
{
	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1,
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit;
		Vector4 m_Border;

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if ((object)texture == null) return null;
			if (rect.xMin < 0f || rect.yMin < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
				throw new ArgumentException("Could not create sprite: the rect is outside the texture.");
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			// The pivot is given normalised; Sprite.pivot reads back in pixels.
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit <= 0f ? 100f : pixelsPerUnit;
			s.m_Border = border;
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public Rect textureRect { get { return m_Rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
		public Vector4 border { get { return m_Border; } }
		public bool packed { get { return false; } }

		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
				Vector2 min = -m_Pivot / m_PixelsPerUnit;
				return new Bounds(new Vector3(min.x + size.x * 0.5f, min.y + size.y * 0.5f, 0f), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>
		/// These are always the four corners of the rect, whatever meshType and extrude were given,
		/// while Unity's Tight mesh follows the sprite's opaque pixels and can have other vertices
		/// and triangles.
		/// </summary>
		public Vector2[] vertices
		{
			get
			{
				float l = -m_Pivot.x / m_PixelsPerUnit, b = -m_Pivot.y / m_PixelsPerUnit;
				float r = (m_Rect.width - m_Pivot.x) / m_PixelsPerUnit, t = (m_Rect.height - m_Pivot.y) / m_PixelsPerUnit;
				return new Vector2[] { new Vector2(l, b), new Vector2(l, t), new Vector2(r, t), new Vector2(r, b) };
			}
		}

		public Vector2[] uv
		{
			get
			{
				float w = m_Texture.width, h = m_Texture.height;
				float u0 = w == 0 ? 0 : m_Rect.xMin / w, u1 = w == 0 ? 0 : m_Rect.xMax / w;
				float v0 = h == 0 ? 0 : m_Rect.yMin / h, v1 = h == 0 ? 0 : m_Rect.yMax / h;
				return new Vector2[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
			}
		}

		public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }
	}
}
