// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture with their enums. Textures keep a real pixel array
// (row 0 at the bottom, as in Unity): GetPixel(s)/SetPixel(s)/GetPixelBilinear work on it, LoadImage decodes PNG/JPEG
// bytes (StbImageSharp) and EncodeToPNG/EncodeToJPG encode it (StbImageWriteSharp). A RenderTexture holds the
// pixels that cameras clear into (nothing is drawn); ReadPixels copies from RenderTexture.active.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		R8 = 63,
		ETC_RGB4 = 34,
		ETC2_RGBA8 = 47,
		ASTC_4x4 = 48,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGB2101010 = 8,
		DefaultHDR = 9,
		ARGBFloat = 11,
		RGFloat = 12,
		RGHalf = 13,
		RFloat = 14,
		RHalf = 15,
		R8 = 16,
		ARGBInt = 17,
		RGInt = 18,
		RInt = 19,
		BGRA32 = 20,
	}

	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2,
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3,
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;
		internal Color[] m_Pixels;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		[field: SerializeField] public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		[field: SerializeField] public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		[field: SerializeField] public int anisoLevel { get; set; } = 1;
		[field: SerializeField] public float mipMapBias { get; set; }
		/// <summary>
		/// Every texture here has a single level, even one built with mipChain true, and
		/// GetPixels(miplevel) and SetPixels(colors, miplevel) ignore the level, while Unity keeps
		/// the whole mip chain.
		/// </summary>
		public virtual int mipmapCount { get { return 1; } }
		public Vector2 texelSize { get { return new Vector2(m_Width == 0 ? 0f : 1f / m_Width, m_Height == 0 ? 0f : 1f / m_Height); } }

		internal void Allocate(int w, int h)
		{
			m_Width = Math.Max(0, w);
			m_Height = Math.Max(0, h);
			m_Pixels = new Color[m_Width * m_Height];
		}

		internal Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
				return m_Pixels;
			}
		}

		internal Color PixelAt(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
			x = WrapCoord(x, m_Width);
			y = WrapCoord(y, m_Height);
			return Pixels[y * m_Width + x];
		}

		int WrapCoord(int c, int size)
		{
			switch (wrapMode)
			{
				case TextureWrapMode.Repeat:
					c %= size;
					return c < 0 ? c + size : c;
				case TextureWrapMode.Mirror:
				{
					int period = size * 2;
					c %= period;
					if (c < 0) c += period;
					return c < size ? c : period - 1 - c;
				}
				// MirrorOnce falls through to this clamp and is not mirrored at all here, whereas
				// Unity mirrors once and then clamps.
				default:
					return c < 0 ? 0 : (c >= size ? size - 1 : c);
			}
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			// Pixels are held as full Color values whatever the format, so compressed formats such
			// as DXT1 read and write like RGBA32 here, while Unity refuses SetPixels on them.
			format = textureFormat;
			Allocate(width, height);
			// A new texture starts out in Unity's uninitialised grey-white; it is filled here with opaque white.
			Color[] p = m_Pixels;
			for (int i = 0; i < p.Length; i++) p[i] = Color.white;
		}

		[field: SerializeField] public TextureFormat format { get; private set; }
		public bool isReadable { get { return true; } }
		[field: SerializeField] public bool alphaIsTransparency { get; set; }

		/// <summary>
		/// Each read builds a new 4x4 texture here, whereas Unity hands back a single built-in
		/// texture.
		/// </summary>
		public static Texture2D whiteTexture { get { return Solid(Color.white); } }
		public static Texture2D blackTexture { get { return Solid(new Color(0f, 0f, 0f, 0f)); } }

		static Texture2D Solid(Color c)
		{
			Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			t.SetPixels(new Color[] { c, c, c, c, c, c, c, c, c, c, c, c, c, c, c, c });
			return t;
		}

		public Color GetPixel(int x, int y) { return PixelAt(x, y); }

		public Color GetPixelBilinear(float u, float v)
		{
			if (m_Width == 0 || m_Height == 0) return new Color(0f, 0f, 0f, 0f);
			float x = u * m_Width - 0.5f;
			float y = v * m_Height - 0.5f;
			int x0 = Mathf.FloorToInt(x);
			int y0 = Mathf.FloorToInt(y);
			float fx = x - x0;
			float fy = y - y0;
			Color a = Color.Lerp(PixelAt(x0, y0), PixelAt(x0 + 1, y0), fx);
			Color b = Color.Lerp(PixelAt(x0, y0 + 1), PixelAt(x0 + 1, y0 + 1), fx);
			return Color.Lerp(a, b, fy);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			Pixels[y * m_Width + x] = color;
		}

		public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
		public Color[] GetPixels(int miplevel) { return GetPixels(); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] result = new Color[blockWidth * blockHeight];
			Color[] p = Pixels;
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(p, (y + row) * m_Width + x, result, row * blockWidth, blockWidth);
			return result;
		}

		public Color32[] GetPixels32()
		{
			Color[] p = Pixels;
			Color32[] r = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++) r[i] = p[i];
			return r;
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
		public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null) throw new ArgumentNullException("colors");
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			if (colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
			Color[] p = Pixels;
			for (int row = 0; row < blockHeight; row++)
				Array.Copy(colors, row * blockWidth, p, (y + row) * m_Width + x, blockWidth);
		}

		public void SetPixels32(Color32[] colors)
		{
			Color[] p = Pixels;
			if (colors.Length < p.Length) throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < p.Length; i++) p[i] = colors[i];
		}

		// Pixels are kept in memory directly; nothing has to be uploaded.
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// makeNoLongerReadable is ignored and isReadable stays true, while Unity frees its
		/// in-memory copy of the pixels, so later reads fail.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			Allocate(width, height);
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Texture from = RenderTexture.active;
			int sx = Mathf.RoundToInt(source.x), sy = Mathf.RoundToInt(source.y);
			int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int fx = sx + x, fy = sy + y;
					// The screen itself shows nothing here: it reads as black.
					Color c = ((object)from == null || from.m_Pixels == null || fx < 0 || fy < 0 || fx >= from.width || fy >= from.height)
						? Color.black : from.m_Pixels[fy * from.width + fx];
					SetPixel(destX + x, destY + y, c);
				}
			}
		}

		// ---- encoding ----

		byte[] ToRgbaTopDown()
		{
			Color[] p = Pixels;
			byte[] data = new byte[m_Width * m_Height * 4];
			for (int y = 0; y < m_Height; y++)
			{
				int src = (m_Height - 1 - y) * m_Width;
				int dst = y * m_Width * 4;
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = p[src + x];
					data[dst++] = c.r;
					data[dst++] = c.g;
					data[dst++] = c.b;
					data[dst++] = c.a;
				}
			}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			if (m_Width == 0 || m_Height == 0) return new byte[0];
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(ToRgbaTopDown(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}

		public byte[] EncodeToJPG() { return EncodeToJPG(75); }

		public byte[] EncodeToJPG(int quality)
		{
			if (m_Width == 0 || m_Height == 0) return new byte[0];
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(ToRgbaTopDown(), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, Mathf.Clamp(quality, 1, 100));
				return ms.ToArray();
			}
		}

		// Decodes PNG or JPEG bytes into this texture (resized to the image). False for bytes that are no image.
		public bool LoadImage(byte[] data) { return LoadImage(data, false); }

		/// <summary>
		/// markNonReadable is ignored and the format becomes RGBA32 for every image, while Unity's
		/// resulting format depends on the file type; StbImageSharp also decodes formats such as
		/// BMP or TGA that Unity's LoadImage rejects.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (data == null || data.Length == 0) return false;
			StbImageSharp.ImageResult img;
			try
			{
				img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (img == null || img.Data == null) return false;
			Allocate(img.Width, img.Height);
			byte[] d = img.Data;
			Color[] p = m_Pixels;
			for (int y = 0; y < m_Height; y++)
			{
				int dst = (m_Height - 1 - y) * m_Width;
				int src = y * m_Width * 4;
				for (int x = 0; x < m_Width; x++, src += 4)
					p[dst + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
			}
			format = TextureFormat.RGBA32;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		[field: SerializeField] public int depth { get; set; }
		[field: SerializeField] public RenderTextureFormat format { get; set; }
		[field: SerializeField] public int antiAliasing { get; set; } = 1;
		[field: SerializeField] public bool autoGenerateMips { get; set; } = true;
		[field: SerializeField] public bool useMipMap { get; set; }
		[field: SerializeField] public bool isPowerOfTwo { get; set; }
		[field: SerializeField] public bool enableRandomWrite { get; set; }
		public bool IsCreated() { return m_Pixels != null; }

		public bool Create()
		{
			if (m_Pixels == null) Allocate(m_Width, m_Height);
			return true;
		}

		public void Release() { m_Pixels = null; }

		public void DiscardContents() { }

		// Fills the whole target with one colour (what a camera clear leaves when nothing is drawn).
		internal void Fill(Color c)
		{
			Create();
			Color[] p = Pixels;
			for (int i = 0; i < p.Length; i++) p[i] = c;
		}

		/// <summary>
		/// Each call makes a new target here, whereas Unity reuses pooled ones; ReleaseTemporary
		/// here only drops the pixels.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static void ReleaseTemporary(RenderTexture temp) { if ((object)temp != null) temp.Release(); }
	}
}
