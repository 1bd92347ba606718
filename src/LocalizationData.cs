/*
 * Holds one language's strings together with a type, and serializes the whole object to compact
 * JSON through Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalizationData
{
    public string lang;
    public LocalizationType type;
    public Dictionary<string, string> strings;

    public LocalizationData(string lang, LocalizationType type, Dictionary<string, string> strings)
    {
        this.lang = lang;
        this.type = type;
        this.strings = strings;

    }
    public string ToJson()
    {
        // Null and default-valued fields are left out of the output. The serializer also uses a
        // TriggerConditionConverter.
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        settings.Converters.Add(new TriggerConditionConverter());
        return JsonConvert.SerializeObject(this, Formatting.None, settings);
    }
}
