/// <summary>
/// Backend "UnregisterPush": stops push notifications to this device.
/// </summary>
public class UnregisterPushRequest : Request
{
	public UnregisterPushRequest() : base("UnregisterPush")
	{
	}
}
