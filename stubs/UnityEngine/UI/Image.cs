// Stand-in for UnityEngine.UI's Image, RawImage and Text (with Font, FontStyle, TextAnchor and the wrap modes): the
// graphics keep what they show (sprite / texture / text) and their settings; their meshes are real quads (a filled
// image covers the filled part); layout sizes come from the sprite's pixel size, or for Text from an estimate of
// the text laid out at its font size (no font rasterising here: each character counts half the font size wide).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Font and the enums only hold settings. Image, RawImage and Text each build one quad over
	/// their rectangle. An Image cuts its UVs from the sprite's place in its texture and shortens
	/// them for horizontal or vertical fill. Text's preferredHeight multiplies the line count from
	/// TextLayout by font size and line spacing.
	/// </summary>
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3,
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1,
	}

	public enum VerticalWrapMode
	{
		Truncate = 0,
		Overflow = 1,
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }

		[field: SerializeField] public Material material { get; set; }
		[field: SerializeField] public string[] fontNames { get; set; } = new string[0];
		/// <summary>
		/// Here dynamic and HasCharacter always give true and GetOSInstalledFontNames gives an
		/// empty array, unlike Unity, which reports real glyphs and installed fonts.
		/// </summary>
		public bool dynamic { get { return true; } }
		[field: SerializeField] public int fontSize { get; set; } = 16;
		public int lineHeight { get { return fontSize; } }

		public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
		public static string[] GetOSInstalledFontNames() { return new string[0]; }
		public bool HasCharacter(char c) { return true; }
	}
}

namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3,
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4,
		}

		public enum OriginHorizontal { Left = 0, Right = 1 }
		public enum OriginVertical { Bottom = 0, Top = 1 }
		public enum Origin90 { BottomLeft = 0, TopLeft = 1, TopRight = 2, BottomRight = 3 }
		public enum Origin180 { Bottom = 0, Left = 1, Top = 2, Right = 3 }
		public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

		[SerializeField] Sprite m_Sprite;
		Sprite m_OverrideSprite;
		[SerializeField] Type m_Type = Type.Simple;
		[SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] bool m_FillClockwise = true;
		[SerializeField] int m_FillOrigin;
		[SerializeField] bool m_PreserveAspect;
		[SerializeField] bool m_FillCenter = true;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value) return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set
			{
				if (m_OverrideSprite == value) return;
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		Sprite activeSprite { get { return overrideSprite; } }

		public Type type { get { return m_Type; } set { if (m_Type != value) { m_Type = value; SetVerticesDirty(); } } }
		public FillMethod fillMethod { get { return m_FillMethod; } set { if (m_FillMethod != value) { m_FillMethod = value; SetVerticesDirty(); m_FillOrigin = 0; } } }
		public float fillAmount { get { return m_FillAmount; } set { float v = Mathf.Clamp01(value); if (m_FillAmount != v) { m_FillAmount = v; SetVerticesDirty(); } } }
		public bool fillClockwise { get { return m_FillClockwise; } set { if (m_FillClockwise != value) { m_FillClockwise = value; SetVerticesDirty(); } } }
		public int fillOrigin { get { return m_FillOrigin; } set { if (m_FillOrigin != value) { m_FillOrigin = value; SetVerticesDirty(); } } }
		public bool fillCenter { get { return m_FillCenter; } set { if (m_FillCenter != value) { m_FillCenter = value; SetVerticesDirty(); } } }
		public bool preserveAspect { get { return m_PreserveAspect; } set { if (m_PreserveAspect != value) { m_PreserveAspect = value; SetVerticesDirty(); } } }
		/// <summary>
		/// Neither this threshold nor useSpriteMesh has any effect in this stub, unlike Unity's
		/// Image, which filters raycasts by alpha and can draw the sprite's own mesh.
		/// </summary>
		[field: SerializeField] public float alphaHitTestMinimumThreshold { get; set; }
		public float eventAlphaThreshold { get { return 1f - alphaHitTestMinimumThreshold; } set { alphaHitTestMinimumThreshold = 1f - value; } }
		[field: SerializeField] public bool useSpriteMesh { get; set; }

		public bool hasBorder
		{
			get { Sprite s = activeSprite; return s != null && s.border.sqrMagnitude > 0f; }
		}

		// Sprite pixels per canvas unit.
		public float pixelsPerUnit
		{
			get
			{
				float spritePpu = activeSprite == null ? 100f : activeSprite.pixelsPerUnit;
				Canvas c = canvas;
				float reference = c == null ? 100f : c.referencePixelsPerUnit;
				return spritePpu / reference;
			}
		}

		public override Texture mainTexture
		{
			get
			{
				Sprite s = activeSprite;
				if (s != null && s.texture != null) return s.texture;
				if (material != null && material.mainTexture != null) return material.mainTexture;
				return s_WhiteTexture2D;
			}
		}

		public override void SetNativeSize()
		{
			Sprite s = activeSprite;
			if (s == null) return;
			float ppu = pixelsPerUnit;
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
			SetAllDirty();
		}

		Rect DrawingRect()
		{
			Rect r = GetPixelAdjustedRect();
			Sprite s = activeSprite;
			if (!m_PreserveAspect || s == null || s.rect.height <= 0f || r.height <= 0f) return r;
			float spriteRatio = s.rect.width / s.rect.height;
			float rectRatio = r.width / r.height;
			if (spriteRatio > rectRatio)
			{
				float h = r.width / spriteRatio;
				return new Rect(r.x, r.y + (r.height - h) * rectTransform.pivot.y, r.width, h);
			}
			float w = r.height * spriteRatio;
			return new Rect(r.x + (r.width - w) * rectTransform.pivot.x, r.y, w, r.height);
		}

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
			Rect r = DrawingRect();
			Sprite s = activeSprite;
			Vector4 uv = new Vector4(0f, 0f, 1f, 1f);
			if (s != null && s.texture != null && s.texture.width > 0 && s.texture.height > 0)
				uv = new Vector4(s.rect.xMin / s.texture.width, s.rect.yMin / s.texture.height, s.rect.xMax / s.texture.width, s.rect.yMax / s.texture.height);
			// Only horizontal and vertical fill cut the quad here. Sliced, Tiled and the radial
			// methods (Radial360 is the default) draw it whole, unlike Unity's nine-slice, tiled
			// and pie-shaped meshes.
			if (m_Type == Type.Filled)
			{
				if (m_FillAmount <= 0f) return;
				if (m_FillMethod == FillMethod.Horizontal)
				{
					float w = r.width * m_FillAmount, du = (uv.z - uv.x) * m_FillAmount;
					if (m_FillOrigin == 1) { r.xMin = r.xMax - w; uv.x = uv.z - du; }
					else { r.xMax = r.xMin + w; uv.z = uv.x + du; }
				}
				else if (m_FillMethod == FillMethod.Vertical)
				{
					float h = r.height * m_FillAmount, dv = (uv.w - uv.y) * m_FillAmount;
					if (m_FillOrigin == 1) { r.yMin = r.yMax - h; uv.y = uv.w - dv; }
					else { r.yMax = r.yMin + h; uv.w = uv.y + dv; }
				}
			}
			Color32 c = color;
			toFill.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(uv.x, uv.y));
			toFill.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(uv.x, uv.w));
			toFill.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(uv.z, uv.w));
			toFill.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(uv.z, uv.y));
			toFill.AddTriangle(0, 1, 2);
			toFill.AddTriangle(2, 3, 0);
		}

		// ---- ILayoutElement ----

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth { get { return 0f; } }
		/// <summary>
		/// Always the whole sprite size here, unlike Unity, where a Sliced or Tiled image prefers
		/// only its border size.
		/// </summary>
		public virtual float preferredWidth { get { Sprite s = activeSprite; return s == null ? 0f : s.rect.width / pixelsPerUnit; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual float preferredHeight { get { Sprite s = activeSprite; return s == null ? 0f : s.rect.height / pixelsPerUnit; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		[SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set { if (m_Texture != value) { m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { if (m_UVRect != value) { m_UVRect = value; SetVerticesDirty(); } }
		}

		public override Texture mainTexture
		{
			get
			{
				if (m_Texture != null) return m_Texture;
				if (material != null && material.mainTexture != null) return material.mainTexture;
				return s_WhiteTexture2D;
			}
		}

		public override void SetNativeSize()
		{
			Texture t = mainTexture;
			if (t == null) return;
			RectTransform rt = rectTransform;
			rt.anchorMax = rt.anchorMin;
			rt.sizeDelta = new Vector2(t.width * m_UVRect.width, t.height * m_UVRect.height);
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			Rect uv = m_UVRect;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(uv.xMin, uv.yMin));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(uv.xMin, uv.yMax));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(uv.xMax, uv.yMax));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(uv.xMax, uv.yMin));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
	}

	// Lays text out in lines for a width (used by Text and TextMeshPro stand-ins): explicit line breaks always
	// break; with wrapping, words move to a new line when the line would pass the width. Rich-text tags take no room.
	internal static class TextLayout
	{
		internal const float CharWidthPerFontSize = 0.5f;

		internal static string StripTags(string text)
		{
			if (string.IsNullOrEmpty(text)) return string.Empty;
			return System.Text.RegularExpressions.Regex.Replace(text, "<[^<>]*>", string.Empty);
		}

		internal static List<string> Lines(string text, float fontSize, float width, bool wrap)
		{
			List<string> lines = new List<string>();
			string plain = StripTags(text).Replace("\r\n", "\n");
			float charWidth = Mathf.Max(0.0001f, fontSize * CharWidthPerFontSize);
			int maxChars = width > 0f ? Mathf.Max(1, Mathf.FloorToInt(width / charWidth)) : int.MaxValue;
			foreach (string paragraph in plain.Split('\n'))
			{
				if (!wrap || paragraph.Length <= maxChars)
				{
					lines.Add(paragraph);
					continue;
				}
				string line = string.Empty;
				foreach (string word in paragraph.Split(' '))
				{
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (candidate.Length <= maxChars)
					{
						line = candidate;
						continue;
					}
					if (line.Length > 0) lines.Add(line);
					string rest = word;
					while (rest.Length > maxChars)
					{
						lines.Add(rest.Substring(0, maxChars));
						rest = rest.Substring(maxChars);
					}
					line = rest;
				}
				lines.Add(line);
			}
			return lines;
		}

		internal static float Width(string text, float fontSize)
		{
			float max = 0f;
			foreach (string l in StripTags(text).Replace("\r\n", "\n").Split('\n')) max = Mathf.Max(max, l.Length * fontSize * CharWidthPerFontSize);
			return max;
		}
	}

	/// <summary>
	/// Text keeps the base Graphic quad filling its rectangle in the text colour, unlike Unity,
	/// which builds one quad per glyph.
	/// </summary>
	public class Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_Text == v) return;
				m_Text = v;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
		/// <summary>
		/// Apart from horizontalOverflow, which sets wrapping in preferredHeight, these settings
		/// are only stored and change neither the size estimate nor the mesh, unlike Unity's Text.
		/// </summary>
		[field: SerializeField] public FontStyle fontStyle { get; set; }
		[field: SerializeField] public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		[field: SerializeField] public bool alignByGeometry { get; set; }
		[field: SerializeField] public bool supportRichText { get; set; } = true;
		[field: SerializeField] public bool resizeTextForBestFit { get; set; }
		[field: SerializeField] public int resizeTextMinSize { get; set; } = 10;
		[field: SerializeField] public int resizeTextMaxSize { get; set; } = 40;
		[field: SerializeField] public float lineSpacing { get; set; } = 1f;
		[field: SerializeField] public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;
		[field: SerializeField] public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;

		public override Texture mainTexture
		{
			get
			{
				if (m_Font != null && m_Font.material != null && m_Font.material.mainTexture != null) return m_Font.material.mainTexture;
				return base.mainTexture;
			}
		}

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth { get { return 0f; } }
		public virtual float preferredWidth { get { return TextLayout.Width(m_Text, m_FontSize); } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float minHeight { get { return 0f; } }

		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform == null ? 0f : rectTransform.rect.width;
				int lines = TextLayout.Lines(m_Text, m_FontSize, width, horizontalOverflow == HorizontalWrapMode.Wrap).Count;
				return lines * m_FontSize * lineSpacing;
			}
		}

		public virtual float flexibleHeight { get { return -1f; } }
		public virtual int layoutPriority { get { return 0; } }
	}
}
