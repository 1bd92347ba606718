/*
 * Declares the Result interface, whose one member returns a Status object.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public partial interface Result
	{
		global::Com.Google.Android.Gms.Common.Api.Status getStatus();
	}
}
