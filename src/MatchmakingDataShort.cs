/// <summary>
/// One entry of the matchmaking list the server returns (FindUserMatchmakingList): only the id
/// of a player who may be attacked. The full data comes later with MatchmakingData.
/// </summary>
[System.Serializable]
public class MatchmakingDataShort
{
	public string UserId;
}
