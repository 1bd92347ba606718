using System;
using Core.Enums;
using GameSparks.Api.Responses;

/// <summary>
/// Backend "InitBattle": opens a battle against a player or a campaign level and yields its id,
/// which is kept as the user's LastBattleId for the battle's later requests. A refusal gives the
/// fail callback the server's reason.
/// </summary>
public class InitBattleRequest : RequestWithOutput<string>
{
	private readonly User user;
	private readonly Action<BattleFailReason> battleFailCallback;

	public InitBattleRequest(User user, GameMode gameMode, EnemyMode enemyMode, string enemyOrCampaignId, bool isRevenge, Action<BattleFailReason> failCallback)
		: base("InitBattle")
	{
		this.user = user;
		battleFailCallback = failCallback;
		AddAttribute("gameMode", gameMode.ToString());
		AddAttribute("enemyMode", enemyMode.ToString());
		AddAttribute("enemyOrCampaignId", enemyOrCampaignId);
		AddAttribute("isRevenge", isRevenge);
	}

	protected override string Response(LogEventResponse response)
	{
		string battleId = response.ScriptData.GetString("battleId");
		user.LastBattleId = battleId;
		return battleId;
	}

	protected override void FailCallback(LogEventResponse response)
	{
		base.FailCallback(response);
		if (battleFailCallback != null)
		{
			battleFailCallback(ReadFailReason(response));
		}
	}

	/// <summary>
	/// The reason named by the answer's "error", or Unknown.
	/// </summary>
	public static BattleFailReason ReadFailReason(LogEventResponse response)
	{
		BattleFailReason reason;
		string error = response.Errors != null ? response.Errors.GetString("error") : null;
		if (error != null && Enum.TryParse(error, out reason))
		{
			return reason;
		}
		return BattleFailReason.Unknown;
	}
}
