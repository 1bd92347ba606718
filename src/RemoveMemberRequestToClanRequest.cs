/// <summary>
/// Backend "RemoveMemberRequestToClan": turns down a player's request to join the clan.
/// </summary>
public class RemoveMemberRequestToClanRequest : Request
{
	public RemoveMemberRequestToClanRequest(string clanId, string userId) : base("RemoveMemberRequestToClan")
	{
		AddAttribute("clanId", clanId);
		AddAttribute("userId", userId);
	}
}
