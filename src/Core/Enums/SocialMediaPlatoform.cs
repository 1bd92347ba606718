namespace Core.Enums
{
	/// <summary>
	/// Platform a friend's profile comes from (UserProfileData.Platform).
	/// </summary>
	public enum SocialMediaPlatoform
	{
		None,
		Facebook,
		GameSparks,
		GameCenter
	}
}
