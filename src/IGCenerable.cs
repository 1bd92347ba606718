/// <summary>
/// A social platform signed in through Game Center, which hands out the credentials that the
/// GameSparks Game Center connect needs.
/// </summary>
public interface IGCenerable
{
	GameCenterUserCredentials GetCredentials();
}
