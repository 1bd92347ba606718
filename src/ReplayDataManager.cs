using System;
using System.Text;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The stored form of replays: ReplayData as json, gzipped. repVersionIdentificator marks the
/// structure of ReplayData; a replay made with another one may not play back right.
/// </summary>
public static class ReplayDataManager
{
	public const long repVersionIdentificator = 2;

	public static byte[] Serialize(ReplayData replayData)
	{
		string json = JsonConvert.SerializeObject(replayData, Settings);
		return Convert.FromBase64String(CompressionHelper.Compress(json));
	}

	public static ReplayData Deserialize(byte[] bytes)
	{
		string json = CompressionHelper.Decompress(Convert.ToBase64String(bytes));
		return JsonConvert.DeserializeObject<ReplayData>(json, Settings);
	}

	private static JsonSerializerSettings Settings
	{
		get
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.Converters.Add(new Vector2Converter());
			settings.Converters.Add(new Vector3JsonConverter());
			return settings;
		}
	}

	/// <summary>
	/// A Vector3 as {"x","y","z"} only, without its computed properties.
	/// </summary>
	private class Vector3JsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(Vector3);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			Vector3 vector = (Vector3)value;
			writer.WriteStartObject();
			writer.WritePropertyName("x");
			writer.WriteValue(vector.x);
			writer.WritePropertyName("y");
			writer.WriteValue(vector.y);
			writer.WritePropertyName("z");
			writer.WriteValue(vector.z);
			writer.WriteEndObject();
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			Vector3 vector = Vector3.zero;
			if (reader.TokenType != JsonToken.StartObject)
			{
				return vector;
			}

			while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
			{
				string name = (string)reader.Value;
				reader.Read();
				float value = Convert.ToSingle(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
				switch (name)
				{
					case "x": vector.x = value; break;
					case "y": vector.y = value; break;
					case "z": vector.z = value; break;
				}
			}

			return vector;
		}
	}
}
