using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Reads and writes a tutorial task's TaskRawData with its data as a JSON object in the file
	/// ({"type": "FixedTimeWait", "data": {"waitTime": 2}}), where the class holds the data as JSON
	/// text. Data already written as text is taken as it is.
	/// </summary>
	public class TaskRawDataConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(TaskRawData);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JToken token = JToken.Load(reader);
			if (token.Type == JTokenType.Null)
			{
				return null;
			}
			JObject node = (JObject)token;
			TaskRawData rawData = new TaskRawData();
			rawData.type = (string)node["type"];
			JToken data = node["data"];
			if (data != null && data.Type != JTokenType.Null)
			{
				rawData.data = data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);
			}
			return rawData;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			TaskRawData rawData = (TaskRawData)value;
			JObject node = new JObject();
			node["type"] = rawData.type;
			node["data"] = string.IsNullOrEmpty(rawData.data) ? JValue.CreateNull() : JToken.Parse(rawData.data);
			node.WriteTo(writer);
		}
	}
}
