/*
 * Sends an "AcceptMemberRequestToClan" request with a clan id and member uid; on success it logs
 * acceptance and join analytics, then passes the response to the base handler.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class AcceptMemberRequestToClanRequest : Request {

	private string clanId;
	private string memberUid;

	public AcceptMemberRequestToClanRequest(string clanId, string memberUid) 
		: base("AcceptMemberRequestToClan") {
		// Each value is kept in a field so the success callback can reuse it.
		AddAttribute("clanId", this.clanId = clanId);
		AddAttribute("memberUid", this.memberUid = memberUid);
	}


	protected override void SuccessCallback(GameSparks.Api.Responses.LogEventResponse response) {
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey, null, null);
		// Both analytics calls pass the local clan's member count plus one, so 4 members reports
		// 5.
		AnalyticsManager.SendClanMemberAcceptRequest(clanId, User.LocalUser.CurrentClan.clanMembers.Count + 1, memberUid);
		AnalyticsManager.SendClanJoin(clanId, memberUid, User.LocalUser.CurrentClan.clanMembers.Count + 1);
		base.SuccessCallback(response);
	}
}
