// Settings: the base's settings menu (GUIBuildSettingsMenu with its MobileSettingsPanel), opened from the main
// menu's settings button. Music, sound and language (one whose texts ship, which the next start downloads) apply at
// once; the quality is staged until the player saves on leaving; a server switch unregisters push notifications and
// restarts the game on the new server.
using System;
using Foundation;
using Game.Tests.Jobs.Account;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	/// <summary>
	/// After reaching the base and opening the settings menu, each test drives the settings panel
	/// through its own handlers, then leaves through menu.Exit, which brings up the save-settings
	/// popup that LeaveAnswering accepts or cancels. The tests then check the results in
	/// GameSettings, QualityManager, PlayerPrefsManager and the localization service. For the
	/// server-switch test, they also check that a new BackendServices instance appears.
	/// OpenSettings sets menu and panel, so every test calls it first. The language read at
	/// construction is restored in Dispose.
	/// </summary>
	[Collection("Unity stand-in")]
	public class SettingsTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();
		/// <summary>
		/// Read when the test class is constructed, before any test changes the language, so
		/// Dispose can put back the language the run started with.
		/// </summary>
		readonly LanguageInfo language = LocalizationService.Instance.Language;
		GUIBuildSettingsMenu menu;
		MobileSettingsPanel panel;

		/// <summary>
		/// The lookups pass true so Unity also finds the main menu, settings menu and panel while
		/// their objects are inactive.
		/// </summary>
		void OpenSettings()
		{
			game.ToBase();
			GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildMainMenu>(true).OnSettingsButtonClick();
			menu = GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildSettingsMenu>(true);
			panel = menu.GetComponentInChildren<MobileSettingsPanel>(true);
			Assert.True(panel.IsVisible);
		}

		/// <summary>
		/// Lo gives Hi and any other value gives Lo, so the result always differs from the current
		/// quality and a change is really staged.
		/// </summary>
		static Quality Other(Quality quality)
		{
			return quality == Quality.Lo ? Quality.Hi : Quality.Lo;
		}

		/// <summary>
		/// The popup's case is asserted before answering, so the click goes to the save-settings
		/// question. The two frames let the accepted or cancelled answer take effect.
		/// </summary>
		void LeaveAnswering(bool save)
		{
			menu.Exit();
			Assert.Equal(PopupCase.SaveSettings, PopupWindow.instance.CurrentPopupMessage.popupCase);
			if (save)
			{
				PopupWindow.instance.genericPopup.OnAcceptClick();
			}
			else
			{
				PopupWindow.instance.genericPopup.OnCancelClick();
			}
			game.Frames(2);
		}

		[Fact]
		public void ChangedSettingsAreKept()
		{
			OpenSettings();
			Quality chosen = Other(QualityManager.instance.GameQuality);

			panel.OnMusicToggleChanged();
			panel.OnSFXToggleChanged();
			panel.OnQualitySliderValueChanged((int)chosen);
			LeaveAnswering(true);

			Assert.True(GameSettings.instance.IsMusicMuted);
			Assert.Equal(1, PlayerPrefsManager.GetInt("settingsMusicMuted"));
			Assert.True(GameSettings.instance.IsSfxMuted);
			Assert.Equal(chosen, QualityManager.instance.GameQuality);
			Assert.Equal((int)chosen, PlayerPrefsManager.GetInt("forcedQuality"));
		}

		[Fact]
		public void TheLanguageChosenHasItsTextsAndTheNextStartInItReachesTheBase()
		{
			OpenSettings();

			panel.OnLanguageButtonClick();
			string chosen = panel.CurrentLanguageText;
			Assert.Equal(chosen, LocalizationService.Instance.Language.Name);

			// A new GameStart on the same data folder stands for the program's next start, which
			// has to reach the base in the chosen language.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, BaseViewGame.FrameLimit), "the base was not reached in " + chosen);
			Assert.Equal(chosen, LocalizationService.Instance.Language.Name);
		}

		[Fact]
		public void AQualityNotSavedIsUndone()
		{
			OpenSettings();
			Quality before = QualityManager.instance.GameQuality;

			panel.OnQualitySliderValueChanged((int)Other(before));
			// Cancelling must both restore the quality and leave the panel's slider value at the
			// old quality, without ever writing the forcedQuality key.
			LeaveAnswering(false);

			Assert.Equal(before, QualityManager.instance.GameQuality);
			Assert.Equal((int)before, (int)panel.QualityValue);
			Assert.False(PlayerPrefsManager.HasKey("forcedQuality"));
		}

		[Fact]
		public void ASwitchedServerUnregistersPushAndRestartsTheGame()
		{
			OpenSettings();
			string server = PlayerPrefsManager.instance.GetForcedServerCode();
			BackendServices before = BackendServices.instance;

			// This only stages the next server. Accepting the save popup then raises a second,
			// ChangeServer popup, which needs its own accept before the restart begins.
			panel.GetNextServerName();
			LeaveAnswering(true);
			Assert.Equal(PopupCase.ChangeServer, PopupWindow.instance.CurrentPopupMessage.popupCase);
			PopupWindow.instance.genericPopup.OnAcceptClick();
			// The restart is detected by BackendServices.instance being replaced with a new object
			// within 300 frames.
			Assert.True(game.RunUntil(() => BackendServices.instance != before, 300), "no restart");

			Assert.Single(BaseViewGame.Sent("UnregisterPush"));
			Assert.NotEqual(server, PlayerPrefsManager.instance.GetForcedServerCode());
			Assert.True(game.RunUntil(() => GameStart.IsAtBaseView), "the base was not reached again");
			Assert.Equal(PlayerPrefsManager.instance.GetForcedServerCode(), GameWebConfig.instance.Data.serverCode);
		}

		public void Dispose()
		{
			// The localization service keeps its language across the stand-in's resets.
			LocalizationService.Instance.Language = language;
			game.Dispose();
		}
	}
}
