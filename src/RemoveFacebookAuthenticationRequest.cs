/// <summary>
/// Backend "RemoveFacebookAuthentication": forgets the user's Facebook link.
/// </summary>
public class RemoveFacebookAuthenticationRequest : Request
{
	public RemoveFacebookAuthenticationRequest() : base("RemoveFacebookAuthentication")
	{
	}
}
