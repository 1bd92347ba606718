// Stand-in for the GameSparks SDK's session (GameSparks.Core.GS and GSInstance): whether the service is
// reachable (Available) and whether this device has a signed-in player (Authenticated). There is no
// network: the "service" is the in-process GSServerStandIn, reachable once GameSparksUnity.Initialize
// has run, until Disconnect.
using System;

namespace GameSparks.Core
{
	public class GSInstance
	{
		internal bool available;
		internal string authToken;
		internal string userId;
		internal bool started;
		internal event Action onAvailable;

		public bool Available
		{
			get { return available; }
		}

		public bool Authenticated
		{
			get { return available && authToken != null; }
		}

		/// <summary>
		/// The player id of the signed-in player, or null.
		/// </summary>
		public string UserId
		{
			get { return authToken != null ? userId : null; }
		}

		/// <summary>
		/// Connects to the service. The availability callbacks come on the next frame, as the SDK's
		/// connection does not complete inside the call.
		/// </summary>
		internal void Connect()
		{
			started = true;
			available = true;
			GSServerStandIn.Enqueue(RaiseAvailable);
		}

		public void Disconnect()
		{
			available = false;
		}

		public void Reconnect()
		{
			if (started)
			{
				Connect();
			}
		}

		/// <summary>
		/// Forgets the signed-in player; the next request must authenticate again.
		/// </summary>
		public void Reset()
		{
			authToken = null;
			userId = null;
		}

		internal void SignIn(string userId, string authToken)
		{
			this.userId = userId;
			this.authToken = authToken;
		}

		private void RaiseAvailable()
		{
			if (available && onAvailable != null)
			{
				onAvailable();
			}
		}
	}

	public static class GS
	{
		private static GSInstance instance = new GSInstance();

		public static GSInstance Instance
		{
			get { return instance; }
		}

		public static bool Available
		{
			get { return instance.Available; }
		}

		public static bool Authenticated
		{
			get { return instance.Authenticated; }
		}

		public static void Disconnect()
		{
			instance.Disconnect();
		}

		public static void Reconnect()
		{
			instance.Reconnect();
		}

		public static void Reset()
		{
			instance.Reset();
		}

		/// <summary>
		/// For tests: a new session, never started.
		/// </summary>
		internal static void ResetSession()
		{
			instance = new GSInstance();
		}
	}
}
