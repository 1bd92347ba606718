/// <summary>
/// Backend "RemoveMemberInvitationToClan": turns down the clan's invitation.
/// </summary>
public class RemoveMemberInvitationToClanRequest : Request
{
	public RemoveMemberInvitationToClanRequest(string clanId) : base("RemoveMemberInvitationToClan")
	{
		AddAttribute("clanId", clanId);
	}
}
