using System;
using GameSparks.Api.Responses;

/// <summary>
/// Backend "GetServerTime": the server's clock (UTC), which the client's time is kept in step
/// with.
/// </summary>
public class GetServerTimeRequest : RequestWithOutput<DateTime>
{
	public GetServerTimeRequest() : base("GetServerTime")
	{
	}

	protected override DateTime Response(LogEventResponse response)
	{
		return response.ScriptData.GetDate("serverTime").Value;
	}
}
