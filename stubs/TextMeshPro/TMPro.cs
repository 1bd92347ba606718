// Stand-in for TextMeshPro (namespace TMPro): TMP_Text and its UI/3D kinds (TextMeshProUGUI, TextMeshPro), the
// sub-mesh, the input field, the dropdown, the settings, font/sprite assets and the material manager. The text
// objects keep their text and settings; there is no font rasterising, so the layout is estimated as in the UI Text
// stand-in (each character half the font size wide, one font size per line): textInfo, preferred sizes and the
// game's own LineNumber (the index of the last laid-out line: 0 for one line, 4 for five) come from that layout
// within the rectangle less its margins.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	[Flags]
	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		LowerCase = 8,
		UpperCase = 16,
		SmallCaps = 32,
		Strikethrough = 64,
		Superscript = 128,
		Subscript = 256,
		Highlight = 512,
	}

	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		TopJustified = 264,
		Left = 513,
		Center = 514,
		Right = 516,
		Justified = 520,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028,
		BottomJustified = 1032,
		BaselineLeft = 2049,
		Baseline = 2050,
		BaselineRight = 2052,
		MidlineLeft = 4097,
		Midline = 4098,
		MidlineRight = 4100,
		CaplineLeft = 8193,
		Capline = 8194,
		CaplineRight = 8196,
	}

	public enum TextOverflowModes
	{
		Overflow = 0,
		Ellipsis = 1,
		Masking = 2,
		Truncate = 3,
		ScrollRect = 4,
		Page = 5,
		Linked = 6,
	}

	public enum TextureMappingOptions
	{
		Character = 0,
		Line = 1,
		Paragraph = 2,
		MatchAspect = 3,
	}

	public class TMP_Asset : ScriptableObject
	{
		public int hashCode;
		public Material material;
		public int materialHashCode;
	}

	public class TMP_FontAsset : TMP_Asset
	{
		public List<TMP_FontAsset> fallbackFontAssetTable = new List<TMP_FontAsset>();
		public Texture2D atlas;

		/// <summary>
		/// Every character counts as present here, whereas TextMeshPro's HasCharacter looks the
		/// character up in the font asset's character table and can return false.
		/// </summary>
		public bool HasCharacter(char character) { return true; }
	}

	public class TMP_SpriteAsset : TMP_Asset
	{
		public Texture spriteSheet;
		public List<TMP_SpriteAsset> fallbackSpriteAssets = new List<TMP_SpriteAsset>();
	}

	public class TMP_StyleSheet : ScriptableObject { }

	// The project's TMP settings: the default font asset (named "Default" unless the game sets one).
	public class TMP_Settings : ScriptableObject
	{
		static TMP_Settings s_Instance;
		TMP_FontAsset m_DefaultFontAsset;

		public static TMP_Settings instance
		{
			get
			{
				if (s_Instance == null)
				{
					// A new, empty settings object is made here, whereas TextMeshPro loads the
					// project's "TMP Settings" asset from Resources.
					s_Instance = CreateInstance<TMP_Settings>();
					s_Instance.name = "TMP Settings";
				}
				return s_Instance;
			}
		}

		public static TMP_FontAsset defaultFontAsset
		{
			get
			{
				TMP_Settings s = instance;
				if (s.m_DefaultFontAsset == null)
				{
					// Reading this here makes an empty font asset named "Default" when none is
					// set, whereas TextMeshPro returns the default font asset chosen in the
					// project's settings.
					s.m_DefaultFontAsset = CreateInstance<TMP_FontAsset>();
					s.m_DefaultFontAsset.name = "Default";
				}
				return s.m_DefaultFontAsset;
			}
			set { instance.m_DefaultFontAsset = value; }
		}

		public static TMP_SpriteAsset defaultSpriteAsset { get; set; }
		public static TMP_StyleSheet defaultStyleSheet { get; set; }
		public static float defaultFontSize { get; set; } = 36f;
		public static bool enableWordWrapping { get; set; } = true;
		public static bool enableKerning { get; set; } = true;
		public static List<TMP_FontAsset> fallbackFontAssets { get; set; } = new List<TMP_FontAsset>();
	}

	// Keeps the materials TMP makes for masking and fallbacks; ClearMaterials drops them all.
	public static class TMP_MaterialManager
	{
		static readonly List<Material> s_Materials = new List<Material>();

		internal static Material Track(Material m)
		{
			if (m != null) s_Materials.Add(m);
			return m;
		}

		public static int MaterialCount { get { return s_Materials.Count; } }

		public static void ClearMaterials()
		{
			foreach (Material m in s_Materials)
				if (m != null) UnityEngine.Object.Destroy(m);
			s_Materials.Clear();
		}

		/// <summary>
		/// The base material comes back unchanged here, whereas TextMeshPro's material manager
		/// gives a masked graphic a stencil material made for its mask.
		/// </summary>
		public static Material GetMaterialForRendering(MaskableGraphic graphic, Material baseMaterial) { return baseMaterial; }
	}

	public struct TMP_CharacterInfo
	{
		public char character;
		public int index;
		public int lineNumber;
		public bool isVisible;
	}

	public struct TMP_LineInfo
	{
		public int characterCount;
		public int visibleCharacterCount;
		public int firstCharacterIndex;
		public int lastCharacterIndex;
		public float lineHeight;
		public float width;
	}

	public class TMP_TextInfo
	{
		public TMP_Text textComponent;
		public int characterCount;
		public int spriteCount;
		public int spaceCount;
		public int wordCount;
		public int linkCount;
		public int lineCount;
		public int pageCount = 1;
		public int materialCount = 1;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];

		public TMP_TextInfo() { }
		public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
	}

	public abstract class TMP_Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField] protected string m_text = string.Empty;
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected Vector4 m_margin;
		[SerializeField] protected bool m_enableWordWrapping = true;
		[SerializeField] protected int m_maxVisibleCharacters = 99999;
		[SerializeField] protected int m_maxVisibleLines = 99999;
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected Material m_sharedMaterial;
		protected Material m_fontMaterial;

		TMP_TextInfo m_TextInfo;
		bool m_LayoutDirty = true;

		public virtual string text
		{
			get { return m_text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_text == v) return;
				m_text = v;
				Changed();
			}
		}

		void Changed()
		{
			m_LayoutDirty = true;
			SetVerticesDirty();
			SetLayoutDirty();
		}

		public void SetText(string text) { this.text = text; }
		public void SetText(string text, bool syncTextInputBox) { this.text = text; }
		public void SetText(string text, float arg0) { this.text = Format(text, arg0); }
		public void SetText(string text, float arg0, float arg1) { this.text = Format(text, arg0, arg1); }
		public void SetText(string text, float arg0, float arg1, float arg2) { this.text = Format(text, arg0, arg1, arg2); }
		public void SetText(System.Text.StringBuilder text) { this.text = text == null ? string.Empty : text.ToString(); }
		public void SetCharArray(char[] sourceText) { text = sourceText == null ? string.Empty : new string(sourceText); }

		// TMP's SetText format: {0}, {1}, {2} take the arguments, with an optional ":N" number of decimals.
		static string Format(string format, params float[] args)
		{
			if (format == null) return string.Empty;
			return System.Text.RegularExpressions.Regex.Replace(format, @"\{(\d)(?::(\d))?\}", m =>
			{
				int i = m.Groups[1].Value[0] - '0';
				if (i >= args.Length) return m.Value;
				int decimals = m.Groups[2].Success ? m.Groups[2].Value[0] - '0' : 0;
				return args[i].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture);
			});
		}

		public float fontSize { get { return m_fontSize; } set { if (m_fontSize != value) { m_fontSize = value; Changed(); } } }
		[field: SerializeField] public float fontSizeMin { get; set; } = 18f;
		[field: SerializeField] public float fontSizeMax { get; set; } = 72f;
		[field: SerializeField] public bool enableAutoSizing { get; set; }
		[field: SerializeField] public FontStyles fontStyle { get; set; }
		[field: SerializeField] public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		[field: SerializeField] public TextOverflowModes overflowMode { get; set; }
		[field: SerializeField] public bool richText { get; set; } = true;
		[field: SerializeField] public bool isRightToLeftText { get; set; }
		[field: SerializeField] public bool enableKerning { get; set; } = true;
		[field: SerializeField] public bool extraPadding { get; set; }
		[field: SerializeField] public bool parseCtrlCharacters { get; set; } = true;
		[field: SerializeField] public bool isOverlay { get; set; }
		[field: SerializeField] public float characterSpacing { get; set; }
		[field: SerializeField] public float wordSpacing { get; set; }
		[field: SerializeField] public float lineSpacing { get; set; }
		[field: SerializeField] public float paragraphSpacing { get; set; }
		[field: SerializeField] public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
		[field: SerializeField] public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
		[field: SerializeField] public float outlineWidth { get; set; }
		[field: SerializeField] public bool autoSizeTextContainer { get; set; }
		[field: SerializeField] public int pageToDisplay { get; set; } = 1;
		[field: SerializeField] public TextureMappingOptions horizontalMapping { get; set; }
		[field: SerializeField] public TextureMappingOptions verticalMapping { get; set; }
		[field: SerializeField] public TMP_SpriteAsset spriteAsset { get; set; }

		public bool enableWordWrapping { get { return m_enableWordWrapping; } set { if (m_enableWordWrapping != value) { m_enableWordWrapping = value; Changed(); } } }

		public Vector4 margin { get { return m_margin; } set { if (m_margin != value) { m_margin = value; Changed(); } } }

		public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { if (m_maxVisibleCharacters != value) { m_maxVisibleCharacters = value; SetVerticesDirty(); } } }
		public int maxVisibleLines { get { return m_maxVisibleLines; } set { if (m_maxVisibleLines != value) { m_maxVisibleLines = value; SetVerticesDirty(); } } }
		[field: SerializeField] public int maxVisibleWords { get; set; } = 99999;
		[field: SerializeField] public int firstVisibleCharacter { get; set; }

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color c = color;
				c.a = value;
				color = c;
			}
		}

		public TMP_FontAsset font
		{
			get { return m_fontAsset != null ? m_fontAsset : TMP_Settings.defaultFontAsset; }
			set { m_fontAsset = value; Changed(); }
		}

		public virtual Material fontSharedMaterial
		{
			get { return m_sharedMaterial != null ? m_sharedMaterial : (font == null ? null : font.material); }
			set
			{
				m_sharedMaterial = value;
				m_fontMaterial = null;
				SetMaterialDirty();
			}
		}

		/// <summary>
		/// Only the main material is listed here, whereas TextMeshPro's array also holds the
		/// materials of the text's sub-meshes.
		/// </summary>
		public virtual Material[] fontSharedMaterials
		{
			get { return new Material[] { fontSharedMaterial }; }
			set { fontSharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
		}

		// The text's own copy of its shared material, made on first use (as Renderer.material does).
		public virtual Material fontMaterial
		{
			get
			{
				if (m_fontMaterial == null)
				{
					Material shared = fontSharedMaterial;
					m_fontMaterial = TMP_MaterialManager.Track(shared == null ? new Material(Shader.Find("TextMeshPro/Distance Field")) : new Material(shared));
					m_sharedMaterial = m_fontMaterial;
				}
				return m_fontMaterial;
			}
			set
			{
				m_fontMaterial = value;
				m_sharedMaterial = value;
				SetMaterialDirty();
			}
		}

		public virtual Material[] fontMaterials
		{
			get { return new Material[] { fontMaterial }; }
			set { fontMaterial = value != null && value.Length > 0 ? value[0] : null; }
		}

		public override Material material
		{
			get { return fontSharedMaterial ?? base.material; }
			set { fontSharedMaterial = value; }
		}

		public override Texture mainTexture
		{
			get
			{
				Material m = fontSharedMaterial;
				return m != null && m.mainTexture != null ? m.mainTexture : base.mainTexture;
			}
		}

		// ---- layout (estimated) ----

		float ContentWidth
		{
			get
			{
				RectTransform rt = transform as RectTransform;
				float w = rt == null ? 0f : rt.rect.width;
				return w <= 0f ? 0f : Mathf.Max(0.0001f, w - m_margin.x - m_margin.z);
			}
		}

		List<string> Lines()
		{
			return TextLayout.Lines(m_text, m_fontSize, ContentWidth, m_enableWordWrapping);
		}

		// Index of the last line the text lays out into (0 for a single line).
		public int LineNumber { get { return Mathf.Max(0, Lines().Count - 1); } }

		public TMP_TextInfo textInfo
		{
			get
			{
				if (m_TextInfo == null || m_LayoutDirty) ForceMeshUpdate();
				return m_TextInfo;
			}
		}

		public void ForceMeshUpdate() { ForceMeshUpdate(false, false); }
		public void ForceMeshUpdate(bool ignoreActiveState) { ForceMeshUpdate(ignoreActiveState, false); }

		/// <summary>
		/// Both flags are ignored here, and the estimate is rebuilt even on an inactive object,
		/// whereas TextMeshPro updates an inactive text only when ignoreActiveState is true.
		/// </summary>
		public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing)
		{
			List<string> lines = Lines();
			TMP_TextInfo info = m_TextInfo ?? new TMP_TextInfo(this);
			List<TMP_CharacterInfo> chars = new List<TMP_CharacterInfo>();
			TMP_LineInfo[] lineInfo = new TMP_LineInfo[lines.Count];
			int spaces = 0, words = 0;
			for (int l = 0; l < lines.Count; l++)
			{
				string line = lines[l];
				int first = chars.Count, visible = 0;
				bool inWord = false;
				foreach (char ch in line)
				{
					bool isSpace = char.IsWhiteSpace(ch);
					if (isSpace) spaces++;
					if (!isSpace && !inWord) words++;
					inWord = !isSpace;
					bool shown = !isSpace && chars.Count < m_maxVisibleCharacters && l < m_maxVisibleLines;
					if (shown) visible++;
					chars.Add(new TMP_CharacterInfo { character = ch, index = chars.Count, lineNumber = l, isVisible = shown });
				}
				lineInfo[l] = new TMP_LineInfo
				{
					characterCount = line.Length,
					visibleCharacterCount = visible,
					firstCharacterIndex = first,
					lastCharacterIndex = Math.Max(first, chars.Count - 1),
					lineHeight = m_fontSize,
					width = line.Length * m_fontSize * TextLayout.CharWidthPerFontSize,
				};
			}
			info.characterCount = chars.Count;
			info.characterInfo = chars.ToArray();
			info.lineCount = lines.Count;
			info.lineInfo = lineInfo;
			info.spaceCount = spaces;
			info.wordCount = words;
			m_TextInfo = info;
			m_LayoutDirty = false;
		}

		public TMP_TextInfo GetTextInfo(string text)
		{
			string old = m_text;
			m_text = text ?? string.Empty;
			ForceMeshUpdate();
			TMP_TextInfo info = m_TextInfo;
			m_TextInfo = null;
			m_text = old;
			m_LayoutDirty = true;
			return info;
		}

		public string GetParsedText() { return TextLayout.StripTags(m_text); }

		public virtual float preferredWidth { get { return TextLayout.Width(m_text, m_fontSize) + m_margin.x + m_margin.z; } }
		public virtual float preferredHeight { get { return Lines().Count * m_fontSize + m_margin.y + m_margin.w; } }
		public virtual float flexibleWidth { get { return -1f; } }
		public virtual float flexibleHeight { get { return -1f; } }
		public virtual float minWidth { get { return 0f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual int layoutPriority { get { return 0; } }
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }

		public float renderedWidth { get { return Mathf.Min(preferredWidth, ContentWidth <= 0f ? float.MaxValue : ContentWidth); } }
		public float renderedHeight { get { return preferredHeight; } }

		public bool isTextOverflowing
		{
			get
			{
				RectTransform rt = transform as RectTransform;
				return rt != null && preferredHeight > rt.rect.height;
			}
		}

		public Vector2 GetPreferredValues() { return new Vector2(preferredWidth, preferredHeight); }

		public Vector2 GetPreferredValues(string text)
		{
			int lines = TextLayout.Lines(text, m_fontSize, ContentWidth, m_enableWordWrapping).Count;
			return new Vector2(TextLayout.Width(text, m_fontSize) + m_margin.x + m_margin.z, lines * m_fontSize + m_margin.y + m_margin.w);
		}

		public Vector2 GetPreferredValues(float width, float height)
		{
			int lines = TextLayout.Lines(m_text, m_fontSize, width - m_margin.x - m_margin.z, m_enableWordWrapping).Count;
			return new Vector2(Mathf.Min(width, preferredWidth), lines * m_fontSize + m_margin.y + m_margin.w);
		}

		/// <summary>
		/// These do nothing here because there is no mesh, whereas in TextMeshPro they recompute
		/// the padding, push changed vertex data to the renderer and clear the mesh.
		/// </summary>
		public void UpdateMeshPadding() { }
		public void UpdateVertexData() { }
		public void ClearMesh() { }
		public void Rebuild() { m_LayoutDirty = true; }
	}

	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public class TextMeshProUGUI : TMP_Text
	{
	}

	// The 3D kind, drawn by a MeshRenderer in Unity; kept as a TMP_Text here.
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class TextMeshPro : TMP_Text
	{
		public int sortingOrder
		{
			get { MeshRenderer r = GetComponent<MeshRenderer>(); return r == null ? 0 : r.sortingOrder; }
			set { MeshRenderer r = GetComponent<MeshRenderer>(); if (r != null) r.sortingOrder = value; }
		}
	}

	// A sub-mesh of a text that uses extra fonts or sprites: its own colour and alpha on its CanvasRenderer.
	[RequireComponent(typeof(CanvasRenderer))]
	public class TMP_SubMeshUI : MaskableGraphic
	{
		public TMP_Text textComponent { get { return GetComponentInParent<TMP_Text>(); } }
		[field: SerializeField] public TMP_FontAsset fontAsset { get; set; }
		[field: SerializeField] public TMP_SpriteAsset spriteAsset { get; set; }
		public Material sharedMaterial { get { return material; } set { material = value; } }

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color c = color;
				c.a = value;
				color = c;
				CanvasRenderer r = canvasRenderer;
				if (r != null) r.SetAlpha(value);
			}
		}
	}

	public class TMP_InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }

		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SelectionEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] int m_CharacterLimit;

		bool m_Focused;

		[field: SerializeField] public TMP_Text textComponent { get; set; }
		[field: SerializeField] public Graphic placeholder { get; set; }
		[field: SerializeField] public RectTransform textViewport { get; set; }
		[field: SerializeField] public ContentType contentType { get; set; }
		[field: SerializeField] public LineType lineType { get; set; }
		[field: SerializeField] public TouchScreenKeyboardType keyboardType { get; set; }
		[field: SerializeField] public bool readOnly { get; set; }
		[field: SerializeField] public bool richText { get; set; } = true;
		[field: SerializeField] public bool shouldHideMobileInput { get; set; }
		public bool multiLine { get { return lineType != LineType.SingleLine; } }
		[field: SerializeField] public char asteriskChar { get; set; } = '*';
		[field: SerializeField] public float pointSize { get; set; } = 14f;
		[field: SerializeField] public TMP_FontAsset fontAsset { get; set; }
		[field: SerializeField] public int caretPosition { get; set; }
		[field: SerializeField] public int stringPosition { get; set; }
		[field: SerializeField] public int selectionAnchorPosition { get; set; }
		[field: SerializeField] public int selectionFocusPosition { get; set; }
		public bool isFocused { get { return m_Focused; } }
		// Whether the last edit ended by cancelling (the Escape key); with no keyboard here an edit never is.
		[field: SerializeField] public bool wasCanceled { get; private set; }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public SubmitEvent onSubmit = new SubmitEvent();
		public SelectionEvent onSelect = new SelectionEvent();
		public SelectionEvent onDeselect = new SelectionEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit) text = m_Text.Substring(0, m_CharacterLimit);
			}
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public void SetTextWithoutNotify(string input) { SetText(input, false); }

		void SetText(string value, bool sendCallback)
		{
			string v = value ?? string.Empty;
			if (!multiLine) v = v.Replace("\n", "").Replace("\t", "");
			if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
			if (m_Text == v) return;
			m_Text = v;
			caretPosition = Math.Min(caretPosition, v.Length);
			if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string(asteriskChar, v.Length) : v;
			if (placeholder != null) placeholder.enabled = v.Length == 0;
			if (sendCallback) onValueChanged.Invoke(m_Text);
		}

		public void ActivateInputField()
		{
			if (readOnly || !IsActive() || !IsInteractable()) return;
			m_Focused = true;
			wasCanceled = false;
			caretPosition = m_Text.Length;
		}

		public void DeactivateInputField() { DeactivateInputField(false); }

		/// <summary>
		/// clearSelection is ignored here, whereas TextMeshPro uses it to drop the current text
		/// selection when editing ends.
		/// </summary>
		public void DeactivateInputField(bool clearSelection)
		{
			if (!m_Focused) return;
			m_Focused = false;
			onEndEdit.Invoke(m_Text);
		}

		public void ForceLabelUpdate() { if (textComponent != null) textComponent.text = m_Text; }
		/// <summary>
		/// shift is ignored here, so a selection never grows, whereas in TextMeshPro holding shift
		/// moves only the selection's focus and keeps its anchor.
		/// </summary>
		public void MoveTextEnd(bool shift) { caretPosition = m_Text.Length; }
		public void MoveTextStart(bool shift) { caretPosition = 0; }

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			onSelect.Invoke(m_Text);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			onDeselect.Invoke(m_Text);
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (m_Focused)
			{
				onSubmit.Invoke(m_Text);
				DeactivateInputField();
			}
			else ActivateInputField();
		}

		/// <summary>
		/// This is empty here, whereas TextMeshPro handles the keys typed while the field is
		/// focused, so here the text changes only through text, SetText or SetTextWithoutNotify.
		/// </summary>
		public virtual void OnUpdateSelected(BaseEventData eventData) { }
	}

	public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }

			[field: SerializeField] public string text { get; set; }
			[field: SerializeField] public Sprite image { get; set; }
		}

		public class OptionDataList
		{
			[field: SerializeField] public List<OptionData> options { get; set; } = new List<OptionData>();
		}

		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] int m_Value;
		readonly OptionDataList m_Options = new OptionDataList();
		bool m_Expanded;

		[field: SerializeField] public RectTransform template { get; set; }
		[field: SerializeField] public TMP_Text captionText { get; set; }
		[field: SerializeField] public Image captionImage { get; set; }
		[field: SerializeField] public TMP_Text itemText { get; set; }
		[field: SerializeField] public Image itemImage { get; set; }
		[field: SerializeField] public float alphaFadeSpeed { get; set; } = 0.15f;
		public DropdownEvent onValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options.options; }
			set { m_Options.options = value ?? new List<OptionData>(); RefreshShownValue(); }
		}

		public bool IsExpanded { get { return m_Expanded; } }

		public int value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		public void SetValueWithoutNotify(int input) { Set(input, false); }

		void Set(int input, bool sendCallback)
		{
			int v = options.Count == 0 ? 0 : Mathf.Clamp(input, 0, options.Count - 1);
			if (m_Value == v && Application.isPlaying) return;
			m_Value = v;
			RefreshShownValue();
			if (sendCallback) onValueChanged.Invoke(m_Value);
		}

		// Shows the chosen option in the caption.
		public void RefreshShownValue()
		{
			OptionData data = options.Count > 0 && m_Value >= 0 && m_Value < options.Count ? options[m_Value] : new OptionData();
			if (captionText != null) captionText.text = data.text ?? string.Empty;
			if (captionImage != null)
			{
				captionImage.sprite = data.image;
				captionImage.enabled = data.image != null;
			}
		}

		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }

		public void AddOptions(List<string> options)
		{
			foreach (string s in options) this.options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void AddOptions(List<Sprite> options)
		{
			foreach (Sprite s in options) this.options.Add(new OptionData(s));
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		/// <summary>
		/// Only the expanded flag is set here, whereas TextMeshPro's dropdown builds its list from
		/// the template, puts a blocker behind it and fades it in.
		/// </summary>
		public void Show()
		{
			if (!IsActive() || !IsInteractable() || m_Expanded) return;
			m_Expanded = true;
		}

		/// <summary>
		/// Only the flag is cleared here, whereas TextMeshPro fades the list out over
		/// alphaFadeSpeed and then destroys it.
		/// </summary>
		public void Hide() { m_Expanded = false; }

		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
		public virtual void OnSubmit(BaseEventData eventData) { Show(); }
		public virtual void OnCancel(BaseEventData eventData) { Hide(); }
	}
}
