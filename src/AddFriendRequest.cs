/*
 * Builds an AddFriend request with the friend's id and records an analytics instance on success.
 */
using GameSparks.Core;

public class AddFriendRequest : Request
{
    public AddFriendRequest(string friendId) : base ("AddFriend")
    {
        AddAttribute("friendId", friendId);
    }

    protected override void SuccessCallback(GameSparks.Api.Responses.LogEventResponse response)
    {
        // Analytics is registered before base handling runs.
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
        base.SuccessCallback(response);
    }
}
