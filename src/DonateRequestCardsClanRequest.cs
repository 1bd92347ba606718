/// <summary>
/// Backend "DonateRequestCardsClan": asks the clan for cards of this kind.
/// </summary>
public class DonateRequestCardsClanRequest : Request
{
	public DonateRequestCardsClanRequest(string cardCodeName) : base("DonateRequestCardsClan")
	{
		AddAttribute("cardCodeName", cardCodeName);
	}
}
