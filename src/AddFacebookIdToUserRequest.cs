/*
 * Builds an AddFacebookIdToUser request and reads the user object from its response script data.
 */
using System;
using Newtonsoft.Json;
using GameSparks.Core;

internal class AddFacebookIdToUserRequest : RequestWithOutput<User>
{
    public AddFacebookIdToUserRequest() : base ("AddFacebookIdToUser")
    {}

    protected override User Response(GameSparks.Api.Responses.LogEventResponse response)
    {
        User result = null;

        GSData gsResult = response.ScriptData.GetGSData("user");
        // A missing user entry makes gsResult.JSON throw inside the try, so it is logged and
        // result stays null.
        try
        {
            result = JsonConvert.DeserializeObject<User>(gsResult.JSON);
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError(e);
        }

        // User is a reference type, so default(User) is null and the result is returned as is.
        return result != null ? result : default(User);
    }
}
