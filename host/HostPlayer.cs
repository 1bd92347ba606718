// The player's hands, as the program's start stands in for them: from the base the way to a campaign mission or to a
// PvP opponent (the menus' buttons as each shows); in the battle the player went to (or the tutorial's), every
// couple of seconds the first card of the hand that can be played is tapped and, when it asks for a target, the
// defender's standing building nearest to the hero is tapped (for a unit card, no farther from the hero than the summon
// range the game shows around him); once the campaign's victory panel shows, its claim button is
// pressed and the opened chest is tapped on until it closes, then its summary; after a PvP battle an enemy's chest
// is tapped twice (chosen, then taken) when it can be, else Return is pressed; then the player is back at the base.
// In the tutorial the tutor points at the claim of a battle won outright. Only presses and taps: what they do is the
// game's.
using System;
using Core;
using Core.InGameModels;
using Core.InitData;
using UnityEngine;

namespace Host
{
	public sealed class HostPlayer
	{
		const float PressInterval = 2f;
		const float ChestTapInterval = 0.5f;

		float nextPress;
		int tapStep;
		Vector3 tapAt;
		bool claimed;
		// In the battle the player went to (its Attack pressed, or the tutorial's), until back at the base after it.
		bool fighting;
		bool leftBase;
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
		/// The player is on the way to a PvP opponent, until the choose-player menu's Attack is pressed.
		/// </summary>
		public static bool Pvp;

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
			if (Pvp)
			{
				ChooseOpponent();
				return;
			}
			// The tutorial's battle is the player's too.
			fighting |= Tutorial.IsRunning && GameStart.IsBattleRunning;
			if (!fighting)
			{
				return;
			}
			if (!GameStart.IsAtBaseView)
			{
				leftBase = true;
			}
			else if (leftBase)
			{
				fighting = leftBase = claimed = false;
				return;
			}

			GUIGameplay gui = GUIGameplay.instance;
			if (GameStart.IsBattleRunning && gui != null && gui.HUD != null && !Tutorial.IsShowingCards)
			{
				nextPress = Time.time + PressInterval;
				WatchCasts();
				if (!SkillInputController.IsCapturing)
				{
					GUIGameplayHUDSkill card = gui.HUD.HUDSkills.handSkillCards.Find(c => c.skill != null && c.Enabled);
					if (card == null) return;
					Press(card.SkillButtonOnClick);
				}
				if (SkillInputController.IsCapturing)
				{
					TapAt(Aim());
				}
			}
			else if (gui != null && gui.victoryPanel.campaignPanel.IsVisible && !claimed && (!Tutorial.IsRunning || GameplayManager.instance.FinalDestructionProgress < 1f))
			{
				claimed = true;
				DranoVia.Framework.MenuUI.GUIGameplayVictoryCampaignParameters reward = gui.victoryPanel.VictoryCampaignParameters;
				Console.WriteLine("host: claiming the victory: " + reward.Stars + " stars, " + reward.GoldAmountToDisplay + " gold, " + reward.ExpAmountToDisplay
					+ " exp, " + reward.CardsToDisplay.Count + " cards");
				Press(gui.victoryPanel.campaignPanel.OnClaimButtonClick);
			}
			else if (gui != null && gui.victoryPanel.IsVisible && gui.victoryPanel.pvpPanel.IsVisible)
			{
				StealOrReturn(gui.victoryPanel.pvpPanel);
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
				fighting = true;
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

		// The way to a PvP opponent from the base: War, Multiplayer once it can be pressed, then Attack once the
		// opponent's lock has been answered (the throbber that waits for it is gone).
		void ChooseOpponent()
		{
			GUIBuild gui = GUIBuild.instance;
			if (gui == null || !GameStart.IsAtBaseView)
			{
				return;
			}
			nextPress = Time.time + PressInterval;
			GUIBuildChoosePlayerMenu choose = gui.ChoosePlayer;
			GUIBuildBattleMenu battleMenu = (GUIBuildBattleMenu)gui.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];
			if (choose.IsVisible)
			{
				if (choose.IsAttackButtonEnabled && !LoadingThrobber.instance.IsVisible)
				{
					Pvp = false;
					fighting = true;
					Press(choose.OnAttackClicked);
				}
			}
			else if (battleMenu.IsVisible)
			{
				if (battleMenu.multiplayerInfo.multiplayerButton.interactable)
				{
					Press(battleMenu.multiplayerInfo.OnFightIndCampaignButtonClick);
				}
			}
			else
			{
				Press(gui.MainMenu.WarButtonOnClick);
			}
		}

		// After a PvP battle: the first chest of the enemy's base that is not protected is tapped (the first tap chooses
		// it, the next takes it) once chests can be tapped, else Return is pressed when it shows.
		void StealOrReturn(GUIGameplayVictoryPvp pvp)
		{
			nextPress = Time.time + ChestTapInterval;
			UserChestGameplayManager chests = UserChestGameplayManager.instance;
			UserChestView chest = chests.EnabledChestClick ? chests.CurrentBaseView.Chests.Find(c => !c.IsBeingProtected) : null;
			if (chest != null)
			{
				Console.WriteLine("host: tapping the enemy's chest in slot " + chest.SlotIndex);
				TapAt(chest.UserChestSlot.collider.transform.position);
			}
			else if (pvp.returnButton.activeSelf)
			{
				Console.WriteLine("host: returning from the battle");
				Press(pvp.OnReturnClick);
			}
		}

		// Where the card is aimed: at the defender's standing building nearest to the hero (at the hero when none stands);
		// a unit card no farther from the hero than the summon range the game draws around him while it is placed.
		static Vector3 Aim()
		{
			Vector3 hero = Player.LocalPlayer.Hero.Position;
			Entity nearest = null;
			foreach (Entity entity in GameplayManager.instance.PlayerDefender.Entities)
			{
				if (entity.IsBuilding && !entity.IsObstacle && !entity.IsTrap && entity.IsAlive
					&& (nearest == null || (entity.Position - hero).sqrMagnitude < (nearest.Position - hero).sqrMagnitude))
				{
					nearest = entity;
				}
			}
			Vector3 at = nearest != null ? nearest.Position : hero;
			GameObject range = GameObject.Find("SummonRangeMarker");
			if (range != null)
			{
				at = hero + Vector3.ClampMagnitude(at - hero, range.GetComponent<Renderer>().material.GetFloat("_Radius"));
			}
			return at;
		}

		void TapAt(Vector3 world)
		{
			tapAt = world;
			tapStep = 1;
		}

		// The finger goes down on the world point for a frame, then up.
		void Tap()
		{
			if (tapStep == 1 && CameraController.instance != null)
			{
				StandIn.MousePosition = CameraController.instance.Cam.WorldToScreenPoint(tapAt);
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
