/// <summary>
/// Backend "ChangeClanDescription": the clan's new description.
/// </summary>
public class ChangeClanDescriptionRequest : Request
{
	public ChangeClanDescriptionRequest(string clanId, string description) : base("ChangeClanDescription")
	{
		AddAttribute("clanId", clanId);
		AddAttribute("description", description);
	}
}
