using System;

/// <summary>
/// One row of the players' ranking as the server sends it: the player, the place and its change,
/// the points and the battle counts, and the player's clan (empty when not in a clan).
/// </summary>
[Serializable]
public class LeaderboardData
{
	public string userId;
	public string userName;
	public int userLevel;

	public int rank;
	/// <summary>
	/// Places moved since the last ranking: negative when the player fell.
	/// </summary>
	public int rankChange;
	public int points;

	public int wins;
	public int winsAttacks;

	public string clan;
	public string clanName;
	/// <summary>
	/// Same '#'-joined index format as ClanData.avatar.
	/// </summary>
	public string clanAvatar;
}
