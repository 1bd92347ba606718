/// <summary>
/// Backend "UpdateIpAddress": the user's current IP address.
/// </summary>
public class UpdateIpAddressRequest : Request
{
	public UpdateIpAddressRequest(string ipAddress) : base("UpdateIpAddress")
	{
		AddAttribute("ipAddress", ipAddress);
	}
}
