// The signed-in user as the game holds it (User.LocalUser is BackendServices' User), with the init data manager beside
// it, for the logic tests of the user's rules. Nothing is sent: no frame runs, so BackendServices never starts its login.
using Core.InitData;
using UnityEngine;

namespace Game.Tests.Logic
{
	internal static class SignedIn
	{
		public static InitDataManager As(User user)
		{
			StandIn.Reset();
			new GameObject("backend").AddComponent<BackendServices>().User = user;
			return new GameObject("init data").AddComponent<InitDataManager>();
		}
	}
}
