// The foundations every manager and every server document rests on: the managers' PersistentSingleton
// lifetime, and enums read from the server's documents through SecuredEnumConverter.
using System;
using System.Collections.Generic;
using Core.Enums;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class FoundationTests : IDisposable
	{
		/// <summary>
		/// Taken before the constructor's reset; the first test replaces the scene list, and
		/// Dispose puts this copy back.
		/// </summary>
		readonly List<string> savedScenes = new List<string>(StandIn.SceneNames);

		public FoundationTests()
		{
			StandIn.Reset();
		}

		public void Dispose()
		{
			// The callback is static on the generic type, so it is cleared to keep later managers
			// from being added to this test's list.
			PersistentSingleton<ClanManager>.OnValidInstanceCreatedCallback = null;
			StandIn.Reset();
			StandIn.SceneNames.Clear();
			StandIn.SceneNames.AddRange(savedScenes);
		}

		[Fact]
		public void TheFirstManagerWinsOutlivesSceneLoadsAndClearsItselfWhenDestroyed()
		{
			StandIn.SceneNames.Clear();
			StandIn.SceneNames.AddRange(new[] { "Main", "Battle" });
			ClanManager first = new GameObject("clans").AddComponent<ClanManager>();
			GameObject sceneObject = new GameObject("scene object");
			ClanManager copy = new GameObject("clans again").AddComponent<ClanManager>();
			StandIn.Frame();

			Assert.Same(first, ClanManager.instance);
			Assert.True(copy == null);
			// Two frames let the load finish: the plain scene object is destroyed, and the manager
			// survives the load.
			SceneManager.LoadScene("Battle");
			StandIn.Frame();
			StandIn.Frame();
			Assert.True(sceneObject == null);
			Assert.False(first == null);
			Assert.Same(first, ClanManager.FindInstance());

			List<PersistentSingleton<ClanManager>> announced = new List<PersistentSingleton<ClanManager>>();
			// Set before the destroy, so it records only the manager that becomes valid
			// afterwards, not the refused "one more".
			PersistentSingleton<ClanManager>.OnValidInstanceCreatedCallback = announced.Add;
			UnityEngine.Object.Destroy(first.gameObject);
			StandIn.Frame();
			// Destroying the instance clears the static slot, so the next ClanManager can take it.
			Assert.Null(ClanManager.instance);
			ClanManager next = new GameObject("clans after restart").AddComponent<ClanManager>();
			new GameObject("one more").AddComponent<ClanManager>();
			Assert.Same(next, ClanManager.instance);
			Assert.Equal(new PersistentSingleton<ClanManager>[] { next }, announced);
		}

		[Fact]
		public void EnumsOfAServerDocumentReadByNameInAnyCaseOrNumberAndAnUnknownValueSpoilsNothingElse()
		{
			// The user document as GetUserRequest reads it.
			Assert.Equal(DragonCategory.Dark, JsonConvert.DeserializeObject<User>("{\"UsedDragon\": \"dark\"}").UsedDragon);
			// A number is read as the enum value 3, and a lowercase "dark" as Dark.
			Assert.Equal(DragonCategory.Green, JsonConvert.DeserializeObject<User>("{\"UsedDragon\": 3}").UsedDragon);
			User fromNewerServer = JsonConvert.DeserializeObject<User>("{\"UsedDragon\": \"Frost\", \"Level\": 4}");
			// An unknown name leaves the enum at its default without failing the document, so
			// Level is still read.
			Assert.Equal(default(DragonCategory), fromNewerServer.UsedDragon);
			Assert.Equal(4, fromNewerServer.Level);

			User written = JsonConvert.DeserializeObject<User>(new User { UsedDragon = DragonCategory.Yellow }.ToJson());
			// Writing uses the name, not the number, and reading it back round-trips.
			Assert.Contains("\"UsedDragon\":\"Yellow\"", new User { UsedDragon = DragonCategory.Yellow }.ToJson());
			Assert.Equal(DragonCategory.Yellow, written.UsedDragon);
		}
	}
}
