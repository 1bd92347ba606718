/// <summary>
/// Backend "RemoveFriendFromIgnored": sends the friend id as the event attribute.
/// </summary>
public class RemoveFriendFromIgnoredRequest : Request
{
	public RemoveFriendFromIgnoredRequest(string friendId) : base("RemoveFriendFromIgnored")
	{
		AddAttribute("friendId", friendId);
	}
}
