/// <summary>
/// Backend "RejectFriendInvitation": sends the friend id as the event attribute.
/// </summary>
public class RejectFriendInvitationRequest : Request
{
	public RejectFriendInvitationRequest(string friendId) : base("RejectFriendInvitation")
	{
		AddAttribute("friendId", friendId);
	}
}
