// Stand-in for UnityEngine's Shader: a named shader object. Find gives the one shader of that name (made on first
// use, as no shader assets exist here); PropertyToID maps property names to stable ids; global properties are kept.
// A shader remembers the property names its materials set, which is what Material.HasProperty answers from.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly List<string> s_Names = new List<string>();
		static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

		internal readonly HashSet<int> m_Properties = new HashSet<int>();

		Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			// Any non-empty name yields a shader here, made on its first request, whereas Unity
			// returns null when no shader of that name is available.
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader(name);
				s_Shaders[name] = s;
			}
			return s;
		}

		/// <summary>
		/// Always true here, while Unity gives false for a shader that can't run on the current
		/// hardware.
		/// </summary>
		public bool isSupported { get { return true; } }

		[field: SerializeField] public int renderQueue { get; internal set; } = 2000;

		public static int PropertyToID(string name)
		{
			int id;
			if (name == null) name = string.Empty;
			if (!s_Ids.TryGetValue(name, out id))
			{
				id = s_Names.Count;
				s_Ids[name] = id;
				s_Names.Add(name);
			}
			return id;
		}

		internal static string IDToName(int id)
		{
			return id >= 0 && id < s_Names.Count ? s_Names[id] : null;
		}

		public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(int nameID, float value) { s_Globals[nameID] = value; }
		public static void SetGlobalInt(string name, int value) { s_Globals[PropertyToID(name)] = (float)value; }
		public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalVector(int nameID, Vector4 value) { s_Globals[nameID] = value; }
		public static void SetGlobalTexture(string name, Texture value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalTexture(int nameID, Texture value) { s_Globals[nameID] = value; }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_Globals[PropertyToID(name)] = value; }

		static T Global<T>(int id)
		{
			object v;
			return s_Globals.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public static float GetGlobalFloat(string name) { return Global<float>(PropertyToID(name)); }
		public static Color GetGlobalColor(string name) { return Global<Color>(PropertyToID(name)); }
		public static Vector4 GetGlobalVector(string name) { return Global<Vector4>(PropertyToID(name)); }
		public static Texture GetGlobalTexture(string name) { return Global<Texture>(PropertyToID(name)); }

		public static void WarmupAllShaders() { }
	}
}
