// Stand-in for the Google Play services Java bindings of the Google Play Games plugin (Com.Google.Android.Gms):
// only the types that the project's four files in src/Com/Google/Android/Gms name. Nothing calls them; there is no
// Android runtime behind them.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}

	public partial interface PendingResult<R> where R : Result
	{
	}

	public class GoogleApiClient
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public partial interface PlayerStats
	{
	}

	public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
	{
		readonly Com.Google.Android.Gms.Common.Api.Status status;
		readonly PlayerStats playerStats;

		public Stats_LoadPlayerStatsResultObject(Com.Google.Android.Gms.Common.Api.Status status, PlayerStats playerStats)
		{
			this.status = status;
			this.playerStats = playerStats;
		}

		public Com.Google.Android.Gms.Common.Api.Status getStatus()
		{
			return status;
		}

		public PlayerStats getPlayerStats()
		{
			return playerStats;
		}
	}
}
