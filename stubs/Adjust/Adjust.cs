// Stand-in for the Adjust SDK for Unity (com.adjust.sdk) as the game calls it: Adjust.OnDownloadComplete, the
// game's report that the tutorial assets finished downloading. Events are accepted and the last ones kept in memory
// (Adjust.Events); nothing is sent.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class Adjust
	{
		const int Kept = 100;

		/// <summary>Names of the last events reported.</summary>
		public static readonly List<string> Events = new List<string>();

		public static void OnDownloadComplete()
		{
			Events.Add("DownloadComplete");
			if (Events.Count > Kept)
			{
				Events.RemoveAt(0);
			}
		}
	}
}
