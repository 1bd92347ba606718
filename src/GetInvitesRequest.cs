using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetInvites": the friends the user invited, only those in the given states (all when
/// null) and, unless empty, with the given reward.
/// </summary>
public class GetInvitesRequest : RequestWithOutput<List<InviteData>>
{
	public GetInvitesRequest(InvitationState[] state, string reward) : base("GetInvites")
	{
		if (state != null)
		{
			List<string> states = new List<string>();
			foreach (InvitationState oneState in state)
			{
				states.Add(oneState.ToString());
			}
			AddAttribute("state", states);
		}
		AddAttribute("reward", reward);
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<InviteData> Response(LogEventResponse response)
	{
		List<InviteData> result = new List<InviteData>();
		List<GSData> items = response.ScriptData.GetGSDataList("invites");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<InviteData>(item.JSON));
			}
		}
		return result;
	}
}
