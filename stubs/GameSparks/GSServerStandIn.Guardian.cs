// Stand-in for the game's GameSparks server (part of GSServerStandIn): the answers of its guardian requests that must
// follow what was sent and the player's document.
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		/// <summary>
		/// The computed answer, or null to answer the request as any other.
		/// </summary>
		private static JObject GuardianAnswer(string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			return null;
		}
	}
}
