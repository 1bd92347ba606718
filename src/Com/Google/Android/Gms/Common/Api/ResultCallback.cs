/*
 * Generic callback interface whose onResult takes a value of a type that must implement Result.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public partial interface ResultCallback<R> where R:global::Com.Google.Android.Gms.Common.Api.Result
	{
		void onResult(R arg_Result_1);
	}
}
