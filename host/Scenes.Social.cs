// The social part of the scenes: in "Main" the chat manager's limits; in "GUICommon" the context panel that a clan
// member's or a ranking entry's panel opens; in the base's GUI the clan menu's submenus, tabs and location selector,
// the chat's tabs, the friends menu's tabs, the ranking menu's tabs, and the prefabs these lists and panels load by name
// from the GUI's AssetList. All bare: the scripts and the children the code reads, no art.
using System;
using System.Collections.Generic;
using Core.Enums;
using UIPro;
using UnityEngine;
using SceneName = Assets.Scripts.Utilities.Tutorial2.SceneName;

namespace Host
{
	public static partial class Scenes
	{
		static partial void SocialParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				SocialScene.Main(roots);
			}
			else if (scene == GUICommonScene)
			{
				SocialScene.Common(roots);
			}
			else if (scene == "MapDefend")
			{
				SocialScene.Build(roots);
			}
		}

		static class SocialScene
		{
			/// <summary>
			/// The chat history asked for on a channel's load, and the messages a channel keeps.
			/// </summary>
			const int ChatHistoryMessages = 50;
			const int ChatMessagesLimit = 50;

			static readonly Dictionary<ClanMenuType, Type> clanMenus = new Dictionary<ClanMenuType, Type>
			{
				{ ClanMenuType.PlayerProfile, typeof(GUIBuildClanMenuPlayerProfileMenu) },
				{ ClanMenuType.CreateEditClan, typeof(GUIBuildClanMenuCreateEditClanMenu) },
				{ ClanMenuType.ClanSearch, typeof(GUIBuildClansSearchClanPanel) },
				{ ClanMenuType.ClanInvites, typeof(GUIBuildClanMenuInvitationsMenu) },
				{ ClanMenuType.ClanInfo, typeof(GUIBuildClanMenuClanInfoMenu) },
				{ ClanMenuType.NoClanChooseAction, typeof(GUIBuildClanMenuNoClanChooseActionMenu) },
				{ ClanMenuType.ClanJoinRequests, typeof(GUIBuildClanMenuJoinRequestsMenu) },
			};

			static readonly Dictionary<RankingMenuTabType, Type> rankingTabs = new Dictionary<RankingMenuTabType, Type>
			{
				{ RankingMenuTabType.Players, typeof(GUIBuildRankingMenuPlayersTab) },
				{ RankingMenuTabType.League, typeof(GUIBuildRankingMenuLeagueTab) },
				{ RankingMenuTabType.Clans, typeof(GUIBuildRankingMenuClansTab) },
			};

			public static void Main(List<GameObject> roots)
			{
				InGameChatManager chat = Find<InGameChatManager>(roots);
				SceneObjects.Set(chat, "historyMessagesCount", ChatHistoryMessages);
				SceneObjects.Set(chat, "messagesLimit", ChatMessagesLimit);
			}

			public static void Common(List<GameObject> roots)
			{
				GUICommon common = Find<GUICommon>(roots);
				GameObject panel = SceneObjects.Child(common.canvas.gameObject, "ContextPanel");
				GUIContextPanel contextPanel = SceneObjects.Add<GUIContextPanel>(panel);
				contextPanel.buttonsPLH = SceneObjects.ChildWith<ProListHelper>(panel, "Buttons");
				SceneObjects.Add<ProContentSizeFitter>(contextPanel.buttonsPLH.gameObject);
				SceneObjects.Wire(panel);
				ListOf(contextPanel.buttonsPLH, SceneName.Common, Template<GUIContextPanelButtonPanel>(common.gameObject, "ContextPanelButton"), AssetType.ContextPanelButtonPrefab);
			}

			public static void Build(List<GameObject> roots)
			{
				GUIBuild guiBuild = Find<GUIBuild>(roots);
				GameObject gui = guiBuild.gameObject;
				GUIBuildMainMenuController menus = guiBuild.MainMenuController;

				// The clan menu: its submenus under its menu controller, its three tabs (my profile, my clan, clans), the
				// location selector's entries and the panels of its lists. The code hides the submenus and opens the next
				// one in the same step, so a submenu has no hide animation, and the controller opens no start menu.
				GUIBuildClanMenu clanMenu = menus.GetComponentInChildren<GUIBuildClanMenu>(true);
				ProMenuController clanMenuController = clanMenu.clanMenuController;
				UnityEngine.Object.DestroyImmediate(clanMenuController.StartMenu.gameObject);
				clanMenuController.StartMenu = null;
				clanMenuController.ShowStartMenuOnStart = false;
				clanMenuController.ShowStartMenuOnHideAll = false;
				foreach (KeyValuePair<ClanMenuType, Type> menu in clanMenus)
				{
					GameObject child = SceneObjects.Child(clanMenuController.gameObject, menu.Value.Name);
					((GUIBuildClanMenuViewModel)SceneObjects.Add(child, menu.Value)).menuType = menu.Key;
					UnityEngine.Object.DestroyImmediate(child.GetComponent<Animator>());
					SceneObjects.Wire(child);
				}
				TabButtons(clanMenu.tabsGroup, "MyProfile", "MyClan", "Clans");
				// A location entry is pressed where it is.
				Template<GUIClanLocation>(gui, "ClanLocation", typeof(InteractableElement));
				GUIBuildClanMenuClanInfoMenu info = clanMenu.GetComponentInChildren<GUIBuildClanMenuClanInfoMenu>(true);
				ListOf(info.memebersListPLH, SceneName.Build, Template<GUIBuildClanMemberPanel>(gui, "ClanMemberPanel"), AssetType.ClanMemberPanelPrefab);
				GUIBuildClansSearchClanPanel search = clanMenu.GetComponentInChildren<GUIBuildClansSearchClanPanel>(true);
				ListOf(search.GetComponentInChildren<ProListHelper>(true), SceneName.Build, Template<GUIBuildClanPanel>(gui, "ClanPanel"), AssetType.ClanPanel);
				GUIBuildClanMenuInvitationsMenu invites = clanMenu.GetComponentInChildren<GUIBuildClanMenuInvitationsMenu>(true);
				ListOf(invites.invitesListPLH, SceneName.Build, Template<GUIBuildClanInvitesPanelInvitePanel>(gui, "ClanInvitePanel"), AssetType.ClanInvitePanelPrefab);
				GUIBuildClanMenuJoinRequestsMenu joinRequests = clanMenu.GetComponentInChildren<GUIBuildClanMenuJoinRequestsMenu>(true);
				ListOf(joinRequests.joinRequestsListPH, SceneName.Build, Template<GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel>(gui, "ClanJoinRequestPanel"), AssetType.ClanJoinRequestPanel);

				// The chat's two tabs (region, clan) on the chat itself, and its message panel with the modules of a card
				// request and of a join request.
				TabButtons(SceneObjects.Add<StatesGroupProButton>(guiBuild.inGameChat.gameObject), "Global", "Clan");
				Template<GUIMessagePanel>(gui, "ChatMessagePanel");
				Template<GUIMessageContentDataHelpRequest>(gui, "HelpRequestModule");
				Template<GUIMessageContentDataClanRequest>(gui, "ClanRequestModule");

				// The friends menu's two tabs (playing friends, friends to invite) on the menu, and a friend's panel.
				TabButtons(menus.GetComponentInChildren<GUIBuildFriendsMenu>(true).GetComponent<StatesGroupProButton>(), "PlayingFriends", "InviteFriends");
				Template<GUIFriendDataPanel>(gui, "FriendDataContainer");

				// The ranking menu's tabs, children of its tabs controller, which selects them with the menu's tab buttons.
				GUIBuildRankingMenu ranking = menus.GetComponentInChildren<GUIBuildRankingMenu>(true);
				TabButtons(ranking.tabsGroup, "Players", "League", "Clans");
				UnityEngine.Object.DestroyImmediate(ranking.tabsController.statesGroupProButton.gameObject);
				ranking.tabsController.statesGroupProButton = ranking.tabsGroup;
				foreach (KeyValuePair<RankingMenuTabType, Type> tab in rankingTabs)
				{
					GameObject child = SceneObjects.Child(ranking.tabsController.gameObject, tab.Value.Name);
					((RankingTabViewModel)SceneObjects.Add(child, tab.Value)).tabType = tab.Key;
					SceneObjects.Wire(child);
				}
				GUIBuildRankingMenuPlayersTab players = ranking.GetComponentInChildren<GUIBuildRankingMenuPlayersTab>(true);
				ListOf(players.playersListPH, SceneName.Build, Template<GUIBuildRankingPanel>(gui, "RankingPanel"), AssetType.PlayerRankingPanel);
				GUIBuildRankingMenuClansTab clans = ranking.GetComponentInChildren<GUIBuildRankingMenuClansTab>(true);
				ListOf(clans.clansListPH, SceneName.Build, Template<GUIBuildRankingMenuClanPanel>(gui, "RankingClanPanel"), AssetType.ClanPanel);
			}

			static T Find<T>(List<GameObject> roots) where T : Component
			{
				foreach (GameObject root in roots)
				{
					T found = root.GetComponentInChildren<T>(true);
					if (found != null) return found;
				}
				throw new InvalidOperationException(typeof(T).Name + " is not in the scene");
			}

			/// <summary>
			/// A tab group's buttons, one child each.
			/// </summary>
			static void TabButtons(StatesGroupProButton group, params string[] names)
			{
				foreach (StatesHelperProButton old in group.buttons ?? new StatesHelperProButton[0])
				{
					UnityEngine.Object.DestroyImmediate(old.gameObject);
				}
				group.buttons = new StatesHelperProButton[names.Length];
				for (int i = 0; i < names.Length; i++)
				{
					group.buttons[i] = SceneObjects.ChildWith<StatesHelperProButton>(group.gameObject, names[i] + "Button");
					SceneObjects.Wire(group.buttons[i].gameObject);
				}
			}

			/// <summary>
			/// A prefab of the GUI's AssetList, found by its name: a template with its script under the GUI's inactive
			/// prefab holder.
			/// </summary>
			static GameObject Template<T>(GameObject gui, string name, params Type[] others) where T : Component
			{
				Transform holder = gui.transform.Find("__prefabs");
				if (holder == null)
				{
					GameObject made = SceneObjects.Child(gui, "__prefabs");
					made.SetActive(false);
					holder = made.transform;
				}
				GameObject template = SceneObjects.Child(holder.gameObject, name);
				SceneObjects.Add<T>(template);
				foreach (Type other in others)
				{
					SceneObjects.Add(template, other);
				}
				SceneObjects.Wire(template);
				gui.GetComponent<AssetList>().prefabs.Add(template);
				return template;
			}

			/// <summary>
			/// A list's panel template: the scene whose AssetList holds it, and its name.
			/// </summary>
			static void ListOf(ProListHelper list, SceneName scene, GameObject template, AssetType type)
			{
				list.scene = scene;
				list.prefabName = template.name;
				list.assetType = type;
			}
		}
	}
}
