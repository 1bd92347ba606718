// The program's start: does what Unity's first scene would do, and no more. It runs until the player's base is shown;
// with "campaign" it then plays the first campaign mission (the host plays the attacker's cards), and stops back
// at the base. The game's own log lines are printed as they come.
// With "demo" the build is a demo build (VersionInfo's stage DEMO): the backend is off and an offline user plays.
// With "balance" the balance test runs its fights from the base and writes their CSV to BalanceTest.csv in the data
// folder.
//   dotnet run --project host [-- [campaign] [demo] [balance] [--data <folder>] [--frames <limit>]]
using System;
using System.IO;
using Core;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool campaign = false;
			bool demo = false;
			bool balance = false;
			string dataFolder = GameStart.DefaultDataFolder;
			int frameLimit = 30 * 60 * 15;

			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "campaign") campaign = true;
				else if (args[i] == "demo") demo = true;
				else if (args[i] == "balance") balance = true;
				else if (args[i] == "--data" && i + 1 < args.Length) dataFolder = args[++i];
				else if (args[i] == "--frames" && i + 1 < args.Length) frameLimit = int.Parse(args[++i]);
				else
				{
					Console.Error.WriteLine("usage: Host [campaign] [demo] [balance] [--data <folder>] [--frames <limit>]");
					return 2;
				}
			}

			Console.WriteLine("host: data folder " + dataFolder);
			GameStart start = new GameStart(dataFolder);
			if (demo)
			{
				VersionManager.VersionInfo.buildStage = Stage.DEMO;
			}
			start.Launch();

			// A new player plays the tutorial first: its stages end at the base.
			if (!start.RunUntil(() => GameStart.IsAtBaseView && !start.Player.Tutorial.IsRunning, frameLimit))
			{
				return Stopped(start, "the base view was not reached");
			}
			Console.WriteLine("host: base view reached after " + start.Frames + " frames (" + Time.realtimeSinceStartup.ToString("0.0") + " s), user " + User.LocalUser.UserId);
			if (balance)
			{
				return BalanceTest(start, dataFolder, frameLimit);
			}
			if (!campaign)
			{
				return 0;
			}

			Console.WriteLine("host: starting campaign mission " + GameStart.NextCampaignMission.levelCodeName);
			GameStart.StartCampaignMission(GameStart.NextCampaignMission);
			if (!start.RunUntil(() => GameStart.IsBattleFinished, frameLimit))
			{
				return Stopped(start, "the battle did not end");
			}
			GameplayManager gameplay = GameplayManager.instance;
			float destruction = gameplay.FinalDestructionProgress;
			Console.WriteLine("host: battle ended after " + gameplay.FinalBattleTime.ToString("0.0") + " s: stars "
				+ GameplayManager.CalcStarsForDestructionProgress(destruction) + ", destruction " + (destruction * 100f).ToString("0") + "%");

			if (!start.RunUntil(() => GameStart.IsAtBaseView, frameLimit))
			{
				return Stopped(start, "the menu was not reached after the battle");
			}
			Console.WriteLine("host: back at the base after " + start.Frames + " frames");
			return 0;
		}

		static int BalanceTest(GameStart start, string dataFolder, int frameLimit)
		{
			Console.WriteLine("host: starting the balance test");
			BalanceTestSettingsController runner = GameStart.StartBalanceTest();
			if (!start.RunUntil(() => runner.Progress == 1f, frameLimit))
			{
				return Stopped(start, "the balance test did not end");
			}
			string csv = Path.Combine(dataFolder, "BalanceTest.csv");
			File.WriteAllText(csv, runner.BattleLogsToCSVFormat);
			Console.WriteLine("host: balance test over after " + runner.battleLogs.Count + " fights, winners "
				+ string.Join(", ", runner.battleLogs.ConvertAll(log => log.winnerTeam.ToString())) + "; CSV written to " + csv);
			return 0;
		}

		static int Stopped(GameStart start, string what)
		{
			Console.WriteLine("host: stopped after " + start.Frames + " frames: " + what + " (state " + GameStart.CurrentState + ")");
			return 1;
		}
	}
}
