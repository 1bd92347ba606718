// The scenes of the build and what each one holds, for the Unity stand-in to create when the code loads it: the
// objects that the code then looks up there, bare. "Main" is the first scene; "Empty" is loaded on a restart;
// "GUICommon" holds the common GUI (loading screen, popups, HUD); a map scene holds the gameplay managers, the map's
// settings, spawn points and the portal, and the GUI of the base (Defend maps) or of the battle (Attack maps).
using System;
using System.Collections.Generic;
using Core;
using QTree;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The map regions that have their two map scenes in the build.
		/// </summary>
		public static readonly string[] MapRegions = { "Forest", "Mines" };

		public const string Empty = "Empty";
		public const string GUICommonScene = "GUICommon";
		public const string ChestAndHeroHallScene = "GUIChestAndHeroHall";

		// The map: x runs from the attacker (West) to the defender (East); z across.
		static readonly Vector2 mapLeftBot = new Vector2(-50f, -25f);
		static readonly Vector2 mapSize = new Vector2(100f, 50f);
		static readonly Vector3 westBase = new Vector3(-12f, 0f, 0f);
		static readonly Vector3 eastBase = new Vector3(12f, 0f, 0f);

		/// <summary>
		/// Puts the scenes in the build settings and registers what each one creates.
		/// </summary>
		public static void Register()
		{
			StandIn.SceneNames.Clear();
			StandIn.SceneLoaders.Clear();

			Add(MainScene.Name, MainScene.Create);
			Add(Empty, () => { });
			Add(GUICommonScene, CreateGUICommon);
			Add(ChestAndHeroHallScene, CreateChestAndHeroHall);
			foreach (string region in MapRegions)
			{
				Add(region + "MapDefend", () => CreateMap(true));
				Add(region + "MapAttack", () => CreateMap(false));
			}
		}

		/// <summary>
		/// What each part of the game adds to a scene that the code reads there (Scenes.&lt;Part&gt;.cs): called with the
		/// scene's name (MapDefend and MapAttack for the map scenes) and its wired roots, before they are activated.
		/// </summary>
		internal static void Parts(string scene, List<GameObject> roots)
		{
			AccountParts(scene, roots);
			BaseParts(scene, roots);
			EconomyParts(scene, roots);
			SocialParts(scene, roots);
			BattleParts(scene, roots);
			MetaParts(scene, roots);
		}

		static partial void AccountParts(string scene, List<GameObject> roots);
		static partial void BaseParts(string scene, List<GameObject> roots);
		static partial void EconomyParts(string scene, List<GameObject> roots);
		static partial void SocialParts(string scene, List<GameObject> roots);
		static partial void BattleParts(string scene, List<GameObject> roots);
		static partial void MetaParts(string scene, List<GameObject> roots);

		static void Add(string name, Action loader)
		{
			StandIn.SceneNames.Add(name);
			StandIn.SceneLoaders[name] = loader;
		}

		// The popup cases the code shows. Not CantGetMatchMakingList: PopupWindow never shows a queued message, so once
		// the choose-player menu's failed matchmaking poll showed it, every later popup (the network error too) would wait.
		static readonly PopupCase[] popupCases =
		{
			PopupCase.GeneralNetProblem, PopupCase.Reconnecting, PopupCase.ServerOverload, PopupCase.UnderMaintenance,
			PopupCase.ApproachingMaintenance, PopupCase.ChangeServer, PopupCase.SaveSettings, PopupCase.MainMenuQuitGame,
			PopupCase.AttackSettingsUpdateFailed, PopupCase.BugReportSendSucceded, PopupCase.BugReportSendFailed, PopupCase.Surrender,
			PopupCase.LeaveClan, PopupCase.DeleteClan, PopupCase.KickClanMember, PopupCase.PromoteClanMember, PopupCase.DemoteClanMember,
		};

		static void CreateGUICommon()
		{
			GameObject root = SceneObjects.Root("GUICommon", true);
			SceneObjects.Add<AssetList>(root);
			SceneObjects.Add<SpriteAtlas>(root);
			GUICommon common = SceneObjects.Add<GUICommon>(root);
			common.canvas = SceneObjects.ChildWith<Canvas>(root, "Canvas");
			common.canvas.worldCamera = SceneObjects.ChildWith<Camera>(root, "GUICamera");
			SceneObjects.ChildWith<FloatingText>(root, "FloatingText");

			GameObject hud = SceneObjects.Root("PlayerHUD", true);
			SceneObjects.Add<PlayerHUD>(hud);
			GameObject throbber = SceneObjects.Root("LoadingThrobber", true);
			SceneObjects.Add<LoadingThrobber>(throbber);

			SceneObjects.Wire(root);
			common.LoadingScreen.tipsNumber = 1;
			// The popup window's messages for the cases the code shows, bare: the case, no text or art.
			List<PopupMessage> popups = new List<PopupMessage>();
			foreach (PopupCase popupCase in popupCases)
			{
				popups.Add(new PopupMessage { popupCase = popupCase });
			}
			SceneObjects.Set(common.PopupWindow, "predefinedMessages", popups.ToArray());
			SceneObjects.Wire(hud);
			SceneObjects.Wire(throbber);
			List<GameObject> roots = new List<GameObject> { root, hud, throbber };
			Parts(GUICommonScene, roots);
			SceneObjects.Activate(roots.ToArray());
		}

		/// <summary>
		/// The slots on the hero hall's pedestal.
		/// </summary>
		const int HeroSlots = 5;

		static void CreateChestAndHeroHall()
		{
			// The hall stays across map loads (GameResources.LoadHeroChestMap loads it only when it is not there).
			GameObject root = SceneObjects.Root("ChestAndHeroHall");
			SceneObjects.Add<DontDestroyOnLoad>(root);
			ChestAndHeroHall hall = SceneObjects.Add<ChestAndHeroHall>(root);
			// The hero group's pedestal with its slots in a ring, each with its skin root and the collider a tap hits.
			hall.heroGroup = SceneObjects.ChildWith<HeroGroup>(root, "HeroGroup");
			hall.heroGroup.pedestal = SceneObjects.Child(hall.heroGroup.gameObject, "Pedestal").transform;
			hall.heroGroup.slots = new HeroSelectionSlot[HeroSlots];
			for (int i = 0; i < HeroSlots; i++)
			{
				HeroSelectionSlot slot = SceneObjects.ChildWith<HeroSelectionSlot>(hall.heroGroup.pedestal.gameObject, "Slot" + (i + 1));
				float angle = Mathf.Deg2Rad * 360f / HeroSlots * i;
				slot.transform.localPosition = new Vector3(3f * Mathf.Sin(angle), 0f, -3f * Mathf.Cos(angle));
				slot.skinRoot = SceneObjects.Child(slot.gameObject, "SkinRoot").transform;
				slot.bcollider = SceneObjects.Add<BoxCollider>(slot.gameObject);
				hall.heroGroup.slots[i] = slot;
			}
			SceneObjects.Wire(root);
			List<GameObject> roots = new List<GameObject> { root };
			Parts(ChestAndHeroHallScene, roots);
			SceneObjects.Activate(roots.ToArray());
		}

		/// <summary>
		/// The flat hexagon of the map grid's fields, unit size, corners only.
		/// </summary>
		static Mesh Hexagon()
		{
			Vector3[] corners = new Vector3[6];
			for (int i = 0; i < corners.Length; i++)
			{
				float angle = Mathf.Deg2Rad * 60f * i;
				corners[i] = new Vector3(0.5f * Mathf.Cos(angle), 0f, 0.5f * Mathf.Sin(angle));
			}
			Mesh mesh = new Mesh();
			mesh.name = "Hexagon";
			mesh.vertices = corners;
			return mesh;
		}

		static readonly Dictionary<GUIBuildViewModelType, Type> buildMenus = new Dictionary<GUIBuildViewModelType, Type>
		{
			{ GUIBuildViewModelType.MainMenu, typeof(GUIBuildMainMenu) },
			{ GUIBuildViewModelType.ShopMenu, typeof(GUIBuildShopMenu) },
			{ GUIBuildViewModelType.CardsMenu, typeof(GUIBuildCardsCollectionMenu) },
			{ GUIBuildViewModelType.CampaignMenu, typeof(GUIBuildCampaignMenu) },
			{ GUIBuildViewModelType.ChoosePlayer, typeof(GUIBuildChoosePlayerMenu) },
			{ GUIBuildViewModelType.DeckBuilderMenu, typeof(GUIBuildDeckBuilderMenu) },
			{ GUIBuildViewModelType.BattlelogMenu, typeof(GUIBuildBattlelogMenu) },
			{ GUIBuildViewModelType.HeroInventoryItemsMenu, typeof(GUIBuildHeroInventoryItemMenu) },
			{ GUIBuildViewModelType.FriendsMenu, typeof(GUIBuildFriendsMenu) },
			{ GUIBuildViewModelType.ClanMenu, typeof(GUIBuildClanMenu) },
			{ GUIBuildViewModelType.AchievementMenu, typeof(GUIBuildAchievementMenu) },
			{ GUIBuildViewModelType.RankingMenu, typeof(GUIBuildRankingMenu) },
			{ GUIBuildViewModelType.DailyRewards, typeof(GUIBuildDailyRewardsMenu) },
			{ GUIBuildViewModelType.SettingsMenu, typeof(GUIBuildSettingsMenu) },
			{ GUIBuildViewModelType.TierSpendingMenu, typeof(GUIBuildTierSpendingMenu) },
		};

		static RuntimeAnimatorController Animations(params AnimationClip[] clips)
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.animationClips = clips;
			return controller;
		}

		static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.length = length;
			clip.events = events;
			return clip;
		}

		static AnimationEvent Event(string function, float time)
		{
			AnimationEvent e = new AnimationEvent();
			e.functionName = function;
			e.time = time;
			return e;
		}

		/// <summary>
		/// The card slots of the battle's hand.
		/// </summary>
		const int HandSlots = 4;

		static void CreateMap(bool isDefendMap)
		{
			List<GameObject> roots = new List<GameObject>();

			// The camera moves inside its container.
			GameObject cameraContainer = SceneObjects.Root("CameraContainer");
			GameObject camera = SceneObjects.Child(cameraContainer, "Main Camera");
			camera.tag = "MainCamera";
			SceneObjects.Add<Camera>(camera);
			SceneObjects.Add<CameraController>(camera);
			roots.Add(cameraContainer);

			GameObject map = SceneObjects.Root("MapSettings");
			MapSettings settings = SceneObjects.Add<MapSettings>(map);
			settings.mapLeftBot = mapLeftBot;
			settings.mapSize = mapSize;
			settings.groundY = 0f;
			// The base of the map's player (the West player's on a Defend map, the East player's on an Attack map)
			// stands at the player's spawn point: its position is kept relative to the player.
			Vector3 ownBase = isDefendMap ? westBase : eastBase;
			settings.basePosition2D = Vector2.zero;
			settings.baseRotationY = isDefendMap ? 90f : -90f;
			settings.buildArea = new Vector3[]
			{
				new Vector3(ownBase.x - 10f, 0f, -10f), new Vector3(ownBase.x + 10f, 0f, -10f),
				new Vector3(ownBase.x + 10f, 0f, 10f), new Vector3(ownBase.x - 10f, 0f, 10f),
			};
			// The paths along the map that units and the camera follow.
			Vector3[] path = { new Vector3(mapLeftBot.x, 0f, 0f), new Vector3(mapLeftBot.x + mapSize.x, 0f, 0f) };
			SceneObjects.Add<MainInGamePath>(map).waypoints = path;
			SceneObjects.Add<CameraInGamePath>(map).waypoints = path;
			// The frame drawn around the build area.
			settings.buildMapFrame = SceneObjects.Child(map, "BuildMapFrame");
			SceneObjects.Add<MeshRenderer>(settings.buildMapFrame);
			SceneObjects.Add<QuadTreeSystem>(map);
			SceneObjects.Add<MapGrid>(map).hexMesh = Hexagon();
			SceneObjects.Add<OffMeshLinkController>(map);
			SceneObjects.Add<FXPoolController>(map);
			roots.Add(map);

			// The avoidance camera (it adds its camera itself), which removes itself in build mode.
			GameObject avoidance = SceneObjects.Root("AvoidanceCamera");
			SceneObjects.Add<AvoidanceController>(avoidance);
			roots.Add(avoidance);

			GameObject gameplay = SceneObjects.Root("GameplayManager");
			GameplayManager manager = SceneObjects.Add<GameplayManager>(gameplay);
			manager.westSpawnPoint = SceneObjects.Child(gameplay, "WestSpawnPoint").transform;
			manager.westSpawnPoint.position = westBase;
			manager.eastSpawnPoint = SceneObjects.Child(gameplay, "EastSpawnPoint").transform;
			manager.eastSpawnPoint.position = eastBase;
			GameObject prefabs = SceneObjects.Child(gameplay, "__prefabs");
			prefabs.SetActive(false);
			manager.portalPrefab = SceneObjects.ChildWith<PortalController>(prefabs, "Portal");
			// The portal opens ("Show": its start and end are marked) and closes ("Hide") in a second each.
			manager.portalPrefab.GetComponent<Animator>().runtimeAnimatorController = Animations(
				Clip("Show", 1f, Event("OnPortalShowStart", 0f), Event("OnPortalShowEnd", 1f)),
				Clip("Hide", 1f, Event("OnPortalShowStart", 0f)));
			SceneObjects.Add<GameProgressChecker>(gameplay);
			SceneObjects.Add<SkillInputController>(gameplay);
			roots.Add(gameplay);

			// The chests of the map player's base, in their slots in a row beside it, and the campaign's chest spot.
			GameObject chests = SceneObjects.Root("UserChestBase");
			chests.transform.position = ownBase;
			UserChestBaseView chestBase = SceneObjects.Add<UserChestBaseView>(chests);
			List<UserChestSlot> chestSlots = new List<UserChestSlot>();
			for (int i = 0; i < Core.InitData.ChestInitData.maxChestCount; i++)
			{
				UserChestSlot slot = SceneObjects.ChildWith<UserChestSlot>(chests, "ChestSlot" + (i + 1));
				slot.transform.localPosition = new Vector3(0f, 0f, 4f * (i - 1));
				SceneObjects.Add<BoxCollider>(slot.collider = SceneObjects.Child(slot.gameObject, "Collider"));
				chestSlots.Add(slot);
			}
			SceneObjects.Set(chestBase, "chestSlots", chestSlots);
			roots.Add(chests);

			if (isDefendMap)
			{
				GameObject build = SceneObjects.Root("BuildManager");
				BuildManager buildManager = SceneObjects.Add<BuildManager>(build);
				GameObject buildPrefabs = SceneObjects.Child(build, "__prefabs");
				buildPrefabs.SetActive(false);
				buildManager.entityBuildViewPrefab = SceneObjects.ChildWith<EntityBuildView>(buildPrefabs, "EntityBuildView").gameObject;
				// The view's animator and collider sit on children (EntityBuildView.Awake takes them from its children);
				// its spawn effect scales its particles to the entity.
				SceneObjects.ChildWith<Animator>(buildManager.entityBuildViewPrefab, "Animator");
				SceneObjects.ChildWith<BoxCollider>(buildManager.entityBuildViewPrefab, "Collider");
				buildManager.entityBuildViewPrefab.GetComponent<EntityBuildView>().spawnVFXPrefab = SceneObjects.ChildWith<ScalabeParticleSystemGroup>(buildPrefabs, "BuildSpawnVFX").transform;
				roots.Add(build);

				GameObject gui = SceneObjects.Root("GUIBuild", true);
				GUIBuild guiBuild = SceneObjects.Add<GUIBuild>(gui);
				SceneObjects.Add<AssetList>(gui);
				// The menus of the base, each a child of the main menu controller, which registers them by type.
				guiBuild.MainMenuController = SceneObjects.ChildWith<GUIBuildMainMenuController>(gui, "MainMenuController");
				foreach (KeyValuePair<GUIBuildViewModelType, Type> menu in buildMenus)
				{
					GUIBuildViewModel model = (GUIBuildViewModel)SceneObjects.Add(SceneObjects.Child(guiBuild.MainMenuController.gameObject, menu.Value.Name), menu.Value);
					model.MenuType = menu.Key;
				}
				// The controller starts on the main menu (the base view's menu), which its StartMenu names.
				guiBuild.MainMenuController.StartMenu = guiBuild.MainMenuController.GetComponentInChildren<GUIBuildMainMenu>(true);
				SceneObjects.Wire(gui);
				// The mission window's panels of the enemy's buildings.
				Transform stats = guiBuild.MainMenuController.GetComponentInChildren<GUIBuildCampaignMenu>(true).missionWindow.statsContainer;
				for (int i = 0; i < 5; i++)
				{
					GameObject panel = SceneObjects.Child(stats.gameObject, "BuildingPanel");
					SceneObjects.Add<GUIBuildChoosePlayerPlayerInfoBuildingPanel>(panel);
					SceneObjects.Wire(panel);
				}
				roots.Add(gui);
			}
			else
			{
				// The battle's GUI: the HUD's hand of card slots, each showing a card.
				GameObject gui = SceneObjects.Root("GUIGameplay", true);
				GUIGameplay guiGameplay = SceneObjects.Add<GUIGameplay>(gui);
				SceneObjects.Add<SceneCleaner>(gui);
				SceneObjects.ChildWith<GUIGameplayHealthBars>(gui, "HealthBars");
				// The prefabs the battle's GUI looks up by name in its AssetList: the health bar made for each unit.
				GameObject guiPrefabs = SceneObjects.Child(gui, "__prefabs");
				guiPrefabs.SetActive(false);
				SceneObjects.Add<AssetList>(gui).prefabs = new List<GameObject> { HealthBarTemplate(guiPrefabs) };
				guiGameplay.HUD = SceneObjects.ChildWith<GUIGameplayHUD>(gui, "HUD");
				GUIGameplayHUDSkills skills = guiGameplay.HUD.HUDSkills = SceneObjects.ChildWith<GUIGameplayHUDSkills>(guiGameplay.HUD.gameObject, "Skills");
				skills.cardSlots = new GUIGameplayHUDSkillAnimHelper[HandSlots];
				for (int i = 0; i < HandSlots; i++)
				{
					skills.cardSlots[i] = SceneObjects.ChildWith<GUIGameplayHUDSkillAnimHelper>(skills.gameObject, "CardSlot" + (i + 1));
					SceneObjects.Add<Animator>(skills.cardSlots[i].gameObject);
					SceneObjects.ChildWith<GUICardBase>(skills.cardSlots[i].gameObject, "Card");
				}
				SceneObjects.Wire(gui);
				// Its scripts start once the battle's players and the attacker's portal exist, which they read.
				GameObject loader = SceneObjects.Root("GUIGameplayLoader");
				SceneObjects.Add<GUIGameplayLoader>(loader).gui = gui;
				roots.Add(loader);
			}

			foreach (GameObject root in roots)
			{
				SceneObjects.Wire(root);
			}
			Parts(isDefendMap ? "MapDefend" : "MapAttack", roots);
			SceneObjects.Activate(roots.ToArray());
		}

		/// <summary>
		/// A unit's health bar: the bar that follows the unit on the canvas, with its progress image and its level image.
		/// </summary>
		static GameObject HealthBarTemplate(GameObject parent)
		{
			GameObject bar = SceneObjects.Child(parent, "HealthBarWithLevel");
			GUIGameplayHealthBar healthBar = SceneObjects.Add<GUIGameplayHealthBar>(bar);
			healthBar.follower = SceneObjects.Add<FollowTransformOnCanvas>(bar);
			healthBar.healthBarImage = SceneObjects.ChildWith<UIPro.ProImage>(bar, "HealthBar");
			healthBar.levelImage = SceneObjects.ChildWith<UIPro.ProImage>(bar, "Level");
			return bar;
		}
	}

	/// <summary>
	/// Activates the battle's GUI once the battle's players and the attacker's portal exist.
	/// </summary>
	public sealed class GUIGameplayLoader : MonoBehaviour
	{
		public GameObject gui;

		void Update()
		{
			if (!gui.activeSelf && GameplayManager.instance != null && GameplayManager.instance.IsGameInitialized && PortalController.instance != null)
			{
				gui.SetActive(true);
			}
		}
	}
}
