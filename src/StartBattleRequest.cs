using System;
using Core.Enums;
using GameSparks.Api.Responses;

/// <summary>
/// Backend "StartBattle": the first hero has entered the field of the loaded battle. A refusal
/// gives the fail callback the server's reason.
/// </summary>
public class StartBattleRequest : Request
{
	private readonly Action<BattleFailReason> battleFailCallback;

	public StartBattleRequest(Action<BattleFailReason> failCallback) : base("StartBattle")
	{
		battleFailCallback = failCallback;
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
