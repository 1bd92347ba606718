// The account part's scene objects: the network timings' and customer support's managers in Main; the player HUD's
// bars and the name popup's input; in the base's GUI, the settings menu's panels (the mobile settings and the support
// ticket form) and the rename menu.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void AccountParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				roots.Add(Manager<NetworkStats>());
				roots.Add(Manager<CustomerSupportManager>());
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
				GUIBuildRegisterMenu register = SceneObjects.ChildWith<GUIBuildRegisterMenu>(gui.GetComponent<GUIBuild>().MainMenuController.gameObject, "GUIBuildRegisterMenu");
				register.MenuType = GUIBuildViewModelType.RegisterMenu;
				SceneObjects.Wire(register.gameObject);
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
