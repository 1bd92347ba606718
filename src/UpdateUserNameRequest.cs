using GameSparks.Api.Responses;

/// <summary>
/// Backend "UpdateUserName": the name the player chose. Once the server has it, the user carries
/// the name and counts as named.
/// </summary>
public class UpdateUserNameRequest : Request
{
	private readonly User user;
	private string username;

	public UpdateUserNameRequest(User user) : base("UpdateUserName")
	{
		this.user = user;
	}

	public UpdateUserNameRequest UpdateUserName(string username)
	{
		this.username = username;
		AddAttribute("username", username);
		return this;
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		user.Name = username;
		user.IsUserNameSet = true;
		base.SuccessCallback(response);
	}
}
