// The account part's scene objects: the network timings' and customer support's managers and the notification
// platform in Main; the player HUD's bars and the name popup's input; in the base's GUI, the settings menu's panels
// (the mobile settings and the support ticket form), the rename menu and the social account menu.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The project that push registrations are made with (the device's push service only needs one).
		/// </summary>
		const string PushProjectId = "standin-project";

		static partial void AccountParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				roots.Add(Manager<NetworkStats>());
				roots.Add(Manager<CustomerSupportManager>());
				// The device's notification platform under the notification manager, with the push sender's project.
				GameObject notifications = roots.Find(root => root.GetComponent<NotificationManager>() != null);
				SceneObjects.ChildWith<GCMNotificationPlatform>(notifications, "GCMNotificationPlatform").projectId = PushProjectId;
			}
			else if (scene == GUICommonScene)
			{
				PlayerHUDBars(roots.Find(root => root.GetComponent<PlayerHUD>() != null).GetComponent<PlayerHUD>());
				// The name popup reads the name typed in its input field (or generated into it).
				GUICommonChooseYourNamePopup namePopup = roots.Find(root => root.GetComponent<GUICommon>() != null).GetComponent<GUICommon>().chooseYourNamePopup;
				namePopup.GetComponentInChildren<TMP_InputField>(true).onValueChanged.AddListener(namePopup.OnInputNameChanged);
			}
			else if (scene == "MapDefend")
			{
				GameObject gui = roots.Find(root => root.GetComponent<GUIBuild>() != null);
				// The settings menu shows the mobile panel, its child, and holds the support ticket form.
				GameObject settings = gui.GetComponentInChildren<GUIBuildSettingsMenu>(true).gameObject;
				SceneObjects.Wire(SceneObjects.ChildWith<MobileSettingsPanel>(settings, "MobileSettingsPanel").gameObject);
				SceneObjects.Wire(SceneObjects.ChildWith<SupportPanel>(settings, "SupportPanel").gameObject);
				GameObject menus = gui.GetComponent<GUIBuild>().MainMenuController.gameObject;
				BuildMenu<GUIBuildRegisterMenu>(menus, GUIBuildViewModelType.RegisterMenu);
				BuildMenu<GUIBuildSocialMenu>(menus, GUIBuildViewModelType.SocialMenu);
			}
		}

		/// <summary>
		/// A manager of the first scene: a root with its script, as MainScene makes them.
		/// </summary>
		static GameObject Manager<T>() where T : Component
		{
			GameObject root = SceneObjects.Root(typeof(T).Name);
			SceneObjects.Add<T>(root);
			SceneObjects.Wire(root);
			return root;
		}

		/// <summary>
		/// A menu of the base, a child of the main menu controller, which registers it by its type.
		/// </summary>
		static void BuildMenu<T>(GameObject controller, GUIBuildViewModelType type) where T : GUIBuildViewModel
		{
			T menu = SceneObjects.ChildWith<T>(controller, typeof(T).Name);
			menu.MenuType = type;
			SceneObjects.Wire(menu.gameObject);
		}

		/// <summary>
		/// Each bar of the HUD says which value it shows, and plays its hit on its own animator.
		/// </summary>
		static void PlayerHUDBars(PlayerHUD hud)
		{
			HUDBar(hud.expHUDBarAnimate, HUDBarsAnimate.BarType.Exp);
			HUDBar(hud.trophiesHUDBarAnimate, HUDBarsAnimate.BarType.Trophies);
			HUDBar(hud.gemsHUDBarAnimate, HUDBarsAnimate.BarType.Gems);
			HUDBar(hud.goldHUDBarAnimate, HUDBarsAnimate.BarType.Gold);
			HUDBar(hud.shieldHUDBarAnimate, HUDBarsAnimate.BarType.Shield);
			HUDBar(hud.crownChestHUDBarAnimate, HUDBarsAnimate.BarType.CrownChest);
		}

		static void HUDBar(HUDBarsAnimate bar, HUDBarsAnimate.BarType type)
		{
			bar.barType = type;
			SceneObjects.Add<Animator>(bar.gameObject);
		}
	}
}
