/*
 * Central persistent manager that builds each match's configuration and drives gameplay loading,
 * pausing, replay setup and frame-rate reporting. Each Setup method (campaign, PvP, build, attack
 * test or playback) fills GameSetup, MapName and the two player settings. InitGameplay later hands
 * those same values to the gameplay manager once it exists. Campaign defend settings come through
 * a static name-keyed cache that is filled from the backend on a miss, so they may arrive after
 * the calling method has returned. Update and NotifyFreeComputeTime share one scaled-time window
 * during which spare frame time is announced to subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Core.Delegates;
using Core.Enums;
using Core.InitData;
using Core.Models;
using Core.Settings;
using ZenleRix;
using GameSparks.Api.Messages;
using UnityEngine;
using Core.InGameModels;

namespace Core
{
    /// <summary>
    /// Because it derives from PersistentSingleton, the static members read through instance (such
    /// as IsInDefendMode) depend on the single live object.
    /// </summary>
    [DefaultValueOnAppResetClass]
    public class GameManager : PersistentSingleton<GameManager>
    {
	    /// <summary>
	    /// Keyed by campaign setting name; a missing key and a null value are both treated as a
	    /// miss by LoadPlayerDefendSettingsContainer, and entries are never removed here.
	    /// </summary>
	    public static Dictionary<string, PlayerDefendSettingsContainerMirror> cachePlayerDefendSettingsContainer =
		    new Dictionary<string, PlayerDefendSettingsContainerMirror>();

        /// <summary>
        /// Pausing uses this tiny nonzero scale instead of zero, which keeps the division by
        /// Time.timeScale in Update defined.
        /// </summary>
        public const float PausedTimeScale = 0.0001f;

	    /// <summary>
	    /// Raised from NotifyFreeComputeTime with the requested duration, its type and whether that
	    /// request extended the current window.
	    /// </summary>
	    public static event OnFreeComputeTime onFreeComputeTime;

	    /// <summary>
	    /// While true, Update rewrites Time.timeScale every frame, so any other code that changes
	    /// the scale during a pause is overridden on the next frame.
	    /// </summary>
	    [DefaultValueOnAppReset(false)]
        public static bool isGameplayPaused;

        public ReplayData ReplayData { get; private set; }
        public GameSetup GameSetup { get; private set; }
        /// <summary>
        /// Holds the configuration that was active before the latest Setup call; most Setup methods
        /// store a sorted copy rather than the live object.
        /// </summary>
        public GameSetup PreviousGameSetup { get; private set; }
        
        public GameResources GameResources { get; private set; }
        public PlayerDefendSettings PlayerDefendSettings { get; private set; }
        public PlayerAttackSettings PlayerAttackSettings { get; private set; }
        public string MapName { get; private set; }
        public float AwakeTime { get; private set; }

        /// <summary>
        /// False whenever no setup has been made yet, because a null GameSetup is checked first.
        /// </summary>
        public bool IsInDefendMode
        {
            get { return instance.GameSetup != null && instance.GameSetup.gameMode == GameMode.Defend; }
        }

        public FPSCounter FPSCounter { get; private set; }

        /// <summary>
        /// Stored in scaled Time.time, so while paused the window drains about ten thousand times
        /// slower in real time.
        /// </summary>
        public float EndFreeComputeTime { get; private set; }
        public bool IsFreeComputeTime { get { return EndFreeComputeTime > Time.time; } }
        public ComputeFreeType FreeComputeTimeType { get; private set; }

        /// <summary>
        /// Set once in OnApplicationQuit and not cleared anywhere in this class.
        /// </summary>
        public static bool IsShuttingDown { get; private set; }

        /// <summary>
        /// An empty or null code falls back to "Map1"; with duplicate codes the first match wins,
        /// and an unknown code returns null.
        /// </summary>
        public static CampaignInitData GetCampaignInitData(string levelCodeName)
        {
            if (string.IsNullOrEmpty(levelCodeName))
            {
                Debug.LogError("levelCodeName is null or empty. Loading trying to load Map1 instead");
                
                levelCodeName = "Map1";
            }
            
            return
                PersistentSingleton<InitDataManager>.instance.CampaignSettings.FirstOrDefault(
                    data => data.levelCodeName == levelCodeName);
        }

        /// <summary>
        /// Static variant of the campaign setup that changes no instance state and returns its
        /// results only through the callback. Unlike SetupForGameModeAttack, the defend settings
        /// passed out are neither mirrored nor given a team. For a non-attack mode, or a failed
        /// load, the callback never runs.
        /// </summary>
        public static void GetCampaignGameConfig(string levelCodeName, 
            Action<
                string, // attackMapName
                GameSetup, // gameSetup
                PlayerAttackSettings, // playerAttackSettings
                PlayerDefendSettings> onDefendSettingsLoaded)
        {
            PlayerAttackSettings playerAttackSettings;
            
            var campaignInitData = GetCampaignInitData(levelCodeName);
            
            if (campaignInitData == null)
            {
                Debug.LogError("Unable to get setup for " + levelCodeName);
                return;
            }


            // If the conversion fails only an error is logged, and whatever the out parameter
            // holds is still passed on.
            if (!PersistentSingleton<BackendServices>.instance.User.AttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck]
                .ToPlayerAttackSettingsSecured(PersistentSingleton<BackendServices>.instance.User, GUIBuildDeckBuilderMenu.selectedAttackDeck, out playerAttackSettings))
                Debug.LogError("Failed to conver User Attack Settings to Player Attack Settings");


            var gameSetup = new GameSetup();
            
            gameSetup = campaignInitData.setupData.CopyWithSortedData();

            // The map name is the region plus a fixed suffix, for example region "Mines" gives
            // "MinesMapAttack".
            var attackMapName = campaignInitData.mapRegion + "MapAttack";
            
            if (gameSetup.gameMode == GameMode.Attack)
            {
                LoadPlayerDefendSettingsContainer(campaignInitData.attackOrDefendSettingsName,
                    container =>
                    {
                        container.defendSettings.LoadPartOfSettingsFromCampaignInitData(campaignInitData);
                        container.defendSettings.playerName = campaignInitData.levelCodeName;
                        
                        onDefendSettingsLoaded(attackMapName, gameSetup, playerAttackSettings, container.defendSettings);
                    },
                    () =>
                    {
                        Debug.LogError("LoadPlayerDefendSettingsContainer from cache failed.");
                    });
            }
            else
                Debug.LogError("Unsupported GameMode: " + gameSetup.gameMode);
        }

        /// <summary>
        /// Builds the configuration for base building: the local user's defense plays West against
        /// a dummy attacker whose hero is cleared, on the current arena's defend map.
        /// </summary>
        public static void GetBuildGameConfig(out GameSetup gameSetup, out string defendMapName,
            out PlayerDefendSettings playerDefendSettings,
            out PlayerAttackSettings playerAttackSettings)
        {
            gameSetup = new GameSetup();
            gameSetup.gameMode = GameMode.Defend;
            gameSetup.enemyMode = EnemyMode.TestPvE;
            gameSetup.isBuildMode = true;
            
            playerDefendSettings = User.LocalUser.DefendSettings.ToPlayerDefendSettings(User.LocalUser);
            playerDefendSettings.team = Team.West;
            playerDefendSettings.playerName = PersistentSingleton<BackendServices>.instance.User.Name;
            playerDefendSettings.SetUser(PersistentSingleton<BackendServices>.instance.User);

            var arena = PersistentSingleton<BackendServices>.instance.User.GetCurrentArena();

            defendMapName = arena.mapRegionName + "MapDefend";
            playerAttackSettings = DummyDataManager.LoadAttackerEnemyPlayerSettings();
            playerAttackSettings.heroId = null;
        }

        /// <summary>
        /// Returns a deep copy with every entity and growable reflected across the vertical axis,
        /// leaving the input object unchanged. Null items are logged and skipped rather than ending
        /// the loop.
        /// </summary>
        public static PlayerDefendSettings MirrorDefendSettings(PlayerDefendSettings settings)
        {
            settings = ObjectCopier.DeepCopy(settings) as PlayerDefendSettings;
            
            foreach (var entity in settings.entities)
            {
                if (entity == null)
                {
                    Debug.LogError("Null entity in defend settings of " + settings.playerName);
                    continue;
                }
                // Only x is negated, for example (3, 5) becomes (-3, 5).
                entity.Position2D = new Vector2(-entity.Position2D.x, entity.Position2D.y);
            }
            
            foreach (var growable in settings.growables)
            {
                if (growable == null)
                {
                    Debug.LogError("Null entity in defend settings of " + settings.playerName);
                    continue;
                }
                growable.Position2D = new Vector2(-growable.Position2D.x, growable.Position2D.y);
            }
            
            return settings;
        }

        /// <summary>
        /// The pause is kept in place by Update until ResumeGameplay clears the flag.
        /// </summary>
        public static void PauseGameplay()
        {
            Debug.LogWarning("Gameplay paused");
            
            isGameplayPaused = true;
            Time.timeScale = PausedTimeScale;
        }

        /// <summary>
        /// Restores the normal scale of 1 rather than any scale that was set before the pause.
        /// </summary>
        public static void ResumeGameplay()
        {
            Debug.LogWarning("Gameplay resumed");
            
            isGameplayPaused = false;
            Time.timeScale = 1;
        }

        /// <summary>
        /// When the name is cached, onSuccess runs synchronously before this method returns.
        /// Otherwise the result arrives later through the backend callbacks.
        /// </summary>
        public static void LoadPlayerDefendSettingsContainer(string settingName,
            Action<PlayerDefendSettingsContainerMirror> onSuccess,
            Action onFail)
        {
	        // Unlike the backend failure paths, this branch calls onFail without checking it for
	        // null.
	        if (cachePlayerDefendSettingsContainer == null)
	        {
		        onFail();
		        return;
	        }

	        if (!cachePlayerDefendSettingsContainer.ContainsKey(settingName) ||
	            cachePlayerDefendSettingsContainer[settingName] == null)
	        {
		        // The fetch is made for the balance group from the init data's game settings; only
		        // a non-null result is stored in the cache.
		        PersistentSingleton<BackendServices>.instance.GetCampaignDefendSetting(settingName,
			        PersistentSingleton<InitDataManager>.instance.initData.gameSettings.balanceGroup,
			        container =>
			        {
				        if (container == null)
				        {
					        Debug.LogError("Null container for campaign settings: " + settingName);

					        if (onFail != null)
						        onFail();
					        return;
				        }
				        else
					        cachePlayerDefendSettingsContainer[settingName] = container;

				        // A null result from the backend goes to onFail instead of onSuccess.
				        onSuccess(cachePlayerDefendSettingsContainer[settingName]);
			        },
			        () =>
			        {
				        Debug.LogError("Unable to get campaign settings: " + settingName);
				        
				        if (onFail != null)
					        onFail();
			        });
	        }
	        else
		        onSuccess(cachePlayerDefendSettingsContainer[settingName]);
        }

        /// <summary>
        /// Adds or overwrites entries by each container's settingName; for duplicate names within
        /// the list the later one wins, and names absent from the list keep their old entries.
        /// </summary>
        public static void ReplaceCachedPlayerDefendSettings(List<PlayerDefendSettingsContainerMirror> settingsContainer)
        {
	        for (int i = 0; i < settingsContainer.Count; i++)
	        {
		        cachePlayerDefendSettingsContainer[settingsContainer[i].settingName] = settingsContainer[i];
	        }
        }

        /// <summary>
        /// Rebuilds the match from recorded data so it can be replayed: the mode and enemy mode
        /// come from the replay, and each side's team is taken from the player record matching its
        /// role.
        /// </summary>
        public void SetupPlayback(ReplayData repData)
        {
	        if (repData == null)
	        {
		        this.LogError("No replay data");
		        return;
	        }

            ReplayData = repData;
            MapName = repData.mapName;
            PreviousGameSetup = GameSetup.CopyWithSortedData();
            
            GameSetup = new GameSetup();
            GameSetup.gameMode = repData.gameMode;
            GameSetup.enemyMode = repData.enemyMode;
            GameSetup.isInPlaybackMode = true;

            PlayerDefendSettings = repData.defendSettings;
            // The dragon's stage is read from the current init data by code name, not from the
            // replay.
            PlayerDefendSettings.dragon = new UserDragon()
            {
                codeName = repData.dragonCodeName,
                stage = PersistentSingleton<InitDataManager>.instance.FindDragon(repData.dragonCodeName, true).stage
            };
            // Chest skins are copied into a new list, in the order of the recorded chest infos.
            PlayerDefendSettings.fakeChestSkinsFromReplay =
                new List<string>(repData.mainBaseInfo.chestInfos.Select(x => x.chestSkinName));

            PlayerRecordRawData defRecord = repData.GetPlayerRecordDataByRole(PlayerRole.Defend);
            PlayerDefendSettings.team = defRecord.team;

            PlayerAttackSettings = repData.attackSettings;
            PlayerAttackSettings.RefreshEntitySettingsDict();
            PlayerAttackSettings.RefreshSkillSettingsDict();

            PlayerRecordRawData atkRecord = repData.GetPlayerRecordDataByRole(PlayerRole.Attack);
            PlayerAttackSettings.team = atkRecord.team;
        }

        /// <summary>
        /// Clearing both settings first matters: the wait below goes on to the setup only when both are
        /// non-null again, so stale values from a previous match cannot trigger it early.
        /// </summary>
        public void SetupCampaign(string levelCodeName, 
        	Action onSuccess, Action<BattleFailReason> onFail)
        {
            PlayerAttackSettings = null;
            PlayerDefendSettings = null;

			PlayerAttackSettings settings;
            
            // The deck chosen in the deck builder menu is converted first; in defend mode
            // SetupForGameModeDefend later replaces it with the campaign's attack settings.
            if (!PersistentSingleton<BackendServices>.instance.User
                .AttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck]
                .ToPlayerAttackSettingsSecured(PersistentSingleton<BackendServices>.instance.User, GUIBuildDeckBuilderMenu.selectedAttackDeck, out settings))
                Debug.LogError("Failed to conver User Attack Settings to Player Attack Settings");

			PlayerAttackSettings = settings;
			
            var campaignInitData = GetCampaignInitData(levelCodeName);
            
            // When no campaign entry matches, only an error is logged, and neither onSuccess nor
            // onFail is called.
            if (campaignInitData == null)
            {
                Debug.LogError("Unable to get setup for " + levelCodeName);
                
                return;
            }


            PreviousGameSetup = GameSetup.CopyWithSortedData();
            GameSetup = new GameSetup();
            
            GameSetup = campaignInitData.setupData.CopyWithSortedData();
            MapName = campaignInitData.mapRegion + "MapAttack";

            var defendSettingsFailed = false;

            // In attack mode the defender comes from the cache or the backend; in defend mode the
            // attacker is loaded synchronously from the Resources folder under "AttackSettings/"
            // plus the setting name.
            if (GameSetup.gameMode == GameMode.Attack)
            {
	            LoadPlayerDefendSettingsContainer(campaignInitData.attackOrDefendSettingsName,
		            container =>
		            {
			            container.defendSettings.LoadPartOfSettingsFromCampaignInitData(campaignInitData);
			            SetupForGameModeAttack(container.defendSettings, campaignInitData);
		            },
		            () =>
		            {
			            Debug.LogError("LoadPlayerDefendSettingsContainer from cache failed.");
			            defendSettingsFailed = true;
		            });
            }
            else
            {
                var attackSettingsContainer =
                    Resources.Load<PlayerAttackSettingsContainer>("AttackSettings/" +
                                                                  campaignInitData.attackOrDefendSettingsName);

                SetupForGameModeDefend(attackSettingsContainer, campaignInitData);
            }


            // Defend settings can arrive asynchronously from the backend, so the rest of setup
            // waits for both settings. If loading fails, the wait ends and the failure goes to onFail.
            LoadingThrobber.instance.WaitFor(
                () => defendSettingsFailed || PlayerDefendSettings != null && PlayerAttackSettings != null,
                () =>
                {
                    // Backend setup runs only once both settings are present and no load failed.
                    if (!defendSettingsFailed)
                        SetupCampaignInternal(levelCodeName, onSuccess, onFail);
                    else if (onFail != null)
                        onFail(BattleFailReason.Unknown);
                },
                true);
        }

        /// <summary>
        /// Applies GetBuildGameConfig directly; here PreviousGameSetup receives the current object
        /// itself rather than a sorted copy.
        /// </summary>
        public void SetupBuildGame()
        {
            GameSetup gameSetup;
            string defendMap;
            PlayerDefendSettings playerSettings;
            PlayerAttackSettings debugAtkSettings;

            GetBuildGameConfig(out gameSetup, out defendMap, out playerSettings, out debugAtkSettings);

            MapName = defendMap;
            PreviousGameSetup = GameSetup;
            GameSetup = gameSetup;
            PlayerDefendSettings = playerSettings;
            PlayerAttackSettings = debugAtkSettings;
        }

        /// <summary>
        /// With the backend enabled and a victim given, the victim's defense is mirrored onto the
        /// East side and a battle is registered before onSuccess runs. Otherwise a dummy defender
        /// is used on the local user's own arena map and onSuccess runs at once.
        /// </summary>
        public void SetupPVPGame(Action onSuccess, Action<BattleFailReason> onFail, User victimUser = null, bool isRevenge = false)
        {
            PreviousGameSetup = GameSetup.CopyWithSortedData();
            GameSetup = new GameSetup();
            
            GameSetup.gameMode = GameMode.Attack;
            GameSetup.enemyMode = EnemyMode.PvP;
            GameSetup.isRevenge = isRevenge;
			// For PvP this holds the victim's user id, or null when there is no victim.
			GameSetup.VictimEnemyOrCampaignId = victimUser != null ? victimUser.UserId : null;
				
			PlayerAttackSettings settings;
            
            if (!PersistentSingleton<BackendServices>.instance.User.AttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck]
                .ToPlayerAttackSettingsSecured(PersistentSingleton<BackendServices>.instance.User, GUIBuildDeckBuilderMenu.selectedAttackDeck, out settings))
                Debug.LogError("Failed to conver User Attack Settings to Player Attack Settings");

            
            PlayerAttackSettings = settings;

            
            PlayerAttackSettings.team = Team.West;
            // The name gets the team as a suffix, so the local user's name becomes that name
            // followed by "_West".
            PlayerAttackSettings.playerName = PersistentSingleton<BackendServices>.instance.User.Name + "_" + PlayerAttackSettings.team.ToString();
            PlayerAttackSettings.SetUser(PersistentSingleton<BackendServices>.instance.User);

            if (PersistentSingleton<BackendServices>.instance.IsEnabled && victimUser != null)
            {
                MapName = victimUser.GetCurrentArena().mapRegionName + "MapAttack";
                
                PlayerDefendSettings = MirrorDefendSettings(victimUser.DefendSettings.ToPlayerDefendSettings(victimUser));
                PlayerDefendSettings.team = Team.East;
                PlayerDefendSettings.playerName = victimUser.Name + "_" + PlayerDefendSettings.team.ToString();
                PlayerDefendSettings.SetUser(victimUser);
                
                // The battle id from the backend is not kept; in this branch onSuccess is called
                // without a null check.
                PersistentSingleton<BackendServices>.instance.InitBattle(GameSetup.gameMode, GameSetup.enemyMode, victimUser.UserId, isRevenge,
                    battleId =>
                    {
                        onSuccess();
                    }, 
                    onFail);
            }
            else
            {
                MapName = PersistentSingleton<BackendServices>.instance.User.GetCurrentArena().mapRegionName + "MapAttack";
                PlayerDefendSettings = DummyDataManager.LoadDefenderEnemyPlayerSettings();
                // victimUser is null on this branch whenever the backend is enabled, but it can be
                // non-null when the backend is disabled.
                PlayerDefendSettings.SetUser(victimUser);
                            
                if (onSuccess != null)
                    onSuccess();
            }
        }

        /// <summary>
        /// Fixed test match on "MinesMapAttack"; both settings objects are used as given and
        /// renamed in place.
        /// </summary>
        public void SetupAttackTestGame(PlayerAttackSettings attackSettings, PlayerDefendSettings defendSettings)
        {
            MapName = "MinesMapAttack";
            PreviousGameSetup = GameSetup.CopyWithSortedData();
            GameSetup = new GameSetup();
            
            GameSetup.gameMode = GameMode.Attack;
            GameSetup.enemyMode = EnemyMode.TestPvE;
            
            PlayerAttackSettings = attackSettings;
            PlayerAttackSettings.playerName = "AttackerTest";
            PlayerAttackSettings.team = Team.West;
            
            PlayerDefendSettings = defendSettings;
            PlayerDefendSettings.playerName = "DefenderTest";
            PlayerDefendSettings.team = Team.East;
        }

        /// <summary>
        /// Loads the map named by the most recent Setup call, then the hero chest map.
        /// </summary>
        public void LoadGameplay()
        {
            GameResources.LoadMap(MapName);
            GameResources.LoadHeroChestMap();
        }

        public void UnloadGameplay()
        {
            // The static instances are set to null explicitly because Unity's Destroy completes
            // only at the end of the frame; InitGameplay_Coroutine waits on the gameplay manager
            // instance becoming non-null again.
            Destroy(DestroyableSingleton<AvoidanceController>.instance);
            DestroyableSingleton<AvoidanceController>.instance = null;
            
            GameResources.UnloadMap();

            if (Player.LocalPlayer != null)
                Player.LocalPlayer.Destroy();

            if (Player.EnemyPlayer != null)
                Player.EnemyPlayer.Destroy();

            Destroy(DestroyableSingleton<GameplayManager>.instance);
            DestroyableSingleton<GameplayManager>.instance = null;
        }
        
        /// <summary>
        /// Returns at once; initialization continues over later frames in the coroutine.
        /// </summary>
        public void InitGameplay()
        {
            StartCoroutine(InitGameplay_Coroutine());
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so during a pause a 2 second delay lasts about 20000
        /// real seconds.
        /// </summary>
        public void UseAfterTime(float time, Action method)
        {
            StartCoroutine(UseAfterTimeCoroutine(time, method));
        }

        /// <summary>
        /// Extends the free compute window only when the new end is later than the current one.
        /// Example: at time 100 with the window ending at 100.5, a 1 second request moves the end
        /// to 101 and replaces the type, but a 0.2 second request leaves both unchanged. Listeners
        /// are notified in both cases.
        /// </summary>
        public void NotifyFreeComputeTime(float possibleTime, ComputeFreeType computeFreeType)
        {
            var endTime = possibleTime + Time.time;
            var hasGreatestEnd = endTime > EndFreeComputeTime;

            if (hasGreatestEnd)
            {
                EndFreeComputeTime = endTime;
                FreeComputeTimeType = computeFreeType;
            }

            // The check reads the stored type, so an AFK request that did not extend the window is
            // not reported, while a later non-AFK call during an AFK window still sends the
            // checkpoint.
            if (FreeComputeTimeType == ComputeFreeType.AFK &&
                GameStateManager.Current.Type == GameStateType.PlayingGameplay)
            {
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.Afk);
            }

            if (onFreeComputeTime != null)
	            onFreeComputeTime(possibleTime, computeFreeType, hasGreatestEnd);
        }

        public void StopPlayingLastBackgroundSound()
        {
            PersistentSingleton<GlobalAudioContainer>.instance.StopPlayingBackground();
        }


        public void OnApplicationQuit()
        {
			IsShuttingDown = true;
        }


        public void OnServerMaintenance(ServerMaintenanceData maintenanceData)
        {
            Debug.Log("GOT MAINTENANCE DATA");
            PersistentSingleton<ServerMaintenanceManager>.instance.OnServerMaintenance(maintenanceData);
            AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.ServerMaintenance);
        }

        /// <summary>
        /// Records real startup time, keeps the app running when unfocused, caps the frame rate at
        /// 60 and starts the FPS sampling coroutine on this object.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            AwakeTime = Time.realtimeSinceStartup;

            Application.runInBackground = true;
            Application.targetFrameRate = 60;
            
            FPSCounter = new FPSCounter();
            GameResources = gameObject.AddComponent<GameResources>();
            
            StartCoroutine(FPSCounter.Update());
        }

        protected void Update()
        {
            if (isGameplayPaused)
            {
                Time.timeScale = PausedTimeScale;
            }

            // Dividing by timeScale gives the unscaled frame time, so 0.025 means faster than 40
            // frames a second. The once-a-second gate uses scaled time, so while paused it fires
            // almost never. The check is skipped until the first gameplay load has happened.
            if (FPSCounter.current > 40f && 
                Time.deltaTime / Time.timeScale < 0.025f &&
                lastHighFPSCheck + 1f < Time.time &&
                LoadingGameplayState.WasFirstLoadingGameplay)
            {
                lastHighFPSCheck = Time.time;
                NotifyFreeComputeTime(1f, ComputeFreeType.HighFPS);
            }
        }

        /// <summary>
        /// Resuming here returns the time scale to 1 so a destroyed manager cannot leave the game
        /// nearly frozen.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            ResumeGameplay();
            
            GalmetecPrefs.SaveFileTimestamps();
        }
        
        // Helper Methods
        private float lastHighFPSCheck;

        /// <summary>
        /// Needs PlayerAttackSettings already set, as SetupCampaign does before loading the
        /// defender.
        /// </summary>
        void SetupForGameModeAttack(PlayerDefendSettings defendSettings, CampaignInitData campaignInitData)
        {
            PlayerAttackSettings.team = Team.West;
            PlayerAttackSettings.playerName = PersistentSingleton<BackendServices>.instance.User.Name;
            

            PlayerDefendSettings = defendSettings;
            // Mirroring works on a deep copy, so the container held in the static cache keeps its
            // original orientation when the same campaign is loaded again.
            PlayerDefendSettings = MirrorDefendSettings(PlayerDefendSettings);
            PlayerDefendSettings.playerName = campaignInitData.levelCodeName;
            PlayerDefendSettings.team = Team.East;
        }

        /// <summary>
        /// Puts the local user's defense on the West side against the campaign's attack settings on
        /// the East side, named after the level code.
        /// </summary>
        void SetupForGameModeDefend(PlayerAttackSettingsContainer attackSettingsContainer,
            CampaignInitData campaignInitData)
        {
            PlayerDefendSettings = User.LocalUser.DefendSettings.ToPlayerDefendSettings(User.LocalUser);
            PlayerDefendSettings.team = Team.West;
            PlayerDefendSettings.playerName = PersistentSingleton<BackendServices>.instance.User.Name;

            PlayerAttackSettings = attackSettingsContainer.attackSettings;
            PlayerAttackSettings.playerName = campaignInitData.levelCodeName;
            PlayerAttackSettings.team = Team.East;
        }

        /// <summary>
        /// Runs only after SetupCampaign's wait, once both settings exist. Attack campaigns
        /// register a battle with the backend before onSuccess; other modes call onSuccess directly
        /// without a null check.
        /// </summary>
        void SetupCampaignInternal(string levelCodeName, Action onSuccess, Action<BattleFailReason> onFail)
        {
			GameSetup.VictimEnemyOrCampaignId = levelCodeName;

			// The ignore list always starts with "Gold", "Exp" and "Gem" and adds the package name
			// of each card to earn. Those cards are read from GUIBuild.ExitScene's campaign data,
			// not looked up from levelCodeName.
			if (Singleton<GUIBuild>.instance != null)
			{
				var cardsToIgnore = new List<string>();
				
				cardsToIgnore.Add("Gold");
				cardsToIgnore.Add("Exp");
				cardsToIgnore.Add("Gem");
				
				foreach (string packCodeName in GUIBuild.ExitScene.campaignInitData.cardsToEarn)
					cardsToIgnore.Add(InitDataManager.instance.FindGameCard(packCodeName).PackageName);
				
				
				// The log lists the names space-separated with a trailing space, for example "Gold
				// Exp Gem " when there are no cards to earn.
				var str = new System.Text.StringBuilder();
				
				foreach (var t in cardsToIgnore)
				{
					str.Append(t);
					str.Append(" ");
				}
				
				Debug.Log("<color=green>Before adding cards to ignore in GameManager in SetupCampaignInternal(): </color>" + str);
				
				MaterialsManager.instance.AddCardsToIngoreWhenEnteringGameplay(cardsToIgnore.ToArray());
            }


            if (GameSetup != null)
            {
	            if (GameSetup.gameMode == GameMode.Attack)
	            {
		            PersistentSingleton<BackendServices>.instance.InitBattle(GameSetup.gameMode, GameSetup.enemyMode, levelCodeName, false,
			            battleId =>
			            {
				            onSuccess();
			            }, 
			            onFail);
	            }
				else
	            	onSuccess();
            }
            else
                Debug.LogError("Unable to get setup for " + levelCodeName);
        }

        /// <summary>
        /// Polls once a second until a gameplay manager exists, then initializes it with the
        /// settings prepared by a Setup method. Attack and playback start the match and play battle
        /// music; other modes enable the build manager and play menu music, in both cases only
        /// after the loading screen is hidden.
        /// </summary>
        private IEnumerator InitGameplay_Coroutine()
        {
            WaitForSeconds w = new WaitForSeconds(1f);

            while (DestroyableSingleton<GameplayManager>.instance == null)
            {
                yield return w;
            }

            DestroyableSingleton<GameplayManager>.instance.Initialize(this.GameSetup, this.PlayerDefendSettings, this.PlayerAttackSettings);

            if (GameSetup.gameMode == GameMode.Attack || GameSetup.isInPlaybackMode)
            {
                DestroyableSingleton<GameplayManager>.instance.StartGame();
                // Removing the handler before adding it keeps repeated initializations from
                // subscribing it twice.
                DestroyableSingleton<GameplayManager>.instance.onFinishGame -= OnGameplayFinishGame;
                DestroyableSingleton<GameplayManager>.instance.onFinishGame += OnGameplayFinishGame;

                while (PersistentSingleton<GlobalAudioContainer>.instance.battleAudio == null)
                {
                    Debug.Log("Waitning for GlobalAudioContainer.instance.battleAudio...");
                    yield return w;
                }

                while (LoadingScreen.instance.IsVisible)
                {
                    yield return w;
                }

                PersistentSingleton<GlobalAudioContainer>.instance.PlayBackground(PersistentSingleton<GlobalAudioContainer>.instance.battleAudio);
            }
            else
            {
                // This wait checks every frame, unlike the one-second polling used elsewhere in
                // the coroutine.
                while (DestroyableSingleton<BuildManager>.instance == null)
                {
                    yield return null;
                }

                DestroyableSingleton<BuildManager>.instance.Enable();

                while (PersistentSingleton<GlobalAudioContainer>.instance.menuAudio == null)
                {
                    Debug.Log("Waitning for GlobalAudioContainer.instance.menuAudio...");

                    yield return new WaitForSeconds(1f);
                }

                while (LoadingScreen.instance.IsVisible)
                {
                    yield return w;
                }

                PersistentSingleton<GlobalAudioContainer>.instance.PlayBackground(PersistentSingleton<GlobalAudioContainer>.instance.menuAudio);
            }

            // Sampling is tied to the mode active now and stops once the setup switches to another
            // mode.
            StartCoroutine(CountFPS(GameSetup.gameMode));
        }

        /// <summary>
        /// Clearing the replay here means a later match is no longer treated as playback data; the
        /// handler then detaches itself.
        /// </summary>
        private void OnGameplayFinishGame(float progress)
        {
            if (ReplayData != null)
            {
                ReplayData = null;
            }
            
			if (DestroyableSingleton<GameplayManager>.instance)
			{
				DestroyableSingleton<GameplayManager>.instance.onFinishGame -= OnGameplayFinishGame;
			}
        }

        /// <summary>
        /// Samples FPS every 10 seconds, for at most 100 samples, while the game mode stays the
        /// same, then reports the average. The first two samples are taken in the same frame, since
        /// the loop adds a sample before its first wait.
        /// </summary>
        private IEnumerator CountFPS(GameMode gameMode)
        {
            WaitForSeconds wait = new WaitForSeconds(10);
            float fpsSum = FPSCounter.FPS;
            int counter = 1;

            while (GameSetup.gameMode == gameMode && counter < 100)
            {
                fpsSum += FPSCounter.FPS;
                counter++;
                yield return wait;
            }

            // counter reaches 3 only after the loop survives one 10 second wait, so shorter
            // sessions send nothing; for example samples of 50, 50 and 56 report 52.
            if (counter > 2)
            {
                AnalyticsManager.SendFPS(gameMode.ToString(), fpsSum / counter);
            }
        }

        /// <summary>
        /// The action runs once after the scaled delay, even if the manager's state has changed in
        /// the meantime.
        /// </summary>
        private IEnumerator UseAfterTimeCoroutine(float time, Action method)
        {
            yield return new WaitForSeconds(time);

            method();
        }
    }
}
