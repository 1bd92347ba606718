// Stand-in for UnityEngine.PlayerPrefs: int/float/string values by key, kept in the JSON file
// <StandIn.DataFolder>/PlayerPrefs.json (read on first use, written on every Set/Delete and on Save).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static PlayerPrefs()
		{
			StandIn.Runtime.OnReset += delegate { s_Values = null; };
		}

		static string FilePath { get { return Path.Combine(StandIn.DataFolder, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values != null && s_LoadedFrom == path) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = path;
				if (File.Exists(path))
				{
					try
					{
						JObject root = JObject.Parse(File.ReadAllText(path));
						foreach (KeyValuePair<string, JToken> pair in root)
						{
							switch (pair.Value.Type)
							{
								case JTokenType.Integer: s_Values[pair.Key] = pair.Value.Value<int>(); break;
								case JTokenType.Float: s_Values[pair.Key] = pair.Value.Value<float>(); break;
								case JTokenType.String: s_Values[pair.Key] = pair.Value.Value<string>(); break;
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
					}
				}
				return s_Values;
			}
		}

		static void Write()
		{
			Dictionary<string, object> values = Values;
			JObject root = new JObject();
			foreach (KeyValuePair<string, object> pair in values)
			{
				if (pair.Value is float) root[pair.Key] = new JValue((double)(float)pair.Value);
				else root[pair.Key] = JToken.FromObject(pair.Value);
			}
			Directory.CreateDirectory(StandIn.DataFolder);
			string path = FilePath;
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, root.ToString(Formatting.Indented));
			File.Copy(tmp, path, true);
			File.Delete(tmp);
		}

		static void Set(string key, object value)
		{
			if (key == null) throw new ArgumentNullException("key");
			Values[key] = value;
			// Each set is written to disk at once, unlike Unity, which keeps changes in memory
			// until Save or application quit.
			Write();
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			if (key != null && Values.TryGetValue(key, out v) && v is int) return (int)v;
			return defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			if (key != null && Values.TryGetValue(key, out v) && v is float) return (float)v;
			return defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			if (key != null && Values.TryGetValue(key, out v) && v is string) return (string)v;
			return defaultValue;
		}

		public static bool HasKey(string key) { return key != null && Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (key != null && Values.Remove(key)) Write();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Write();
		}

		public static void Save() { Write(); }
	}
}
