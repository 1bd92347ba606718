using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads and writes a TriggerCondition (of a promotion or triggered reward). It is read either from
/// its expression text, e.g. "Level >= 5 &amp;&amp; Wins > 10" (parsed by TriggerConditionInterpreter),
/// or from its tree: an inner node {"operatorType", "left", "right"}, a leaf {"parameterType"} or
/// {"value"}. It is written as the tree, leaving out what a node does not use.
/// </summary>
public class TriggerConditionConverter : JsonConverter
{
	private static TriggerConditionInterpreter interpreter;

	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(TriggerCondition);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		return Read(JToken.Load(reader), serializer);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		Write((TriggerCondition)value, serializer).WriteTo(writer);
	}

	private static TriggerCondition Read(JToken token, JsonSerializer serializer)
	{
		if (token == null || token.Type == JTokenType.Null)
		{
			return null;
		}
		if (token.Type == JTokenType.String)
		{
			string expression = (string)token;
			if (string.IsNullOrEmpty(expression))
			{
				return null;
			}
			if (interpreter == null)
			{
				interpreter = new TriggerConditionInterpreter();
			}
			return interpreter.ParseTriggerCondition(expression);
		}

		JObject node = (JObject)token;
		TriggerCondition condition = new TriggerCondition();
		if (node["parameterType"] != null)
		{
			condition.parameterType = node["parameterType"].ToObject<TriggerConditionParameterType>(serializer);
		}
		if (node["operatorType"] != null)
		{
			condition.operatorType = node["operatorType"].ToObject<TriggerConditionOperatorType>(serializer);
		}
		JValue value = node["value"] as JValue;
		if (value != null)
		{
			condition.value = value.Value;
		}
		condition.left = Read(node["left"], serializer);
		condition.right = Read(node["right"], serializer);
		return condition;
	}

	private static JToken Write(TriggerCondition condition, JsonSerializer serializer)
	{
		if (condition == null)
		{
			return JValue.CreateNull();
		}
		JObject node = new JObject();
		if (condition.left != null && condition.right != null)
		{
			node["operatorType"] = JToken.FromObject(condition.operatorType, serializer);
			node["left"] = Write(condition.left, serializer);
			node["right"] = Write(condition.right, serializer);
		}
		else if (condition.value != null)
		{
			node["value"] = JToken.FromObject(condition.value, serializer);
		}
		else
		{
			node["parameterType"] = JToken.FromObject(condition.parameterType, serializer);
		}
		return node;
	}
}
