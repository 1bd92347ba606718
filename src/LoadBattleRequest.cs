using System;
using Core.Enums;
using GameSparks.Api.Responses;

/// <summary>
/// Backend "LoadBattle": the battle opened by InitBattle is loaded and about to start. An answer
/// that names the battle keeps its id as the user's LastBattleId. A refusal gives the fail callback
/// the server's reason.
/// </summary>
public class LoadBattleRequest : Request
{
	private readonly Action<BattleFailReason> battleFailCallback;

	public LoadBattleRequest(Action<BattleFailReason> failCallback) : base("LoadBattle")
	{
		battleFailCallback = failCallback;
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		string battleId = response.ScriptData.GetString("battleId");
		if (battleId != null && User.LocalUser != null)
		{
			User.LocalUser.LastBattleId = battleId;
		}
		base.SuccessCallback(response);
	}

	protected override void FailCallback(LogEventResponse response)
	{
		base.FailCallback(response);
		if (battleFailCallback != null)
		{
			battleFailCallback(InitBattleRequest.ReadFailReason(response));
		}
	}
}
