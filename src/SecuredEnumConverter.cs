using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Json.NET converter for an enum: writes the value's name and reads a name (any case) or a
/// number. A value the enum does not know, as sent by a newer backend, does not break the whole
/// read: it is logged and read as the enum's default (null for a nullable field).
/// </summary>
public class SecuredEnumConverter<T> : JsonConverter where T : struct
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(T) || Nullable.GetUnderlyingType(objectType) == typeof(T);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		if (value == null)
		{
			writer.WriteNull();
			return;
		}

		writer.WriteValue(value.ToString());
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		bool isNullable = Nullable.GetUnderlyingType(objectType) != null;

		switch (reader.TokenType)
		{
			case JsonToken.Null:
			case JsonToken.Undefined:
				if (isNullable)
				{
					return null;
				}
				return default(T);

			case JsonToken.Integer:
				long number = Convert.ToInt64(reader.Value);
				object numbered = Enum.ToObject(typeof(T), number);
				if (Enum.IsDefined(typeof(T), numbered))
				{
					return numbered;
				}
				break;

			case JsonToken.String:
				string text = (string)reader.Value;
				T parsed;
				if (!string.IsNullOrEmpty(text) && Enum.TryParse(text.Trim(), true, out parsed))
				{
					return parsed;
				}
				break;
		}

		Debug.LogWarning("Unknown " + typeof(T).Name + " value in json: " + reader.Value);

		if (isNullable)
		{
			return null;
		}
		return default(T);
	}
}
