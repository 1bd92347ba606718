/*
 * Runs one battle from setup to result. Initialize moves the attacker spawn point past the
 * defender's furthest entity, creates both players and chooses live play or replay playback.
 * StartGame then goes through a mode-dependent start step: it starts the replay, skips the
 * backend, or asks the backend to load the battle. When that step succeeds, entities are activated
 * and the battle clock waits for the portal to settle. A polling coroutine and entity-death events
 * end the battle through FinishGame, which snapshots the result, reports it once and clears the
 * entity factory. Shared state lives in singletons and the static Player.LocalPlayer and
 * Player.EnemyPlayer slots, so Initialize must run before StartGame.
 */
namespace Core
{
    using Core.Enums;
    using Core.Factory;
    using Core.InGameModels;
    using Core.Delegates;
    using Core.InGameModels.Skills;
    using Core.Models;
    using Core.Settings;
    using Core.InitData;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Assets.Scripts.Utilities.ReplaySystem2;
    using Assets.Scripts.Utilities.ReplaySystem2.Structures;
    using UnityEngine.Assertions;
    using UnityEngine.AI;
    using ZenleRix;

    /// <summary>
    /// Scene-bound singleton that owns the state of one battle. Callers reach it through
    /// DestroyableSingleton&lt;GameplayManager&gt;.instance, which the static IsInReplay also
    /// reads, so that property needs a live instance.
    /// </summary>
    [DefaultValueOnAppResetClass]
    public class GameplayManager : DestroyableSingleton<GameplayManager>
    {
        /// <summary>
        /// Gap, in world units, added beyond the defender entity furthest from the defender spawn
        /// when the attacker spawn point is placed.
        /// </summary>
        private const float distanceFromLastBuilding = 28f;
        /// <summary>
        /// Larger gap used instead of the usual one while the local user is still in the tutorial,
        /// up to and including the FirstBoss_Defense stage.
        /// </summary>
        private const float distanceFromLastBuilding_FirstTutorialMission = 50f;
        public static event Action<GameplayManager> onAnyGameplayManagerInitialized;
        public event Action<float> onFinishGame;
        public event Action<bool> onDBEndBattle;
        public event Action onDBEndBattleSuccess;
        public event Action onDBEndBattleFail;
        public Transform westSpawnPoint;
        public Transform eastSpawnPoint;
        public PortalController portalPrefab;
        private bool isGameInitialized = false;
        private bool isGameStarted = false;
        private bool isGameFinished = false;
        private float lastCollectableDropProgress = 0f;
        /// <summary>
        /// Set once an end-of-battle report has gone out, or up front in TestPvE mode where none is
        /// sent, so FinishGame requests DBTryEndBattle at most once.
        /// </summary>
        private bool hasBattleEndDBSent = false;
        /// <summary>
        /// Highest star count already reported to the backend during the battle; BattleTimeControl
        /// compares against it to avoid repeat reports.
        /// </summary>
        private int lastStarAchived = 0;

        public bool IsGameInitialized { get { return isGameInitialized; } }
        /// <summary>
        /// Static shortcut that reads the singleton instance, so it throws if no GameplayManager
        /// exists yet.
        /// </summary>
        public static bool IsInReplay { get { return DestroyableSingleton<GameplayManager>.instance.PlayMode == PlayMode.Playback; } }
        public bool IsGameStarted { get { return isGameStarted; } }
        public bool IsGameFinished { get { return isGameFinished; } }
        public GameSetup GameSetup { get; private set; }
        public Player EastPlayer { get; private set; }
        public Player WestPlayer { get; private set; }
        public PlayerAttackSettings AttackSettings { get; private set; }
        public PlayerDefendSettings DefendSettings { get; private set; }
        public Recorder Recorder { get; private set; }
        public Playbacker Playbacker { get; private set; }
        public PlayMode PlayMode { get; private set; }
        public float StartBattleTime { get; private set; }
        /// <summary>
        /// Uses the same clock that StartBattleTimer used to stamp StartBattleTime. Replays follow
        /// scaled game time, while live play uses real time, which keeps counting when timeScale
        /// changes. For example, a start stamp of 100 and a realtimeSinceStartup of 145 give 45
        /// seconds elapsed.
        /// </summary>
        public float CurrentBattleTime { get { return (PlayMode == PlayMode.Playback ? Time.time : Time.realtimeSinceStartup) - StartBattleTime; } }
        public float BattleTimeLimit { get; private set; }
        /// <summary>
        /// With a 180-second limit and 45 seconds elapsed this is 135. It becomes negative once the
        /// limit passes, and it stays infinite when BattleTimeLimit is PositiveInfinity.
        /// </summary>
        public float BattleTimeLeft { get { return BattleTimeLimit - CurrentBattleTime; } }
        public PlayerDefender PlayerDefender { get; private set; }
        public PlayerAttacker PlayerAttacker { get; private set; }
        public float FinalDestructionProgress { get; private set; }
        public float FinalBattleTime { get; private set; }

        private List<Player> players = new List<Player>();
        private int lastSpawnDropId = -1;

        #region Battle Takeover resources

        public string DBBattleId { get; set; }
        // are battle info send to DB?
        public bool IsDBModeEnabled { get; private set; }
        /// <summary>
        /// After Initialize this holds the same object as PlayerDefender, because it is assigned
        /// the result of CreatePlayer(defendSettings).
        /// </summary>
        public PlayerDefender DefenderPlayer { get; set; }
        public PlayerAttacker AttackerPlayer { get; set; }
        /// <summary>
        /// Handle to the running StartPlayback coroutine. It is non-null only while a replay is
        /// stepping, and both DBTryStartBattle and CheckForPlayback test it.
        /// </summary>
        Coroutine playbackCoroutine;

        #endregion

        /// <summary>
        /// If true. Start battle command went to server and was executed.
        /// </summary>
        public bool IsDbBattleStarted { get; private set; }
        public bool HasTimeEnded { get; private set; }

        /// <summary>
        /// The thresholds are strict. 0.5 gives 0 stars, 0.51 and 0.75 give 1, 0.76 and 0.99 give
        /// 2, and only values above 0.99 give 3.
        /// </summary>
        public static int CalcStarsForDestructionProgress(float progress)
        {
            if (progress > 0.99f)
            {
                return 3;
            }
            else if (progress > 0.75f)
            {
                return 2;
            }
            else if (progress > 0.5f)
            {
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// Resets per-battle state and builds both players; it must be called before StartGame. The
        /// order matters: the entity factory, entity ids and random tables are reset before any
        /// player exists, and UpdateAttackerSpawnPoint moves the spawn Transform before
        /// CreatePlayer reads its position.
        /// </summary>
        public void Initialize(GameSetup setup, PlayerDefendSettings defendSettings, PlayerAttackSettings attackSettings)
        {
            Debug.Log("Gameplay Inited: " + setup);
            StaticSingleton<EntityFactory>.Instance.Clear();

            isGameStarted = false;
            isGameFinished = false;
            IsDbBattleStarted = false;

            GameSetup = setup;
            Entity.ResetEntityIdentificator();
            // The PlayMode chosen here controls every later branch: the clock source, whether the
            // backend is contacted, and whether the disconnect check in Update runs.
            PlayMode = (setup.isInPlaybackMode ? PlayMode.Playback : PlayMode.PvP);
            RandomPool.ClearRandomTabs();
            EntityAndSpellAnalytics.Reset();

            if (PlayMode == PlayMode.Playback)
            {
                ReplayData replayData = PersistentSingleton<GameManager>.instance.ReplayData;
                // The Playbacker is built from the replay data held by GameManager. It receives
                // its players only after both have been created below.
                this.Playbacker = new Playbacker(replayData);
            }
            else if (PlayMode == PlayMode.PvP)
            {
                // In live play a fresh random table is generated here; StartRecording later
                // snapshots this same table into the recording.
                Randomizer.RefreshRandomTab();
            }

            DefendSettings = defendSettings;
            AttackSettings = attackSettings;
            // Must run after DefendSettings and AttackSettings are assigned, because it reads
            // both.
            UpdateAttackerSpawnPoint();

            DefenderPlayer = CreatePlayer(defendSettings) as PlayerDefender;
            AttackerPlayer = CreatePlayer(attackSettings) as PlayerAttacker;
            if (PlayMode == PlayMode.Playback)
            {
                Playbacker.SetPlayers(AttackerPlayer, DefenderPlayer);
            }

            isGameInitialized = true;
            isGameStarted = false;
            isGameFinished = false;

            // Global death hook that lets OnAnyEntityDie end the battle. OnDestroy removes it
            // again.
            Entity.onAnyEntityDie += OnAnyEntityDie;

            // A spell card count reaching zero triggers another check of whether the attacker has
            // lost.
            AttackerPlayer.onSpellCardCountChanged += OnAttackerSpellCardsCountChanged;
            if (onAnyGameplayManagerInitialized != null)
            {
                onAnyGameplayManagerInitialized(this);
            }
        }

        /// <summary>
        /// Raises the backend's disconnected-popup flag, records the reason string, and pauses
        /// gameplay. It does not finish the battle itself.
        /// </summary>
        public void ForceDisconnectFromGame()
        {
            Debug.LogWarning("Disconnected from game");
            PersistentSingleton<BackendServices>.instance.ForceShowDisconnectedPopup = true;
            PersistentSingleton<BackendServices>.instance.ForceShowDisconnectedPopupReason = "ForceDisconnectFromGame";
            GameManager.PauseGameplay();
        }

        /// <summary>
        /// Starts the game.
        /// </summary>
        public void StartGame()
        {
            // The game starts only if the start step calls StartGameAfterSuccessfulDBStart; the
            // paths that do not call it leave IsGameStarted false.
            DBTryStartBattle(StartGameAfterSuccessfulDBStart);
        }

        /// <summary>
        /// Ends the battle, and is safe to call repeatedly because later calls return at the first
        /// check. It can be reached from time-out, entity deaths, a failed start, or a cancelled
        /// surrender prompt.
        /// </summary>
        public void FinishGame()
        {
            if (isGameFinished)
            {
                return;
            }
            // An open surrender prompt is cancelled so it cannot act after the battle has ended.
            if (PopupWindow.instance.CurrentPopupMessage != null && PopupWindow.instance.CurrentPopupMessage.popupCase == PopupCase.Surrender)
            {
                PopupWindow.instance.CurrentPopupMessage.Cancel();
            }
            // Forcing a refresh makes the stored final progress reflect the latest entity state
            // rather than a cached value.
            FinalDestructionProgress = CalcDestructionProgress(true);
            FinalBattleTime = CurrentBattleTime;
            // Restores normal speed in case the battle ended while time was scaled.
            Time.timeScale = 1f;
            // The flag is set before listeners are notified, so anything they trigger that calls
            // FinishGame again returns at once.
            isGameFinished = true;
            if (onFinishGame != null)
            {
                onFinishGame(FinalDestructionProgress);
            }
            if (!hasBattleEndDBSent)
            {
                DBTryEndBattle();
            }
            // At full destruction, every defender unit that is not yet dead, other than buildings
            // and obstacles, has its LostLife set to its MaxLife before the factory is cleared.
            if (FinalDestructionProgress >= 0.9999f)
            {
                foreach (Entity entity in StaticSingleton<EntityFactory>.Instance.GetEntitiesOfTeam(PlayerDefender.Team))
                {
                    if (entity.State != EntityState.Dead)
                    {
                        if (!entity.IsBuilding && !entity.IsObstacle)
                        {
                            entity.LostLife = entity.MaxLife;
                        }
                    }
                }
            }
            // Empties the entity factory last, after the loop above has finished reading its
            // entities.
            StaticSingleton<EntityFactory>.Instance.Clear();
        }

        public void FinishAudio()
        {
            StartCoroutine(FinishAudio_COroutine());
        }

        /// <summary>
        /// Stops the background track and, outside replays, plays the win sound for progress of 0.5
        /// or more and the lose sound otherwise. FX volume is then muted for one second and
        /// restored to the saved value.
        /// </summary>
        private IEnumerator FinishAudio_COroutine()
        {
            PersistentSingleton<GameManager>.instance.StopPlayingLastBackgroundSound();

            if (!IsInReplay)
            {
                if (FinalDestructionProgress >= 0.5f)
                {
                    PersistentSingleton<GlobalAudioContainer>.instance.PlayWin();
                }
                else
                {
                    PersistentSingleton<GlobalAudioContainer>.instance.PlayLose();
                }
            }
            float fxVolume = Singleton<AudioPool>.instance.GetCategoryVolume(AudioCategoryType.FX);
            Singleton<AudioPool>.instance.SetCategoryVolume(AudioCategoryType.FX, 0.0f);
            yield return new WaitForSeconds(1.0f);
            Singleton<AudioPool>.instance.SetCategoryVolume(AudioCategoryType.FX, fxVolume);
        }

        /// <summary>
        /// Builds the attacking player on a new GameObject. Whichever side is West becomes
        /// Player.LocalPlayer and East becomes Player.EnemyPlayer, whatever its role. The player is
        /// placed at its team's spawn point, initialised from the settings, and added to the
        /// players list that start-up and recording use.
        /// </summary>
        public Player CreatePlayer(PlayerAttackSettings setting)
        {
            Debug.Log("Creating attacking player: " + setting.playerName);
            Team team = setting.team;
            GameObject playerGO = new GameObject("_" + setting.playerName);
            var player = playerGO.AddComponent<PlayerAttacker>();
            if (team == Team.East)
            {
                EastPlayer = player;
                Player.EnemyPlayer = player;
            }
            else
            {
                WestPlayer = player;
                Player.LocalPlayer = player;
            }
            player.Team = team;
            player.transform.position = team == Team.East ? eastSpawnPoint.position : westSpawnPoint.position;
            player.Init(setting);
            players.Add(player);

            PlayerAttacker = player;

            return player;
        }

        /// <summary>
        /// Destruction progress is always measured on the defender's side.
        /// </summary>
        public float CalcDestructionProgress(bool forceRefresh = false)
        {
            return PlayerDefender.CalcDestructionProgress(forceRefresh);
        }

        public List<int> GetTriggeredTraps()
        {
            return PlayerDefender.GetTriggeredTraps();
        }

        /// <summary>
        /// The battle counts as ready once the defender has created at least as many entities as
        /// its settings list and a local player exists. It is false before Initialize, when
        /// GameSetup is still null.
        /// </summary>
        public bool CheckIfGameIsReadyToShow()
        {
            if (GameSetup == null)
            {
                return false;
            }
            return PlayerDefender != null && PlayerDefender.Entities != null && PlayerDefender.Entities.Count >= PlayerDefender.Settings.entities.Count && Player.LocalPlayer != null;
        }

        /// <summary>
        /// Returns null for any team other than East or West.
        /// </summary>
        public Player GetPlayer(Team team)
        {
            if (team == Team.East)
            {
                return EastPlayer;
            }
            else if (team == Team.West)
            {
                return WestPlayer;
            }

            return null;
        }

        /// <summary>
        /// Undoes the subscriptions made in Initialize and drops onFinishGame listeners before the
        /// base singleton teardown runs.
        /// </summary>
        protected override void OnDestroy()
        {
            Entity.onAnyEntityDie -= OnAnyEntityDie;
            if (AttackerPlayer != null)
            {
                AttackerPlayer.onSpellCardCountChanged -= OnAttackerSpellCardsCountChanged;
            }
            onFinishGame = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Moves the attacker's spawn Transform itself, so the new position stays in the scene and
        /// CreatePlayer places the attacker there. It returns early with only a logged error when
        /// DefendSettings is null.
        /// </summary>
        void UpdateAttackerSpawnPoint()
        {
            if (DefendSettings == null)
            {
                Debug.LogError("Null DefendSettings");
                return;
            }

            User defenderUser = DefendSettings.GetUser();
            Transform attackerSpawnPoint = AttackSettings.team == Team.West ? westSpawnPoint : eastSpawnPoint;
            Transform defenderSpawnPoint = AttackSettings.team == Team.West ? eastSpawnPoint : westSpawnPoint;

            // Unit vector pointing from the defender spawn toward the attacker spawn. The attacker
            // is pushed out along this line.
            Vector3 direction = (attackerSpawnPoint.position - defenderSpawnPoint.position).normalized;

            // find defender bbox
            float maxDistanceSqr = 0;
            Vector2 defenderPosition = defenderSpawnPoint.position.ToVec2XZ();
            // Finds the defender entity furthest from the defender spawn on the XZ plane,
            // comparing squared distances so that only one square root is needed. Null entries are
            // logged and skipped.
            foreach (EntityInstance entityInstance in DefendSettings.entities)
            {
                if (entityInstance == null)
                {
                    Debug.LogErrorFormat("Null entity in DefendSettings of player: {0}", DefendSettings.playerName);
                    continue;
                }
                float distSqr = (entityInstance.Position2D - defenderPosition).sqrMagnitude;
                if (distSqr > maxDistanceSqr)
                {
                    maxDistanceSqr = distSqr;
                }
            }
            float maxDistance = Mathf.Sqrt(maxDistanceSqr);
            float additionalDistance = !User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage <= (int)Enums.TutorialStage.FirstBoss_Defense ? distanceFromLastBuilding_FirstTutorialMission : distanceFromLastBuilding;
            // For example, a furthest squared distance of 400 gives 20, plus 28 places the
            // attacker 48 units from the defender spawn. With no entities the attacker sits just
            // 28 units away, or 50 during the early tutorial.
            attackerSpawnPoint.position = defenderSpawnPoint.position + direction * (maxDistance + additionalDistance);

            //align z-coordinates of attacker spawn to path 
            float z_fit = MainInGamePath.instance.FindClosestZPos(attackerSpawnPoint.position.x);
            attackerSpawnPoint.position = new Vector3(attackerSpawnPoint.position.x, attackerSpawnPoint.position.y, z_fit);
            // find navmesh position
            NavMeshHit hit1;

            // Searches for a point on the navmesh within 10 units first, then within 100. If both
            // searches fail, the snapped position is kept and a warning is logged.
            if (NavMesh.SamplePosition(attackerSpawnPoint.position, out hit1, 10, NavMesh.AllAreas))
            {
                attackerSpawnPoint.position = hit1.position;
            }
            else if (NavMesh.SamplePosition(attackerSpawnPoint.position, out hit1, 100, NavMesh.AllAreas))
            {
                attackerSpawnPoint.position = hit1.position;
            }
            else
            {
                Debug.LogWarning("Unable to find good position on navmesh for spawnpoint");
            }
        }

        /// <summary>
        /// Only a live battle that has started and not finished is checked. Replays never
        /// disconnect.
        /// </summary>
        private void Update()
        {
            // Check for disconnection from the game:
            if (isGameFinished || !isGameStarted || PlayMode == PlayMode.Playback)
            {
                return;
            }
            // If disconnected for 20 seconds - leave gameplay
            if (!GameManager.isGameplayPaused && PersistentSingleton<BackendServices>.instance.IsEnabled && PersistentSingleton<BackendServices>.instance.DisconnectTime > 20)
            {
                ForceDisconnectFromGame();
            }
        }

        #region Main logic

        /// <summary>
        /// Success callback of DBTryStartBattle. It activates every player's entities and
        /// controllers, sets up off-mesh links if that controller exists, and picks the time limit.
        /// The clock itself is not started here: WaitForPortal defers it until the portal settles.
        /// </summary>
        private void StartGameAfterSuccessfulDBStart()
        {
            foreach (Player player in players)
            {
                player.InitEntities();
                player.EnableEntityControllers();
            }
            if (DestroyableSingleton<OffMeshLinkController>.instance != null)
            {
                DestroyableSingleton<OffMeshLinkController>.instance.Initialize();
            }
            isGameStarted = true;
            HasTimeEnded = false;

            // calc battle time limit
            if (GameSetup.gameMode == GameMode.Campaign && GameSetup.enemyMode == EnemyMode.Campaign)
            {
                // Campaign levels take their limit from the campaign entry named after the
                // defender.
                BattleTimeLimit = PersistentSingleton<InitDataManager>.instance.FindCampaign(DefendSettings.playerName).battleTimeLimit;
            }
            else if (GameSetup.gameMode == GameMode.Campaign && GameSetup.enemyMode == EnemyMode.PvP)
            {
                // Campaign battles against other players take their limit from the defender's
                // level configuration.
                PlayerLevelConfig playerLevelConfig = PersistentSingleton<InitDataManager>.instance.GetPlayerLevelConfig(DefendSettings.userLevel);
                BattleTimeLimit = playerLevelConfig.defenseTimeLimit;
            }
            else
            {
                Debug.LogWarning("Unlimited battle time");
                // With an infinite limit BattleTimeLeft never drops below zero, so only entity
                // deaths can end the battle.
                BattleTimeLimit = float.PositiveInfinity;
            }

            StartCoroutine(WaitForPortal());
        }

        /// <summary>
        /// Checks every 0.05 seconds. When time runs out it finishes the game and stops looping.
        /// HasTimeEnded is set only after FinishGame returns, so onFinishGame listeners still see
        /// it as false.
        /// </summary>
        private IEnumerator BattleTimeControl()
        {
            WaitForSeconds waitTime = new WaitForSeconds(0.05f);
            
            while (true)
            {
                yield return waitTime;
                if (BattleTimeLeft < 0)
                {
                    FinishGame();
                    HasTimeEnded = true;
                    break;
                }

				float winProgress = CalcDestructionProgress(true);

                int stars = CalcStarsForDestructionProgress(winProgress);
				// Only the step from 0 to 1 star sends a report. For example, progress 0.6 gives 1
				// star, lastStarAchived moves from 0 to 1 and one report goes out. Later values of
				// 2 or 3 stars fail the stars <= 1 test.
				if (stars > lastStarAchived && (stars <= 1) && (stars > 0))
				{
                    lastStarAchived = stars;
					DBTryReportBattleProgress (winProgress);
				}
            }
        }

        #endregion

        #region Battle Takeover logic
        /// <summary>
        /// Picks how the battle begins. A replay starts stepping once, TestPvE skips the backend,
        /// and other campaign battles ask the backend to load the battle. onSucceeded runs only in
        /// these branches, and in the backend branch only when the load succeeds.
        /// </summary>
        private void DBTryStartBattle(Action onSucceeded)
        {
            GameFlowAnalyser.RegisterFlowPoint("GameplayManager::DBTryStartBattle");
            if (Playbacker != null && PlayMode == PlayMode.Playback && playbackCoroutine == null)
            {
                Playbacker.Prepare();
                playbackCoroutine = StartCoroutine(StartPlayback(Playbacker));
                GameFlowAnalyser.RegisterEndFlowPoint("GameplayManager::DBTryStartBattle", true);
                
                if (onSucceeded != null)
                {
                    onSucceeded();
                }
            }
            else if (GameSetup.gameMode == GameMode.Campaign && GameSetup.enemyMode == EnemyMode.TestPvE)
            {
                // TestPvE battles send nothing: DB mode stays off, and hasBattleEndDBSent is set
                // so FinishGame never tries to report.
                IsDBModeEnabled = false;
                hasBattleEndDBSent = true;
                GameFlowAnalyser.RegisterEndFlowPoint("GameplayManager::DBTryStartBattle", true);
                if (onSucceeded != null)
                {
                    onSucceeded();
                }
            }
            else if (GameSetup.gameMode == GameMode.Campaign)
            {
                // The backend is contacted for campaign levels or when the defender is a different
                // user from the attacker. The id sent is the level name for campaign levels and
                // the user id otherwise.
                if (GameSetup.enemyMode == EnemyMode.Campaign || DefendSettings.GetUser().UserId != AttackSettings.GetUser().UserId)
                {
                    IsDBModeEnabled = true;
                    hasBattleEndDBSent = false;
                    string enemyIdOrCodenameToDB = GameSetup.enemyMode == EnemyMode.Campaign ? DefendSettings.playerName : DefendSettings.GetUser().UserId;
                    if (PersistentSingleton<BackendServices>.instance.IsEnabled)
                    {
                        PersistentSingleton<BackendServices>.instance.LoadBattle(delegate
                        {
                            // The battle id is read from the local user after the load returns,
                            // and only then does recording start and the game proceed.
                            DBBattleId = User.LocalUser.LastBattleId;
                            StartRecording();
                            GameFlowAnalyser.RegisterEndFlowPoint("GameplayManager::DBTryStartBattle", true);
                            if (onSucceeded != null)
                            {
                                onSucceeded();
                            }
                        }, OnDBStartBattleFail);

                        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.Battle);
                    }
                }
            }
        }

        /// <summary>
        /// Turns DB mode off first, so the FinishGame call below sends no end-of-battle report.
        /// Players who have finished the tutorial get a normal finish, while tutorial players are
        /// disconnected instead. Either way the failure screen offers a way back to the building
        /// game through the loading state.
        /// </summary>
        private void OnDBStartBattleFail(BattleFailReason reason)
        {
            Debug.Log("GameplayManager OnDBStartBattleFail, reason: " + reason);
            IsDBModeEnabled = false;

            if (User.LocalUser.TutorialFinished)
            {
            FinishGame();
            }
            else
            {
                ForceDisconnectFromGame();
            }

            PersistentSingleton<GUICommon>.instance.cantStartBattle.OnPvpFail(reason, 
                delegate {
                    PersistentSingleton<GameManager>.instance.SetupBuildGame();
                    GameStateManager.GoToState(GameStateType.LoadingGameplay);
                });
        }

        /// <summary>
        /// Recording happens only in PvP and starts at most once per Recorder. The random table is
        /// captured at index 0 and a time mark is taken, so a replay can reproduce the same random
        /// rolls.
        /// </summary>
        private void StartRecording()
        {
            if (Recorder == null && GameSetup.enemyMode == EnemyMode.PvP)
            {
                Debug.Log("Start recording");
                Recorder = new Recorder(players);
                StaticClassRecordInfo.Instance.RandomTabSnap(Randomizer.RandomTab, 0);
                Recorder.MakeTimeMark(Time.time);
            }
        }

        /// <summary>
        /// Advances the replay at the Playbacker's own frequency. The loop has no exit of its own,
        /// and StopPlaybackAndEndBattle stops it through StopCoroutine.
        /// </summary>
        IEnumerator StartPlayback(Playbacker playbacker)
        {
            while (playbacker != null)
            {
                playbacker.Step(Time.time);
                yield return new WaitForSeconds(playbacker.playbackFreq);
            }
        }

        /// <summary>
        /// During a replay, CheckForPlayback stops playback and nothing is reported. Otherwise,
        /// with DB mode and the backend both enabled, the current progress and triggered traps are
        /// sent. Only a failure callback is supplied, and it raises the fail and end events with
        /// false.
        /// </summary>
        private void DBTryReportBattleProgress(float winProgress)
        {
			if (CheckForPlayback())
				return;
			if (IsDBModeEnabled)
            {
                int[] triggeredTraps = GetTriggeredTraps().ToArray();  
                if (PersistentSingleton<BackendServices>.instance.IsEnabled)
                {
                    PersistentSingleton<BackendServices>.instance.ReportBattleProgress(winProgress, triggeredTraps, null, delegate
                    {
                        if (onDBEndBattleFail != null)
                        {
                            onDBEndBattleFail();
                        }

                        if (onDBEndBattle != null)
                        {
                            onDBEndBattle(false);
                        }

                        Debug.Log("EndBattle failed, triggeredTraps.len = " + triggeredTraps.Length);
                    });
				}
			}
		}

        /// <summary>
        /// Sends the final result once. hasBattleEndDBSent is set before the backend check, so even
        /// a skipped send counts as sent. Both deck powers are measured at the current battle time
        /// and sent with progress, triggered traps and the chest flag.
        /// </summary>
        private void DBTryEndBattle()
        {
			if (CheckForPlayback())
				return;
			if (IsDBModeEnabled)
			{
                hasBattleEndDBSent = true;

                int[] triggeredTraps = GetTriggeredTraps().ToArray();
                if (PersistentSingleton<BackendServices>.instance.IsEnabled)
                {
                    double defendDeckPower;
                    double attackDeckPower;
                    CalcFinalDeckPowers(out defendDeckPower, out attackDeckPower);
                    
                    bool gotChest = CheckIfIsPossibilityToTakeChest();
                    PersistentSingleton<BackendServices>.instance.EndBattle(FinalDestructionProgress, triggeredTraps, attackDeckPower, defendDeckPower, gotChest, delegate
                    {
                        // On success a PvP recording is saved and flagged true, the Recorder is
                        // released, and the players list is emptied. The success event is raised
                        // before the end event.
                        if (Recorder != null && GameSetup.enemyMode == EnemyMode.PvP)
                        {
                            Recorder.SaveAndRemoveEventHandlers(true);
                            Recorder = null;
                            players.Clear();
                        }

						if (onDBEndBattleSuccess != null)
						{

                            onDBEndBattleSuccess();
						}

						if (onDBEndBattle != null)
						{
	                        onDBEndBattle(true);
						}
					}, delegate
					{
						// On failure the recording is still saved, but flagged false. Listeners
						// get the fail and end events, and the popup's OK button restarts the
						// application.
						if (Recorder != null && GameSetup.enemyMode == EnemyMode.PvP)
						{
							Recorder.SaveAndRemoveEventHandlers(false);
							Recorder = null;
							players.Clear();
						}

						if (onDBEndBattleFail != null)
						{
							onDBEndBattleFail();
						}

						if (onDBEndBattle != null)
						{
							onDBEndBattle(false);
						}

						PopupMessage messageInfo = new PopupMessage()
						{
							OKText = "OK",
						    textContent = "Failed to end battle!",
							Title = "Error",
							onOK = delegate
							{
							    BackendServices.RestartApplicationFromPupup("Failed to end PVP battle");
                            }
                        };
		                
						PopupWindow.Show(messageInfo);

						Debug.Log("EndBattle failed, triggeredTraps.len = " + triggeredTraps.Length);
					});

                    // Analytics are sent as soon as the request is issued, without waiting for its
                    // result. PvP reports the arena and campaign reports the defender's name.
                    if (GameSetup.enemyMode == EnemyMode.PvP)
                    {
                        RealtimeAnalyticsManager.SendBattlePvpEnd(User.LocalUser.GetCurrentArena().arenaCodeName, FinalDestructionProgress, attackDeckPower, defendDeckPower);
                    }
                    else
                    {
                        RealtimeAnalyticsManager.SendBattleCamapignEnd(this.DefenderPlayer.PlayerName, FinalDestructionProgress, attackDeckPower, defendDeckPower);
                    }
				}
			}
		}

        /// <summary>
        /// A chest is possible only at 0.999 progress or more, when the local user has a free chest
        /// slot and the defender has a user record holding at least one chest.
        /// </summary>
        bool CheckIfIsPossibilityToTakeChest()
        {
            if (FinalDestructionProgress < 0.999f)
            {
                return false;
            }

            if (User.LocalUser.HasAnyChestSlotFree())
            {
                if (this.DefendSettings.GetUser() == null)
                {
                    return false;
                }
                return this.DefendSettings.GetUser().HasAnyChest();
            }
            return false;

        }

        /// <summary>
        /// Any exception while computing the deck powers is logged, and both powers fall back to 0,
        /// so the end-of-battle report still goes out.
        /// </summary>
        void CalcFinalDeckPowers(out double defendDeckPower, out double attackDeckPower)
        {
            try
            {
                defendDeckPower = PlayerDefender.Settings.CalcDeckPower(CurrentBattleTime);
                attackDeckPower = PlayerAttacker.Settings.CalcDeckPower(CurrentBattleTime);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                defendDeckPower = 0; attackDeckPower = 0;
            }
        }

        /// <summary>
        /// Returns true while a replay is stepping, after scheduling its shutdown. Callers then
        /// skip every backend report.
        /// </summary>
        private bool CheckForPlayback()
        {
            if (Playbacker != null && PlayMode == PlayMode.Playback && playbackCoroutine != null)
            {
                StartCoroutine(StopPlaybackAndEndBattle());
                return true;
            }
            return false;

        }
        #endregion

        #region Portal and Time control
        /// <summary>
        /// Polls every 0.1 seconds until a portal exists, then waits for its BecomingInvisible to
        /// Static transition to start the clock. The handler is declared before it is assigned so
        /// it can remove itself and fire only once.
        /// </summary>
        private IEnumerator WaitForPortal()
        {
            while (DestroyableSingleton<PortalController>.instance == null)
            {
                yield return new WaitForSeconds(0.1f);
            }
            Action<PortalState, PortalState> trigger = null;
            trigger = (oldState, newState) =>
            {
                if (oldState == PortalState.BecomingInvisible && newState == PortalState.Static)
                {
                    StartBattleTimer();
                    DestroyableSingleton<PortalController>.instance.onPortalStateChange -= trigger;
                }
            };
            DestroyableSingleton<PortalController>.instance.onPortalStateChange += trigger;
        }

        /// <summary>
        /// Stamps the start time on the clock that CurrentBattleTime uses. Replays return before
        /// time control starts, so they are never ended by the limit.
        /// </summary>
        private void StartBattleTimer()
        {
            StartBattleTime = PlayMode == PlayMode.Playback ? Time.time : Time.realtimeSinceStartup;

            if (PlayMode == PlayMode.Playback)
            {
                return;
            }

            if (GameSetup.gameMode == GameMode.Campaign)
            {
                if (GameSetup.enemyMode == EnemyMode.TestPvE)
                {
                    BattleTimeLimit = Time.realtimeSinceStartup + 600;
                }
                else if (PersistentSingleton<BackendServices>.instance.IsEnabled)
                {
                    // Uses the same rule as DBTryStartBattle. The backend is told the battle has
                    // started, and IsDbBattleStarted turns true only when that call succeeds; a
                    // failure goes to OnDBStartBattleFail.
                    if (GameSetup.enemyMode == EnemyMode.Campaign || DefendSettings.GetUser().UserId != AttackSettings.GetUser().UserId)
                    {
                        PersistentSingleton<BackendServices>.instance.StartBattle(delegate { IsDbBattleStarted = true; }, OnDBStartBattleFail);
                        TryTriggerFTUEHeroSkill();
                    }
                    else
                    {
						Debug.LogError("Unable to find proper condition for start battle");
                    }
                }
            }

            StartCoroutine(BattleTimeControl());
        }

        /// <summary>
        /// Triggers the hero-skill tutorial event only in the campaign level stored at index 1 of
        /// CampaignSettings, and only when the FTUE manager allows it.
        /// </summary>
        private void TryTriggerFTUEHeroSkill()
        {
            if (!PersistentSingleton<FTUEEventsManager>.instance.CanTriggerEvent(FTUEEventType.HeroSkill, true))
            {
                return;
            }

            if (GameSetup.enemyMode == EnemyMode.Campaign
                && this.PlayerDefender.PlayerName == PersistentSingleton<InitDataManager>.instance.CampaignSettings[1].levelCodeName)
            {
                PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(FTUEEventType.HeroSkill);
            }
        }

        private IEnumerator DelayedTriggerFTUEHeroSkill()
        {
            yield return new WaitForSeconds(5);
            PersistentSingleton<FTUEEventsManager>.instance.TryTriggerEvent(FTUEEventType.HeroSkill);
        }

        /// <summary>
        /// After half a second, stops the stepping coroutine and releases the Playbacker along with
        /// its event hooks. Clearing both fields makes CheckForPlayback return false afterwards.
        /// </summary>
        private IEnumerator StopPlaybackAndEndBattle()
        {
            yield return new WaitForSeconds(0.5f);
            StopCoroutine(playbackCoroutine);
            playbackCoroutine = null;
            Playbacker.StopAndRemoveEvents();
            Playbacker = null;
        }
        #endregion

        #region Events
        /// <summary>
        /// Builds the defending player; this mirrors the attacker version in team slots, spawn
        /// placement and list registration. The result is also stored as PlayerDefender, which
        /// progress and trap queries read.
        /// </summary>
        Player CreatePlayer(PlayerDefendSettings setting)
        {
            Debug.Log("Creating defending player: " + setting.playerName);
            Team team = setting.team;
            GameObject playerGO = new GameObject("_" + setting.playerName);
            var player = playerGO.AddComponent<PlayerDefender>();
            if (team == Team.East)
            {
                EastPlayer = player;
                Player.EnemyPlayer = player;
            }
            else
            {
                WestPlayer = player;
                Player.LocalPlayer = player;
            }
            player.Team = team;
            player.transform.position = team == Team.East ? eastSpawnPoint.position : westSpawnPoint.position;
            player.Init(setting);
            players.Add(player);
            PlayerDefender = player;

            return player;
        }

        /// <summary>
        /// A wiped-out team ends the battle at once; any team that is not East is treated as West
        /// here. Otherwise an attacker death checks whether the hero has died, and a defender death
        /// checks whether it was the boss.
        /// </summary>
        void OnAnyEntityDie(Entity entity)
        {
            if (entity.Team == Team.East)
            {
                if (!EastPlayer.HasAliveEntities)
                {
                    FinishGame();
                    return;
                }
            }
            else
            {
                if (!WestPlayer.HasAliveEntities)
                {
                    FinishGame();
                    return;
                }
            }

            if (entity.Team == AttackSettings.team)
            {
                CheckAttackerLosePossibility();
            }
            else
            {
                CheckDefenderLosePossibility(entity);
            }
        }

        /// <summary>
        /// Killing the defender's boss ends the battle whatever else remains.
        /// </summary>
        void CheckDefenderLosePossibility(Entity killedEntity)
        {
            if (killedEntity.IsBoss)
            {
                FinishGame();
            }
        }

        /// <summary>
        /// The attacker loses only when its hero is dead.
        /// </summary>
        void CheckAttackerLosePossibility()
        {
            if (AttackerPlayer.Hero.State == EntityState.Dead)
            {
                FinishGame();
            }
        }

        /// <summary>
        /// When one of the attacker's skills runs out of cards, the only follow-up is the
        /// hero-death check, so running out of cards alone does not end the battle.
        /// </summary>
        void OnAttackerSpellCardsCountChanged(Skill skill, int count)
        {
            if (skill.Owner.Team == AttackerPlayer.Team && count == 0)
            {
                CheckAttackerLosePossibility();
            }
        }

        void SpawnCollectableOnEntityDead(Entity entity)
        {
            if (entity.Team != Player.LocalPlayer.Team)
            {
                return;
            }
            PlayerAttacker attacker = Player.LocalPlayer as PlayerAttacker;
            float healthProgress = DestroyableSingleton<GameProgressChecker>.instance.Progress;
            float heroHealthProgress = 1 - attacker.Hero.LifeProgress;
            float progressToCheck = healthProgress + heroHealthProgress;
            progressToCheck += 1 - attacker.DeckPowerProgress;
            progressToCheck -= 1 - Player.EnemyPlayer.DeckPowerProgress;
            if (progressToCheck <= lastCollectableDropProgress)
            {
                return;
            }
            lastSpawnDropId++;
            while (lastSpawnDropId < GameSetup.spawnDrops.Count)
            {
                if (GameSetup.spawnDrops[lastSpawnDropId].progress < progressToCheck)
                {
                    SpawnDropData dropData = GameSetup.spawnDrops[lastSpawnDropId];
                    if (dropData.type == SpawnDropType.Chest)
                    {
                        Debug.Log("TODO drop chest prefab");
                    }
                }
                else
                {
                    break;
                }
                lastSpawnDropId++;
            }
            lastSpawnDropId--;
            lastCollectableDropProgress = progressToCheck;
        }
        #endregion
    }
}
