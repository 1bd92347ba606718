/*
 * Sends the given serial and token for validation, opening a flow point when the request is built
 * and closing it as successful in the success callback.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class ValidateNPTokenRequest : Request
{
	public ValidateNPTokenRequest (string npSN, string npToken) : base ("ValidateNPToken")
	{
		GameFlowAnalyser.RegisterFlowPoint("ValidateNPToken");
		AddAttribute("npSN", npSN);
		AddAttribute("npToken", npToken);
	}
	
	protected override void SuccessCallback(LogEventResponse response)
	{
		GameFlowAnalyser.RegisterEndFlowPoint("ValidateNPToken", true);
		base.SuccessCallback(response);
	}
}
