/*
 * Holds one achievement condition as a type plus a raw text value, parsed from a "type:value"
 * string and converted to float or int only when read; the numeric views are kept out of JSON.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class AchievementConditionParam
{
    public Core.Enums.AchievementCondType paramType;

    public string value;

    public AchievementConditionParam() { }

    public AchievementConditionParam(string strToParse)
    {
        string[] split = strToParse.Split(':');
        // The type name is matched case-insensitively, and any text after a second colon is
        // dropped.
        paramType = (Core.Enums.AchievementCondType)Enum.Parse(typeof(Core.Enums.AchievementCondType), split[0], true);
        value = split[1];
    }

    [JsonIgnore]
    public float FloatValue
    {
        // Invariant culture makes "1.5" parse the same on every locale.
        get { return float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
    }

    [JsonIgnore]
    public int IntValue
    {
        get { return int.Parse(value); }
    }
}
