// Stand-in for SimpleJSON's JSONNode (the small JSON library that src/SimpleJSON/JSON.cs wraps and the NPA SDK
// hands to its listeners): a parsed JSON value, read by key or index, as a number or a string, printed back as JSON.
// Built over Newtonsoft.Json.Linq.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JToken token;

		JSONNode(JToken token)
		{
			this.token = token;
		}

		/// <summary>Parses JSON text; malformed text throws (Newtonsoft's JsonReaderException).</summary>
		public static JSONNode Parse(string aJSON)
		{
			// Dates stay text, as SimpleJSON keeps them.
			using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
			{
				return new JSONNode(JToken.ReadFrom(reader));
			}
		}

		/// <summary>The member under the key; a missing member (or a non-object) gives an empty node.</summary>
		public JSONNode this[string aKey]
		{
			get
			{
				var obj = token as JObject;
				return new JSONNode(obj == null ? null : obj[aKey]);
			}
		}

		/// <summary>The item at the index; out of range (or a non-array) gives an empty node.</summary>
		public JSONNode this[int aIndex]
		{
			get
			{
				var array = token as JArray;
				return new JSONNode(array == null || aIndex < 0 || aIndex >= array.Count ? null : array[aIndex]);
			}
		}

		public int Count
		{
			get
			{
				var container = token as JContainer;
				return container == null ? 0 : container.Count;
			}
		}

		/// <summary>The text of a string, number or boolean; null for an empty node, "" for an object or array.</summary>
		public string Value
		{
			get
			{
				if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
				{
					return null;
				}
				var value = token as JValue;
				if (value == null)
				{
					return string.Empty;
				}
				if (value.Type == JTokenType.Boolean)
				{
					return (bool)value.Value ? "true" : "false";
				}
				return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>The value as an int: a number is truncated, numeric text is parsed, anything else is 0.</summary>
		public int AsInt
		{
			get { return (int)AsDouble; }
		}

		public double AsDouble
		{
			get
			{
				double result;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
			}
		}

		public static explicit operator string(JSONNode node)
		{
			return node == null ? null : node.Value;
		}

		/// <summary>The node as JSON text; an empty node prints as "".</summary>
		public override string ToString()
		{
			return token == null ? string.Empty : token.ToString(Formatting.None);
		}
	}
}
