/// <summary>
/// Backend "SendFriendInvitation": sends the friend id as the event attribute.
/// </summary>
public class SendFriendInvitationRequest : Request
{
	public SendFriendInvitationRequest(string friendId) : base("SendFriendInvitation")
	{
		AddAttribute("friendId", friendId);
	}
}
