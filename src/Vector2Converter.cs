using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Json.NET converter that writes a Vector2 as {"x":..,"y":..} only, without the computed
/// properties (magnitude, normalized...) Json.NET would otherwise follow, and reads it back.
/// </summary>
public class Vector2Converter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(Vector2) || objectType == typeof(Vector2?);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if (value == null)
		{
			writer.WriteNull();
			return;
		}

		Vector2 vector = (Vector2)value;
		writer.WriteStartObject();
		writer.WritePropertyName("x");
		writer.WriteValue(vector.x);
		writer.WritePropertyName("y");
		writer.WriteValue(vector.y);
		writer.WriteEndObject();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader.TokenType == JsonToken.Null)
		{
			if (objectType == typeof(Vector2?))
			{
				return null;
			}
			return Vector2.zero;
		}

		JObject obj = JObject.Load(reader);
		JToken x = obj["x"];
		JToken y = obj["y"];
		return new Vector2(x != null ? x.Value<float>() : 0f, y != null ? y.Value<float>() : 0f);
	}
}
