// The program's start, as Unity would run it: the stand-ins' settings, the scenes of the build, the first scene's
// objects, then frames. It also watches for the points a run stops at (the base view; a battle's end), starts a
// campaign mission the way the mission window's Attack button does, and in a battle plays the cards and claims the
// victory as a player would (HostPlayer). The program and the tests both run through it.
using System;
using System.IO;
using Core;
using Core.InitData;
using GameSparks.Core;
using Newtonsoft.Json;
using UnityEngine;
using ZenleRix;

namespace Host
{
	public sealed class GameStart
	{
		/// <summary>
		/// Where PlayerPrefs, the persistent data and the server stand-in's players are kept unless a folder is given:
		/// the same folder on every run, so a later run logs the same user in.
		/// </summary>
		public static string DefaultDataFolder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-start"); }
		}

		/// <summary>
		/// The data that ships with the code (src/data): what the web serves, Resources, and scene data.
		/// </summary>
		public static string ShippedDataFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "data"); }
		}

		public int Frames { get; private set; }

		/// <summary>
		/// The player's presses and taps in a battle (cards, then the victory's claim).
		/// </summary>
		public readonly HostPlayer Player = new HostPlayer();

		public GameStart(string dataFolder)
		{
			StandIn.Reset();
			GSServerStandIn.Reset();
			ReportServer.ReportServerStandIn.Start();
			HostPlayer.Mission = null;
			HostPlayer.Pvp = false;
			// A start in a process that ran the game before (the tests) begins a new clock: the players' shared skill
			// cooldown, which the game keeps as a time in a static, starts over with it as in a new process.
			typeof(Core.InGameModels.Skills.Skill).GetProperty("LastAnyActivationByPlayer").SetValue(null, 0f);

			Directory.CreateDirectory(dataFolder);
			StandIn.DataFolder = dataFolder;
			StandIn.WebFolder = Path.Combine(ShippedDataFolder, "web");
			StandIn.ResourcesFolder = Path.Combine(ShippedDataFolder, "resources");
			// The file server serves the replays uploaded to its script where the game downloads replays from.
			StandIn.UploadTargets[URLMappings.UploadReplayScriptURL] = URLMappings.GetProdUrlForFileCategory(WWWFileCategory.Replay);

			Scenes.Register();
			Prefabs.Register();
		}

		/// <summary>
		/// Unity opens the first scene of the build.
		/// </summary>
		public void Launch()
		{
			MainScene.Create();
		}

		/// <summary>
		/// Runs frames until done is true; false when maxFrames pass first.
		/// </summary>
		public bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
				{
					return true;
				}
				Player.Step();
				StandIn.Frame();
				Frames++;
			}
			return done();
		}

		public static GameStateType? CurrentState
		{
			get { return GameStateManager.Current != null ? GameStateManager.Current.Type : (GameStateType?)null; }
		}

		/// <summary>
		/// The player's base is shown: gameplay runs in build mode and the loading screen is gone.
		/// </summary>
		public static bool IsAtBaseView
		{
			get
			{
				return CurrentState == GameStateType.PlayingGameplay
					&& GameManager.instance != null && GameManager.instance.GameSetup != null && GameManager.instance.GameSetup.isBuildMode
					&& LoadingScreen.instance != null && !LoadingScreen.instance.IsVisible;
			}
		}

		/// <summary>
		/// The first mission of the campaign, as the campaign menu lists it.
		/// </summary>
		public static CampaignInitData FirstCampaignMission
		{
			get { return InitDataManager.instance.CampaignSettings[0]; }
		}

		/// <summary>
		/// The player's next mission of the campaign (the last one when he has won them all).
		/// </summary>
		public static CampaignInitData NextCampaignMission
		{
			get { return InitDataManager.instance.CampaignSettings[Math.Min(User.LocalUser.CampaignStage, InitDataManager.instance.CampaignSettings.Count - 1)]; }
		}

		/// <summary>
		/// The player goes to the mission from the base: the main menu's War button, Play campaign in the battle menu, the
		/// mission's button on the campaign map and Attack in its window (HostPlayer presses them as each one shows).
		/// </summary>
		public static void StartCampaignMission(CampaignInitData mission)
		{
			HostPlayer.Mission = mission;
		}

		/// <summary>
		/// The balance test's settings file under Resources.
		/// </summary>
		public const string BalanceTestSettingsPath = "BalanceTests/BalanceTestSettings";

		/// <summary>
		/// A developer starts the balance test from the battle's scene: its runner (BalanceTestSettingsController) with
		/// the settings file (its fights' attack and defence as the game's JSON gives them), whose defences are the
		/// player's, with the player's guardian and arena (which a defence's JSON does not keep), and Play.
		/// </summary>
		public static BalanceTestSettingsController StartBalanceTest()
		{
			BalanceTestSettings settings = ScriptableObject.CreateInstance<BalanceTestSettings>();
			JsonConvert.PopulateObject(Resources.Load<TextAsset>(BalanceTestSettingsPath).text, settings);
			UserDragon guardian = User.LocalUser.DefendSettings.ToPlayerDefendSettings(User.LocalUser).dragon;
			foreach (BalanceFightSettings fight in settings.fights)
			{
				fight.defendSettings.defendSettings.dragon = guardian;
				fight.defendSettings.defendSettings.SetUser(User.LocalUser);
			}
			GameObject root = SceneObjects.Root("BalanceTestSettingsController");
			BalanceTestSettingsController runner = SceneObjects.Add<BalanceTestSettingsController>(root);
			SceneObjects.Wire(root);
			SceneObjects.Activate(root);
			runner.Init(settings);
			runner.Play();
			return runner;
		}

		/// <summary>
		/// One press of the player's: as Unity's input events do, a handler that throws is logged and the next
		/// press still comes.
		/// </summary>
		internal static void Press(Action handler)
		{
			try
			{
				handler();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// A battle runs: the gameplay of an attack has started and has not ended.
		/// </summary>
		public static bool IsBattleRunning
		{
			get
			{
				GameplayManager gameplay = GameplayManager.instance;
				return gameplay != null && gameplay.IsGameStarted && !gameplay.IsGameFinished
					&& GameManager.instance.GameSetup != null && !GameManager.instance.GameSetup.isBuildMode;
			}
		}

		public static bool IsBattleFinished
		{
			get
			{
				GameplayManager gameplay = GameplayManager.instance;
				return gameplay != null && gameplay.IsGameFinished && !gameplay.GameSetup.isBuildMode;
			}
		}
	}
}
