/// <summary>
/// Holds app-store constants for Apple and Google Play; the iTunes URL repeats the Apple ID as
/// literal text, so change both together.
/// </summary>
public class BuildConfig
{
	public const string AppleId = "YOUR_APPLE_APP_ID";
	public const string GooglePlayAppId = "YOUR_GOOGLE_PLAY_APP_ID";


	public const string iTunesAppURL = "https://itunes.apple.com/us/app/winions-mana-duel/idYOUR_APPLE_APP_ID";
	public const string GooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
}
