/// <summary>
/// The Game Center identity of the local player, sent to GameSparks to sign in. PlayerID comes
/// from the signed-in local user; the verification fields (key URL, salt, timestamp, signature)
/// come from Game Center's identity check, which this build has no device service for, so they
/// stay unset and PlayerID stays empty while no Game Center user is signed in.
/// </summary>
public class GameCenterUserCredentials
{
	public string PlayerID { get; private set; }

	public string PublicKeyUrl { get; private set; }

	public string Salt { get; private set; }

	public string TimeStamp { get; private set; }

	public string Signature { get; private set; }

	/// <summary>
	/// Reads the signed-in local user; callers poll this until PlayerID is set.
	/// </summary>
	public void SetupCredentials()
	{
		var localUser = UnityEngine.Social.localUser;
		if (localUser != null && localUser.authenticated)
		{
			PlayerID = localUser.id;
		}
	}
}
