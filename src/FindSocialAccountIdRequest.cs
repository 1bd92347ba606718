using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "FindSocialAccountId": the user linked to this account of a social platform, or null.
/// </summary>
public class FindSocialAccountIdRequest : RequestWithOutput<User>
{
	public FindSocialAccountIdRequest(SocialPlatformType socialPlatform, string value) : base("FindSocialAccountId")
	{
		AddAttribute("socialPlatform", socialPlatform.ToString());
		AddAttribute("value", value);
	}

	protected override User Response(LogEventResponse response)
	{
		GSData gsUser = response.ScriptData.GetGSData("user");
		return gsUser != null ? JsonConvert.DeserializeObject<User>(gsUser.JSON) : null;
	}
}
