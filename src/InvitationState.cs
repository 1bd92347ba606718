/// <summary>
/// State of a friend invitation as the server keeps it (InviteData.state).
/// </summary>
public enum InvitationState
{
	Invitation_Sent,
	Invitation_RewardAchived,
	Invitation_Invalidated
}
