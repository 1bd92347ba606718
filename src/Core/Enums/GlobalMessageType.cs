namespace Core.Enums
{
	/// <summary>
	/// The keys of a server-pushed script message's data (matched by name, case ignored, in
	/// GlobalMessage). Each has its handler there.
	/// </summary>
	public enum GlobalMessageType
	{
		Unknown,
		UserAddFreeChest,
		ServerMaintenance,
		ChatMessageClanNew,
		ChatMessageRegionNew,
		ChatMessageUserNew,
		ChatMessageClanDelete,
		ChatMessageRegionDelete,
		InvitationReciveFacebook,
		InvitationRewardAchived,
		FriendInvitationRecived,
		FriendInvitationAccepted,
		FriendInvitationRejected,
		AddedUserToClan,
		RemovedUserFromClan,
		RemovedClan,
		MemberRequestToClan,
		AcceptMemberRequestToClan,
		RejectMemberRequestToClan,
		MemberInvitationToClan,
		AcceptMemberInvitationToClan,
		RejectMemberInvitationToClan,
		ClanRoleChanges,
		ClanCardDonate,
		ClanCardDonateRequest
	}
}
