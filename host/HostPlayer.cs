// The player's hands in a campaign battle, as the program's start stands in for them: every couple of seconds the first card of
// the hand that can be played is tapped and, when it asks for a target, the battlefield is tapped in front of the
// attacker; once the campaign's victory panel shows, its claim button is pressed and the opened chest is tapped on
// until it closes, and the summary of what it gave is tapped away. In the tutorial the tutor points at the claim of a
// battle won outright. Only presses and taps: what they do is the game's.
using System;
using Core;
using Core.Enums;
using Core.InitData;
using UnityEngine;

namespace Host
{
	public sealed class HostPlayer
	{
		const float PressInterval = 2f;
		const float ChestTapInterval = 0.5f;
		// How far in front of the attacker's spawn point, toward the defender, a card is aimed.
		const float AimDistance = 4f;

		float nextPress;
		int tapStep;
		bool claimed;
		SkillInputController watched;

		/// <summary>
		/// The campaign mission that the player is choosing in the campaign menu, until its Attack is pressed.
		/// </summary>
		public static CampaignInitData Mission;

		/// <summary>
		/// The presses and taps the tutorial asks for.
		/// </summary>
		public readonly TutorialPlayer Tutorial = new TutorialPlayer();

		/// <summary>
		/// The cards cast in the battles so far.
		/// </summary>
		public int CardsPlayed { get; private set; }

		/// <summary>
		/// What the player does before the next frame.
		/// </summary>
		public void Step()
		{
			if (Tutorial.Step())
			{
				return;
			}
			if (tapStep > 0)
			{
				Tap();
				return;
			}
			if (Time.time < nextPress)
			{
				return;
			}
			if (Mission != null)
			{
				ChooseMission();
				return;
			}

			GUIGameplay gui = GUIGameplay.instance;
			if (GameStart.IsBattleRunning && GameManager.instance.GameSetup.enemyMode == EnemyMode.Campaign && gui != null && gui.HUD != null && !Tutorial.IsShowingCards)
			{
				nextPress = Time.time + PressInterval;
				WatchCasts();
				if (!SkillInputController.IsCapturing)
				{
					GUIGameplayHUDSkill card = gui.HUD.HUDSkills.handSkillCards.Find(c => c.skill != null && c.Enabled);
					if (card == null) return;
					Press(card.SkillButtonOnClick);
				}
				if (SkillInputController.IsCapturing) tapStep = 1;
			}
			else if (gui != null && gui.victoryPanel.campaignPanel.IsVisible && !claimed && (!Tutorial.IsRunning || GameplayManager.instance.FinalDestructionProgress < 1f))
			{
				claimed = true;
				Console.WriteLine("host: claiming the victory");
				Press(gui.victoryPanel.campaignPanel.OnClaimButtonClick);
			}
			else if (claimed && GUICommon.instance.chestOpeningSummary.IsVisible)
			{
				nextPress = Time.time + ChestTapInterval;
				Press(GUICommon.instance.chestOpeningSummary.OnScreenClicked);
			}
			else if (claimed && ChestAndHeroHall.instance != null && ChestAndHeroHall.instance.chestGroup.chest.IsVisible)
			{
				nextPress = Time.time + ChestTapInterval;
				Press(ChestAndHeroHall.instance.chestGroup.OnScreenClicked);
			}
			if (GameStart.IsAtBaseView) claimed = false;
		}

		// The way to the mission from the base: War, Play campaign, the mission's button once the map shows it, Attack.
		void ChooseMission()
		{
			GUIBuild gui = GUIBuild.instance;
			if (gui == null || !GameStart.IsAtBaseView)
			{
				return;
			}
			nextPress = Time.time + PressInterval;
			GUIBuildCampaignMenu campaign = gui.Campaign;
			GUIBuildBattleMenu battleMenu = (GUIBuildBattleMenu)gui.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];
			GUIBuildCampaignMission button = campaign.MissionButtonsList.Find(b => b.initData == Mission);
			if (campaign.missionWindow.IsVisible && campaign.missionWindow.IsAvailable)
			{
				Mission = null;
				Press(campaign.missionWindow.OnAttackClick);
			}
			else if (campaign.IsVisible && button != null)
			{
				Press(button.OnClick);
			}
			else if (battleMenu.IsVisible)
			{
				Press(battleMenu.campaignInfo.OnPlayCampaignClick);
			}
			else if (!campaign.IsVisible)
			{
				Press(gui.MainMenu.WarButtonOnClick);
			}
		}

		// The finger goes down on the battlefield for a frame, then up.
		void Tap()
		{
			GameplayManager gameplay = GameplayManager.instance;
			if (tapStep == 1 && gameplay != null && CameraController.instance != null)
			{
				Vector3 west = gameplay.westSpawnPoint.position;
				Vector3 aim = west + (gameplay.eastSpawnPoint.position - west).normalized * AimDistance;
				StandIn.MousePosition = CameraController.instance.Cam.WorldToScreenPoint(aim);
				StandIn.MouseButton = true;
				tapStep = 2;
				return;
			}
			StandIn.MouseButton = false;
			tapStep = 0;
		}

		void WatchCasts()
		{
			SkillInputController input = SkillInputController.instance;
			if (input == null || input == watched) return;
			watched = input;
			input.onSkillCast += (skill, position) =>
			{
				CardsPlayed++;
				Console.WriteLine("host: played " + skill.SkillCodeName + " at " + position);
			};
		}

		static void Press(Action handler)
		{
			GameStart.Press(handler);
		}
	}
}
