using GameSparks.Api.Responses;

/// <summary>
/// Backend "Ping": yields the round trip to the server in milliseconds.
/// </summary>
public class PingRequest : RequestWithOutput<int>
{
	public PingRequest() : base("Ping")
	{
	}

	protected override int Response(LogEventResponse response)
	{
		return (int)(RequestTime * 1000f);
	}
}
