// Stand-in for UnityEngine's Material and MaterialPropertyBlock: a shader plus a table of named properties (floats,
// colours, vectors, textures with offset/scale, matrices) and keywords, all kept and read back. The copy
// constructor copies everything. HasProperty answers whether the material or its shader has the property set.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		static readonly int s_Color = Shader.PropertyToID("_Color");
		static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

		Shader m_Shader;
		internal readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
		internal readonly Dictionary<int, Vector4> m_TexST = new Dictionary<int, Vector4>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();
		int m_RenderQueue = -1;

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = shader == null ? string.Empty : shader.name;
		}

		public Material(Material source)
		{
			if ((object)source == null) return;
			m_Shader = source.m_Shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
			m_RenderQueue = source.m_RenderQueue;
		}

		/// <summary>
		/// contents is looked up with Shader.Find as a shader name, whereas Unity's constructor of
		/// this form takes shader source text.
		/// </summary>
		public Material(string contents)
		{
			m_Shader = Shader.Find(contents);
			name = contents;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set
			{
				m_Shader = value;
				if (value != null) foreach (int id in m_Props.Keys) value.m_Properties.Add(id);
			}
		}

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader == null ? 2000 : m_Shader.renderQueue); }
			set { m_RenderQueue = value; }
		}

		public string[] shaderKeywords
		{
			get { return new List<string>(m_Keywords).ToArray(); }
			set { m_Keywords.Clear(); if (value != null) foreach (string k in value) m_Keywords.Add(k); }
		}

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<int, object> p in mat.m_Props) Set(p.Key, p.Value);
			foreach (KeyValuePair<int, Vector4> p in mat.m_TexST) m_TexST[p.Key] = p.Value;
			foreach (string k in mat.m_Keywords) m_Keywords.Add(k);
		}

		void Set(int id, object value)
		{
			m_Props[id] = value;
			if (m_Shader != null) m_Shader.m_Properties.Add(id);
		}

		T Get<T>(int id, T fallback)
		{
			object v;
			return m_Props.TryGetValue(id, out v) && v is T ? (T)v : fallback;
		}

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
		/// <summary>
		/// Any property set on this material counts, and setting one also registers it on the
		/// shader, so this is true for names the shader never declares, whereas Unity checks only
		/// the shader's own properties.
		/// </summary>
		public bool HasProperty(int nameID) { return m_Props.ContainsKey(nameID) || (m_Shader != null && m_Shader.m_Properties.Contains(nameID)); }

		// ---- floats / ints ----
		public void SetFloat(string name, float value) { Set(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { Set(nameID, value); }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID)
		{
			object v;
			if (!m_Props.TryGetValue(nameID, out v)) return 0f;
			if (v is float) return (float)v;
			if (v is int) return (int)v;
			return 0f;
		}
		public void SetInt(string name, int value) { Set(Shader.PropertyToID(name), (float)value); }
		public void SetInt(int nameID, int value) { Set(nameID, (float)value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public int GetInt(int nameID) { return (int)GetFloat(nameID); }

		// ---- colours / vectors ----
		public void SetColor(string name, Color value) { Set(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { Set(nameID, value); }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID)
		{
			object v;
			if (m_Props.TryGetValue(nameID, out v))
			{
				if (v is Color) return (Color)v;
				if (v is Vector4) return (Vector4)v;
			}
			// The main colour of a shader starts white; any other colour starts clear.
			return nameID == s_Color ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string name, Vector4 value) { Set(Shader.PropertyToID(name), value); }
		public void SetVector(int nameID, Vector4 value) { Set(nameID, value); }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
		public Vector4 GetVector(int nameID)
		{
			object v;
			if (m_Props.TryGetValue(nameID, out v))
			{
				if (v is Vector4) return (Vector4)v;
				if (v is Color) return (Color)v;
			}
			return Vector4.zero;
		}

		public void SetMatrix(string name, Matrix4x4 value) { Set(Shader.PropertyToID(name), value); }
		public void SetMatrix(int nameID, Matrix4x4 value) { Set(nameID, value); }
		public Matrix4x4 GetMatrix(string name) { return Get(Shader.PropertyToID(name), Matrix4x4.identity); }

		// ---- textures ----
		public void SetTexture(string name, Texture value) { Set(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { Set(nameID, value); }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

		Vector4 TexST(int id)
		{
			Vector4 st;
			return m_TexST.TryGetValue(id, out st) ? st : new Vector4(1f, 1f, 0f, 0f);
		}

		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
		public void SetTextureOffset(int nameID, Vector2 value)
		{
			Vector4 st = TexST(nameID);
			m_TexST[nameID] = new Vector4(st.x, st.y, value.x, value.y);
			if (m_Shader != null) m_Shader.m_Properties.Add(nameID);
		}
		public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
		public Vector2 GetTextureOffset(int nameID) { Vector4 st = TexST(nameID); return new Vector2(st.z, st.w); }

		public void SetTextureScale(string name, Vector2 value) { SetTextureScale(Shader.PropertyToID(name), value); }
		public void SetTextureScale(int nameID, Vector2 value)
		{
			Vector4 st = TexST(nameID);
			m_TexST[nameID] = new Vector4(value.x, value.y, st.z, st.w);
			if (m_Shader != null) m_Shader.m_Properties.Add(nameID);
		}
		public Vector2 GetTextureScale(string name) { return GetTextureScale(Shader.PropertyToID(name)); }
		public Vector2 GetTextureScale(int nameID) { Vector4 st = TexST(nameID); return new Vector2(st.x, st.y); }

		// ---- main shortcuts ----
		public Color color
		{
			get { return GetColor(s_Color); }
			set { SetColor(s_Color, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(s_MainTex); }
			set { SetTexture(s_MainTex, value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(s_MainTex); }
			set { SetTextureOffset(s_MainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(s_MainTex); }
			set { SetTextureScale(s_MainTex, value); }
		}

		/// <summary>
		/// passCount is fixed at 1 and SetPass binds nothing, returning true only for pass 0,
		/// whereas Unity counts the shader's passes and makes the chosen pass active for drawing.
		/// </summary>
		public int passCount { get { return 1; } }
		public bool SetPass(int pass) { return pass == 0; }
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();

		public bool isEmpty { get { return m_Props.Count == 0; } }

		public void Clear() { m_Props.Clear(); }

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			m_Props.Clear();
			foreach (KeyValuePair<int, object> p in other.m_Props) m_Props[p.Key] = p.Value;
		}

		T Get<T>(int id)
		{
			object v;
			return m_Props.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public void SetFloat(string name, float value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { m_Props[nameID] = value; }
		public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return Get<float>(nameID); }
		public void SetInt(string name, int value) { m_Props[Shader.PropertyToID(name)] = (float)value; }
		public int GetInt(string name) { return (int)Get<float>(Shader.PropertyToID(name)); }
		public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Props[nameID] = value; }
		public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return Get<Color>(nameID); }
		public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
		public Vector4 GetVector(string name) { return Get<Vector4>(Shader.PropertyToID(name)); }
		public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }
		public void SetMatrix(string name, Matrix4x4 value) { m_Props[Shader.PropertyToID(name)] = value; }
	}
}
