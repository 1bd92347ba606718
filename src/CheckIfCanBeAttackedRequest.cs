using GameSparks.Api.Responses;

/// <summary>
/// Backend "CheckIfCanBeAttacked": whether this player may be attacked now (not online, not
/// shielded, not under attack).
/// </summary>
public class CheckIfCanBeAttackedRequest : RequestWithOutput<bool>
{
	public CheckIfCanBeAttackedRequest(string userId) : base("CheckIfCanBeAttacked")
	{
		AddAttribute("userId", userId);
	}

	protected override bool Response(LogEventResponse response)
	{
		return response.ScriptData.GetBoolean("canBeAttacked").Value;
	}
}
