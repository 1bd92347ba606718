/*
 * Builds a GetUserAchievements request and reads the achievements entry of its response as a
 * dictionary of per-achievement user data, keyed by the JSON object's property names.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using Newtonsoft.Json;

public class GetUserAchievementsRequest : RequestWithOutput<Dictionary<string, AchievementUserData>>
{
    public GetUserAchievementsRequest() : base("GetUserAchievements") {}

    protected override Dictionary<string, AchievementUserData> Response(GameSparks.Api.Responses.LogEventResponse response)
    {
        // This starts as an empty dictionary, so a parse failure, or a missing entry that throws
        // inside the try, returns an empty map.
        Dictionary<string, AchievementUserData> result = new Dictionary<string, AchievementUserData>();

        GSData gsResult = response.ScriptData.GetGSData("achievements");
        try
        {
            // On success the parsed dictionary replaces the empty default.
            result = JsonConvert.DeserializeObject<Dictionary<string, AchievementUserData>>(gsResult.JSON);
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }

        return result;
    }
}
