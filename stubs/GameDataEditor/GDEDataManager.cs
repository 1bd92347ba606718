// Stand-in for the Game Data Editor runtime for Unity (namespace GameDataEditor) as the generated GDE*Data classes
// in src/GameDataEditor call it: GDEDataManager (Init loads a JSON data file of items; Get gives an item's field
// dictionary; Get/Set/ResetToDefault of per-field saved values, kept in PlayerPrefs under "<item>_<field>"), the
// IGDEData base class, and the Dictionary TryGet* extensions that read an item's fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameDataEditor
{
	/// <summary>Base of the generated data classes: the item key, loading from the item's fields and from saved values.</summary>
	public abstract class IGDEData
	{
		protected string _key;

		public abstract void LoadFromDict(string dataKey, Dictionary<string, object> dict);

		public abstract void LoadFromSavedData(string dataKey);
	}

	public static class GDEDataManager
	{
		/// <summary>The loaded items: item key to its fields (field name to value; lists are List&lt;object&gt;).</summary>
		static Dictionary<string, object> items = new Dictionary<string, object>();

		/// <summary>
		/// Loads the data file, a JSON object of items (item key to an object of fields), from Resources at the path
		/// (e.g. "gde_data"). False when there is no such file.
		/// </summary>
		public static bool Init(string dataFilePath)
		{
			var textAsset = Resources.Load<TextAsset>(dataFilePath);
			if (textAsset == null)
			{
				Debug.LogError("[GDE] Data file not found: " + dataFilePath);
				return false;
			}
			return InitFromText(textAsset.text);
		}

		/// <summary>Loads the items from JSON text (see Init).</summary>
		public static bool InitFromText(string dataContent)
		{
			JObject root;
			using (var reader = new JsonTextReader(new System.IO.StringReader(dataContent)) { DateParseHandling = DateParseHandling.None })
			{
				root = JObject.Load(reader);
			}
			items = (Dictionary<string, object>)ToPlain(root);
			return true;
		}

		/// <summary>The fields of the item; false (and null) when there is no such item.</summary>
		public static bool Get(string key, out Dictionary<string, object> data)
		{
			object found;
			if (key != null && items.TryGetValue(key, out found))
			{
				data = found as Dictionary<string, object>;
				return data != null;
			}
			data = null;
			return false;
		}

		/// <summary>Drops the saved value of the item's field, so the data file's value counts again.</summary>
		public static void ResetToDefault(string itemName, string fieldName)
		{
			PlayerPrefs.DeleteKey(itemName + "_" + fieldName);
		}

		public static string GetString(string key, string defaultVal)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultVal;
		}

		public static void SetString(string key, string val)
		{
			PlayerPrefs.SetString(key, val);
		}

		public static int GetInt(string key, int defaultVal)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : defaultVal;
		}

		public static void SetInt(string key, int val)
		{
			PlayerPrefs.SetInt(key, val);
		}

		public static float GetFloat(string key, float defaultVal)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : defaultVal;
		}

		public static void SetFloat(string key, float val)
		{
			PlayerPrefs.SetFloat(key, val);
		}

		public static bool GetBool(string key, bool defaultVal)
		{
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : defaultVal;
		}

		public static void SetBool(string key, bool val)
		{
			PlayerPrefs.SetInt(key, val ? 1 : 0);
		}

		public static List<string> GetStringList(string key, List<string> defaultVal)
		{
			return PlayerPrefs.HasKey(key) ? JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString(key)) : defaultVal;
		}

		public static void SetStringList(string key, List<string> val)
		{
			PlayerPrefs.SetString(key, JsonConvert.SerializeObject(val));
		}

		public static List<float> GetFloatList(string key, List<float> defaultVal)
		{
			return PlayerPrefs.HasKey(key) ? JsonConvert.DeserializeObject<List<float>>(PlayerPrefs.GetString(key)) : defaultVal;
		}

		public static void SetFloatList(string key, List<float> val)
		{
			PlayerPrefs.SetString(key, JsonConvert.SerializeObject(val));
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in ((JObject)token).Properties())
					{
						dict[property.Name] = ToPlain(property.Value);
					}
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token)
					{
						list.Add(ToPlain(item));
					}
					return list;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}

	/// <summary>Reads an item's fields: each is true when the field is there and converts, with the value in the out.</summary>
	public static class GDEDictionaryExtensions
	{
		public static bool TryGetString(this Dictionary<string, object> dict, string key, out string value)
		{
			object found;
			if (dict.TryGetValue(key, out found) && found != null && !(found is List<object>) && !(found is Dictionary<string, object>))
			{
				value = Convert.ToString(found, CultureInfo.InvariantCulture);
				return true;
			}
			value = null;
			return false;
		}

		public static bool TryGetInt(this Dictionary<string, object> dict, string key, out int value)
		{
			object found;
			value = 0;
			return dict.TryGetValue(key, out found) && TryConvert(found, out value);
		}

		public static bool TryGetFloat(this Dictionary<string, object> dict, string key, out float value)
		{
			object found;
			value = 0f;
			return dict.TryGetValue(key, out found) && TryConvert(found, out value);
		}

		public static bool TryGetBool(this Dictionary<string, object> dict, string key, out bool value)
		{
			object found;
			value = false;
			return dict.TryGetValue(key, out found) && TryConvert(found, out value);
		}

		public static bool TryGetStringList(this Dictionary<string, object> dict, string key, out List<string> value)
		{
			return TryGetList(dict, key, out value);
		}

		public static bool TryGetFloatList(this Dictionary<string, object> dict, string key, out List<float> value)
		{
			return TryGetList(dict, key, out value);
		}

		static bool TryGetList<T>(Dictionary<string, object> dict, string key, out List<T> value)
		{
			object found;
			value = null;
			var items = dict.TryGetValue(key, out found) ? found as List<object> : null;
			if (items == null)
			{
				return false;
			}
			var result = new List<T>(items.Count);
			foreach (var item in items)
			{
				T converted;
				if (!TryConvert(item, out converted))
				{
					return false;
				}
				result.Add(converted);
			}
			value = result;
			return true;
		}

		static bool TryConvert<T>(object found, out T value)
		{
			value = default(T);
			if (found == null)
			{
				return typeof(T) == typeof(string);
			}
			try
			{
				value = (T)Convert.ChangeType(found, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
			catch (InvalidCastException)
			{
				return false;
			}
			catch (OverflowException)
			{
				return false;
			}
		}
	}
}
