/// <summary>
/// Unity IAP platform fixed to the Google Play store and always reported as available.
/// </summary>
public class GooglePlayPaymentPlatform : UnityPaymentPlatform
{
	public override Store CurrentStore
	{
		get
		{
			return Store.GooglePlay;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return true;
		}
	}
}
