/*
 * Builds an AddGooglePlayIdToUser request and reads the user object from its response script data.
 */
using System;
using Newtonsoft.Json;
using GameSparks.Core;

public class AddGooglePlayIdToUserRequest : RequestWithOutput<User>
{
    public AddGooglePlayIdToUserRequest() : base ("AddGooglePlayIdToUser")
    {}

    protected override User Response(GameSparks.Api.Responses.LogEventResponse response)
    {
        User result = null;

        GSData gsResult = response.ScriptData.GetGSData("user");
        try
        {
            result = JsonConvert.DeserializeObject<User>(gsResult.JSON);
        }
        catch(Exception e)
        {
            // The class name prefix tells this log line apart from the other id-linking requests.
            UnityEngine.Debug.LogError("AddGooglePlayIdToUserRequest: " + e);
        }

        // default(User) is null, so a failed parse returns null.
        return result != null ? result : default(User);
    }
}
