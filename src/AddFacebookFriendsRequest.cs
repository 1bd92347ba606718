/*
 * Builds an AddFacebookFriends request from a list of Facebook ids and turns the script data of
 * its response into User objects. On success it records an analytics instance before base
 * handling.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class AddFacebookFriendsRequest : RequestWithOutput<User[]>
{
    public AddFacebookFriendsRequest(string[] friendIds) : base ("AddFacebookFriends")
    {
        // The id array goes in as one JSON array string under facebookIds.
        AddJson("facebookIds", "json", JsonConvert.SerializeObject(friendIds));
    }

    protected override void SuccessCallback(LogEventResponse response)
    {
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
        base.SuccessCallback(response);
    }

    protected override User[] Response(LogEventResponse response)
    {
        List<User> result = new List<User>();

        List<GSData> gsUsers = response.ScriptData.GetGSDataList("users");
        try
        {
            // A missing users list makes this foreach throw inside the try, so it is logged and an
            // empty array comes back.
            foreach(GSData gsUser in gsUsers)
            {
                // If one entry fails to parse, the users parsed before it are still returned.
                result.Add(JsonConvert.DeserializeObject<User>(gsUser.JSON));
            }
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }

        return result.ToArray();
    }
}
