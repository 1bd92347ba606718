// The first scene, "Main": one root object per manager, and the game state machine, which
// enters InitializingState in its Start. Inspector values the code reads are set here (backend on, assets from
// Resources); everything else keeps Unity's loaded-scene defaults.
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.InitData;
using Newtonsoft.Json;
using UnityEngine;
using ZenleRix;

namespace Host
{
	public static class MainScene
	{
		public const string Name = "Main";

		// In the order they wake.
		static readonly Type[] managers =
		{
			typeof(GeographyChecker),
			typeof(VersionManager),
			typeof(PlayerPrefsManager),
			typeof(GameSettings),
			typeof(ProfanityFilter),
			typeof(BackendServices),
			typeof(GameManager),
			typeof(GameWebConfig),
			typeof(LocalizationManager),
			typeof(InitDataManager),
			typeof(AssetPool),
			typeof(AssetPreloadManager),
			typeof(FileDownloader),
			typeof(SocialManager),
			typeof(FriendsManager),
			typeof(UserProfileManager),
			typeof(ClanManager),
			typeof(FileUploader),
			typeof(NewsManager),
			typeof(PauseManager),
			typeof(DummyDataManager),
			typeof(PopupManager),
			typeof(ServerMaintenanceManager),
			typeof(GUIManager),
			typeof(ShopManager),
			typeof(PurchaseManager),
			typeof(FTUEEventsManager),
			typeof(TutorialManager),
			typeof(UserChestGameplayManager),
			typeof(AchievementManager),
			typeof(GrowableSpawnManager),
			typeof(DragonManager),
			typeof(MaterialsManager),
			typeof(NotificationManager),
			typeof(RequestsAndGlobalResponsesManager),
			typeof(GlobalAudioContainer),
			typeof(InputManager),
			typeof(QualityManager),
			typeof(CardsManager),
			typeof(CyletixTOYManager),
			typeof(CyletixMAPWrapper),
			typeof(AnalyticsManager),
			typeof(AIManager),
			typeof(AdManager),
			typeof(InGameChatManager),
			typeof(RealtimeAnalyticsManager),
			typeof(GameStateManager),
		};

		public static void Create()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (Type type in managers)
			{
				GameObject root = SceneObjects.Root(type.Name);
				Component manager = SceneObjects.Add(root, type);

				if (manager is BackendServices)
				{
					((BackendServices)manager).IsEnabled = true;
				}
				else if (manager is AssetPool)
				{
					((AssetPool)manager).SupplyType = AssetSupplyType.Resources;
				}
				else if (manager is GlobalAudioContainer)
				{
					// The pool of playing sounds, with the game's audio.
					SceneObjects.ChildWith<ZenleRix.AudioPool>(root, "AudioPool");
				}
				else if (manager is PurchaseManager)
				{
					// The store platforms under it; the first available one takes the purchases.
					SceneObjects.ChildWith<GooglePlayPaymentPlatform>(root, "GooglePlayPaymentPlatform");
				}
				else if (manager is InputManager)
				{
					// Pointer input, under the persistent input manager.
					SceneObjects.ChildWith<PointerController>(root, "PointerController");
				}
				else if (manager is DragonManager)
				{
					// The skins of the guardian's toys.
					DragonManager dragons = (DragonManager)manager;
					dragons.whiteSheepSkinName = "WhiteSheep";
					dragons.ballSkinName = "HappinessBall";
					dragons.dummySkinName = "FitnessDummy";
				}
				else if (manager is InitDataManager)
				{
					// The game data the build was made with, until the current data is downloaded.
					((InitDataManager)manager).initData = JsonConvert.DeserializeObject<InitData>(File.ReadAllText(Path.Combine(GameStart.ShippedDataFolder, "web", "cdn.game-assets.example", "initData", "standin_p", "InitData_1")));
				}

				SceneObjects.Wire(root);
				roots.Add(root);
			}

			Scenes.Parts(Name, roots);
			SceneObjects.Activate(roots.ToArray());
		}
	}
}
