/// <summary>
/// Backend "GetRateUsReward": claims the reward for rating the game.
/// </summary>
public class GetRateUsRewardRequest : Request
{
	public GetRateUsRewardRequest() : base("GetRateUsReward")
	{
	}
}
