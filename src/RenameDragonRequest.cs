using GameSparks.Api.Responses;

/// <summary>
/// Backend "RenameDragon": the guardian's new name, which the user's current dragon takes once the
/// server has it.
/// </summary>
public class RenameDragonRequest : Request
{
	private readonly string nickName;

	public RenameDragonRequest(string nickName) : base("RenameDragon")
	{
		this.nickName = nickName;
		AddAttribute("nickName", nickName);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		User.LocalUser.GetCurrentDragon().nickName = nickName;
		base.SuccessCallback(response);
	}
}
