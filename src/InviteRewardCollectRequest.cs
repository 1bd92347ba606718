/// <summary>
/// Backend "InviteRewardCollect": claims the reward of an accepted invite.
/// </summary>
public class InviteRewardCollectRequest : Request
{
	public InviteRewardCollectRequest(string inviteId, string reward) : base("InviteRewardCollect")
	{
		AddAttribute("inviteId", inviteId);
		AddAttribute("reward", reward);
	}
}
