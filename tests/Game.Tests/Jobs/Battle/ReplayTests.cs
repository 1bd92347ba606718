// J19 the battle log's replay: a PvP battle is recorded and uploaded, then its replay is downloaded from where the game
// downloads replays (the stand-in's file server keeps uploads where the game's URL table says replays are served),
// deserialised and played back in its own gameplay, on a logged-in game at the base.
using System;
using Core;
using Core.Enums;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class ReplayTests : IDisposable
	{
		const int BattleFrames = 30 * 60;

		JobSession session;

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// A PvP attack, ended after a second; its replay is uploaded and registered. The name it
		/// was registered under.
		/// </summary>
		string RecordABattle()
		{
			session = new JobSession();
			StandIn.UploadTargets[URLMappings.UploadReplayScriptURL] = FileDownloader.GetUrlByFileCategory(WWWFileCategory.Replay);
			PvpBattle.Attack(session);
			session.Wait(1f);
			GameplayManager.instance.FinishGame();
			session.Frames(10);
			string fileName = session.Sent("SaveReplay").Attributes.GetString("replayFileName");
			session.Dispose();
			return fileName;
		}

		[Fact]
		public void ARecordedBattleIsDownloadedFromTheBattleLogAndPlayedBack()
		{
			string fileName = RecordABattle();
			session = new JobSession();

			GUIBuildBattleLogPanel panel = session.Add<GUIBuildBattleLogPanel>();
			panel.Initialize(new DBReplayData { battleId = fileName.Replace(".rep", ""), replayFileName = fileName, attackerId = User.LocalUser.UserId, defenderId = "v1" });
			panel.OnReplayClick();
			Assert.True(session.Start.RunUntil(() => GameplayManager.instance != null && GameplayManager.instance.Playbacker != null
				&& GameplayManager.instance.IsGameStarted, BattleFrames), "no playback, state " + GameStart.CurrentState);

			GameplayManager playback = GameplayManager.instance;
			Assert.True(GameplayManager.IsInReplay);
			Assert.True(GameManager.instance.GameSetup.isInPlaybackMode);
			Assert.Equal(EnemyMode.PvP, playback.GameSetup.enemyMode);
		}
	}
}
