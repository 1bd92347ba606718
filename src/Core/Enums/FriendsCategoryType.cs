namespace Core.Enums
{
	/// <summary>
	/// Tabs of the friends menu: friends who play the game, and friends to invite.
	/// </summary>
	public enum FriendsCategoryType
	{
		PlayingFriends,
		InviteFriends
	}
}
