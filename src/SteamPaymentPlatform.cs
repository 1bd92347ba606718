/// <summary>
/// Payment platform that adds nothing to BasePaymentPlatform; all of its behavior is inherited.
/// </summary>
public class SteamPaymentPlatform : BasePaymentPlatform
{
}
