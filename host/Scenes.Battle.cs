// The battle part of the scenes: in the base's GUI the battle menu that the main menu's War button opens (the
// campaign's panel and the multiplayer panel), the campaign map's mission slots, the reward card that the
// campaign's reward lists show (a prefab of GUIBuild's AssetList) and the scene cleaner GUIBuild leaves with.
using System.Collections.Generic;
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

		static partial void BattleParts(string scene, List<GameObject> roots)
		{
			if (scene == "MapDefend")
			{
				BattleBuildGUI(roots.Find(r => r.name == "GUIBuild"));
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

			// The campaign map: one part whose slots hold the mission buttons.
			GUIBuildCampaignMenu campaign = menus.GetComponentInChildren<GUIBuildCampaignMenu>(true);
			RewardList(campaign.missionWindow.missionRewardsPLH, rewardCard);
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
			RewardList(battleMenu.campaignInfo.missionRewardsPLH, rewardCard);
		}

		static void RewardList(ProListHelper list, GameObject card)
		{
			list.scene = Assets.Scripts.Utilities.Tutorial2.SceneName.Build;
			list.prefabName = card.name;
		}
	}
}
