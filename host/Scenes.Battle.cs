// The battle part of the scenes: in the base's GUI the battle menu that the main menu's War button opens (the
// campaign's panel and the multiplayer panel), the campaign map's mission slots, the reward card that the
// campaign's reward lists show, the choose-player menu's opponent card and chest slots and the battle log's panel
// (prefabs of GUIBuild's AssetList) and the scene cleaner GUIBuild leaves with; in the battle's GUI the HUD's star
// places, the victory's PvP panel, asleep until the battle's end, its crowns and show, the AI's decision analytics
// and the battle's build manager (not enabled); the layer of the chest slots that a tap on a base's chests hits.
using System.Collections.Generic;
using Core;
using UIPro;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The mission slots of the campaign map's one part (the last part takes the missions past its slots).
		/// </summary>
		const int CampaignMissionSlots = 5;

		/// <summary>
		/// The crowns a battle can win, as the battle log and the PvP victory panel show them.
		/// </summary>
		const int Crowns = 3;

		/// <summary>
		/// The layer of the chest slots' colliders, which a tap on a base's chests raycasts against.
		/// </summary>
		const string UserChestLayer = "UserChest";

		static partial void BattleParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				roots.Find(r => r.GetComponent<UserChestGameplayManager>() != null).GetComponent<UserChestGameplayManager>().userChestViewMask = LayerMask.GetMask(UserChestLayer);
				return;
			}
			if (scene == "MapDefend")
			{
				BattleBuildGUI(roots.Find(r => r.name == "GUIBuild"));
			}
			else if (scene == "MapAttack")
			{
				BattleGameplayGUI(roots.Find(r => r.GetComponent<GUIGameplayLoader>() != null).GetComponent<GUIGameplayLoader>().gui.GetComponent<GUIGameplay>());
				// The AI's decision analytics, which the battle's entities register with.
				GameObject analytic = SceneObjects.Root("AIAnalytic");
				SceneObjects.Add<AIAnalytic>(analytic).autoInit = true;
				SceneObjects.Wire(analytic);
				roots.Add(analytic);
				// The build manager, not enabled in a battle: a tap on the enemy's chests asks it whether a building is edited.
				GameObject build = SceneObjects.Root("BuildManager");
				SceneObjects.Add<BuildManager>(build);
				SceneObjects.Wire(build);
				roots.Add(build);
			}
			if (scene == "MapDefend" || scene == "MapAttack")
			{
				foreach (UserChestSlot slot in roots.Find(r => r.GetComponent<UserChestBaseView>() != null).GetComponentsInChildren<UserChestSlot>(true))
				{
					slot.collider.layer = LayerMask.NameToLayer(UserChestLayer);
				}
			}
		}

		static void BattleBuildGUI(GameObject gui)
		{
			GUIBuildMainMenuController menus = gui.GetComponent<GUIBuild>().MainMenuController;
			// Leaving the base for a battle, GUIBuild cleans the scene's objects with its scene cleaner.
			SceneObjects.Add<SceneCleaner>(gui);

			// The reward card of the campaign's reward lists, loaded by name from GUIBuild's AssetList.
			GameObject rewardCard = SceneObjects.Child(gui.transform.Find("__prefabs").gameObject, "CampaignMissionRewardCard");
			SceneObjects.Add<GUIBuildCampaignMissionRewardCard>(rewardCard);
			SceneObjects.Wire(rewardCard);
			gui.GetComponent<AssetList>().prefabs.Add(rewardCard);

			// The battle log's panel, one a battle, with a crown for each crown a battle can win.
			GameObject logPanel = SceneObjects.Child(rewardCard.transform.parent.gameObject, "BattleLogPanel");
			GUIBuildBattleLogPanel panel = SceneObjects.Add<GUIBuildBattleLogPanel>(logPanel);
			panel.crowns = new GameObject[Crowns];
			for (int i = 0; i < Crowns; i++)
			{
				panel.crowns[i] = SceneObjects.Child(logPanel, "Crown" + (i + 1));
			}
			SceneObjects.Wire(logPanel);
			gui.GetComponent<AssetList>().prefabs.Add(logPanel);
			ListOf(menus.GetComponentInChildren<GUIBuildBattlelogMenu>(true).battleLogPanelsPLH, logPanel);

			// The choose-player menu's opponent: the card that its defence's and its buildings' lists show, and a slot for
			// each of its chests.
			GameObject previewCard = SceneObjects.Child(rewardCard.transform.parent.gameObject, "ChoosePlayerPreviewCard");
			SceneObjects.Add<GUIBuildChoosePlayerPreviewCard>(previewCard);
			SceneObjects.Wire(previewCard);
			gui.GetComponent<AssetList>().prefabs.Add(previewCard);
			GUIBuildChoosePlayerPlayerPanel opponent = menus.GetComponentInChildren<GUIBuildChoosePlayerMenu>(true).playerInfo;
			ListOf(opponent.defenseCardsListPLH, previewCard);
			ListOf(opponent.buildingsListPLH, previewCard);
			for (int i = 0; i < Core.InitData.ChestInitData.maxChestCount; i++)
			{
				SceneObjects.ChildWith<GUIBuildChoosePlayerPlayerPanelRewardsChest>(opponent.rewardsController.chestsContainer.gameObject, "Chest" + (i + 1));
			}
			SceneObjects.Wire(opponent.rewardsController.chestsContainer.gameObject);

			// The campaign map: one part whose slots hold the mission buttons.
			GUIBuildCampaignMenu campaign = menus.GetComponentInChildren<GUIBuildCampaignMenu>(true);
			ListOf(campaign.missionWindow.missionRewardsPLH, rewardCard);
			GUIBuildCampaignMapPart part = SceneObjects.ChildWith<GUIBuildCampaignMapPart>(campaign.gameObject, "MapPart1");
			campaign.mapParts = new[] { part };
			part.missionButtonDatas = new GUIBuildCampaignMapPart.MissionButtonData[CampaignMissionSlots];
			for (int i = 0; i < CampaignMissionSlots; i++)
			{
				part.missionButtonDatas[i] = new GUIBuildCampaignMapPart.MissionButtonData();
				part.missionButtonDatas[i].buttonContainer = SceneObjects.Child(part.gameObject, "Mission" + (i + 1)).GetComponent<RectTransform>();
			}
			SceneObjects.Wire(part.gameObject);

			// The battle menu with its two panels.
			GameObject battle = SceneObjects.Child(menus.gameObject, "BattleMenu");
			GUIBuildBattleMenu battleMenu = SceneObjects.Add<GUIBuildBattleMenu>(battle);
			battleMenu.MenuType = GUIBuildViewModelType.BattleMenu;
			battleMenu.campaignInfo = SceneObjects.ChildWith<GUIBuildBattleMenuCampaignInfo>(battle, "CampaignInfo");
			battleMenu.multiplayerInfo = SceneObjects.ChildWith<GUIBuildBattleMenuMultiplayerInfo>(battle, "MultiplayerInfo");
			SceneObjects.Wire(battle);
			ListOf(battleMenu.campaignInfo.missionRewardsPLH, rewardCard);
		}

		static void BattleGameplayGUI(GUIGameplay gui)
		{
			// The HUD's progress bar: a place for each star (crown) won, where the won one flies to.
			gui.HUD.estimatedStars = new GameObject[Crowns];
			for (int i = 0; i < Crowns; i++)
			{
				gui.HUD.estimatedStars[i] = SceneObjects.ChildWith<ProImage>(gui.HUD.gameObject, "EstimatedStar" + (i + 1)).gameObject;
			}
			// The victory's PvP panel wakes when the battle's end shows it (its chest claim buttons read the enemy's base
			// then); its crowns, and its show: the trophies, then the shield, after which the enemy's chests can be tapped.
			GUIGameplayVictoryPvp pvp = gui.victoryPanel.pvpPanel;
			pvp.gameObject.SetActive(false);
			pvp.crownsFull = new GameObject[Crowns];
			pvp.crownsEmpty = new GameObject[Crowns];
			for (int i = 0; i < Crowns; i++)
			{
				pvp.crownsFull[i] = SceneObjects.Child(pvp.gameObject, "CrownFull" + (i + 1));
				pvp.crownsEmpty[i] = SceneObjects.Child(pvp.gameObject, "CrownEmpty" + (i + 1));
			}
			pvp.Animator.runtimeAnimatorController = Animations(Clip("Show", 1f, Event("OnShowTrophies", 0.5f), Event("OnShieldShow", 1f)));
		}

		/// <summary>
		/// A list of the base's GUI shows copies of this prefab of GUIBuild's AssetList.
		/// </summary>
		static void ListOf(ProListHelper list, GameObject prefab)
		{
			list.scene = Assets.Scripts.Utilities.Tutorial2.SceneName.Build;
			list.prefabName = prefab.name;
		}
	}
}
