using Core.Enums;

/// <summary>
/// Backend "ChangeMemberClanRole": gives a member another role in the user's clan.
/// </summary>
public class ChangeMemberClanRoleRequest : Request
{
	public ChangeMemberClanRoleRequest(string userId, ClanRoleType role) : base("ChangeMemberClanRole")
	{
		AddAttribute("userId", userId);
		AddAttribute("role", role.ToString());
	}
}
