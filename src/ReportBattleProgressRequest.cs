using Newtonsoft.Json;

/// <summary>
/// Backend "ReportBattleProgress": how far the user's last battle (LastBattleId) has come, so a
/// battle cut short is still scored.
/// </summary>
public class ReportBattleProgressRequest : Request
{
	public ReportBattleProgressRequest(User user, EndBattleData progressData) : base("ReportBattleProgress")
	{
		AddAttribute("battleId", user.LastBattleId);
		AddJson("progressData", "json", JsonConvert.SerializeObject(progressData));
	}
}
