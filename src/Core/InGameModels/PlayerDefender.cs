/*
 * Builds and runs the defending side of a match: Init spawns the saved entities, the main base and
 * the dragon boss, then places map growables, and in attack mode starts a coroutine that
 * auto-casts the boss's guardian skills in timed waves. Each spawned entity keeps its index into
 * Settings.entities, and GetTriggeredTraps uses that index to compare saved trap state with live
 * state. Destruction progress comes from building and boss life, is cached for about a second, and
 * at game end sets each surviving entity's victory state. Separate coroutines spawn the build-mode
 * dragon and the dragons of an evolve scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Core.Models;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using Core.InGameModels.Skills;

namespace Core.InGameModels
{
	public class PlayerDefender : Player
	{
		/// <summary>
		/// Raised after the build-mode dragon is spawned, with the settings' dragon, whether it
		/// follows an evolve, and whether it is a display copy that was not assigned to Boss.
		/// </summary>
		public event Action<UserDragon, bool, bool> onDragonCreated;

		// Settings
		public PlayerDefendSettings Settings { get; private set; }

		// Skill cards
		public override List<Skill> SpellCards { get { return null; } }
		public override PlayerRole Role { get { return PlayerRole.Defend; } }

		// Hero
		public override Hero Hero { get { return null; } }

		// Main base
		public Entity MainBase { get; private set; }

		// Boss
		public Boss Boss { get; private set; }

		// Waves
		public float LastWaveTime { get; private set; }
		/// <summary>
		/// Seconds left until the next auto-cast wave: the cooldown minus the time since
		/// LastWaveTime. With a 10 s cooldown, LastWaveTime 50 and Time.time 53 this gives 7. While
		/// LastWaveTime is still positive infinity, the subtraction yields positive infinity.
		/// </summary>
		public float TimeToNextWave { get { return InitDataManager.instance.GameSettings.defenceSpawnWavesCooldown - (Time.time - LastWaveTime); } }
		/// <summary>
		/// Skill picked for the coming wave, set before the cooldown wait so it is known ahead of
		/// the cast; null while the boss has no castable skills.
		/// </summary>
		public Skill IncomingWaveSkill { get; private set; }

		public override Attacker DirectControllAttacker { get { return Boss; } }

		// Logic
		private float lastDestructionProgress;
		/// <summary>
		/// Cached result and time of the last CalcDestructionProgress computation, so the value is
		/// recomputed at most about once per second.
		/// </summary>
		private float lastDestuctionProgressCalcTime;

		public PlayerDefender() {}

		/// <summary>
		/// Entities are created before growables, and the main base must exist before the
		/// build-mode dragon coroutine can read its spawn point.
		/// </summary>
		public void Init(PlayerDefendSettings settings)
		{
			PlayerName = settings.playerName;
            Team = settings.team;
			Settings = settings;

			CreateEntities();
			CreateGrowables();

			// Positive infinity keeps TimeToNextWave infinite until the auto-cast coroutine
			// records its first wave time.
			LastWaveTime = float.PositiveInfinity;

            GameSetup gameSetup = GameplayManager.instance.GameSetup;
			// Auto-casting runs only in attack mode and never during replay playback.
			if (gameSetup.gameMode == GameMode.Attack && !gameSetup.isInPlaybackMode)
			{
				StartCoroutine(AutoCastSkillsCoroutine());
            }

			// OnGameFinished unsubscribes itself, so this handler runs at most once per
			// subscription.
			GameplayManager.instance.onFinishGame += OnGameFinished;
		}

		public void CreateFakeEvolveScene(
			Transform root, 
			Transform dragonSpawnPos,
			Camera dragonEvolveCamera,
			float viewPortY, 
			Vector3 offsetFromLookAtTarget, 
			Action<Camera, Mover, Mover> onFinish = null,
			Transform vfxEvolveSmoke = null)
		{
			StartCoroutine(CreateFakeEvolveSceneIEnumerator(root, dragonSpawnPos, dragonEvolveCamera, viewPortY, offsetFromLookAtTarget, onFinish, vfxEvolveSmoke));
		}

		/// <summary>
		/// Plays an evolve swap. Both stage models are spawned before the animation starts. The
		/// previous one plays its evolve animation, and after its skin's disappear delay it is
		/// hidden, optional smoke spawns at its pose, and the new one is shown with its finish
		/// animation. onFinish receives the camera and both movers after the wake-up delay.
		/// </summary>
		private IEnumerator CreateFakeEvolveSceneIEnumerator(
			Transform root,
			Transform dragonSpawnPos, 
			Camera dragonEvolveCamera,
			float viewPortY,
			Vector3 offsetFromLookAtTarget,
			Action<Camera, Mover, Mover> onFinish = null,
			Transform vfxEvolveSmoke = null)
		{
			// Setup camera
			if (dragonEvolveCamera != null)
			{
                int dragonStageBeforeEvolve = GameplayManager.instance.DefendSettings.dragon.stage;
                dragonEvolveCamera.gameObject.SetActive(true);
				// The camera sits at the spawn point plus the given offset and faces the spawn
				// point; only the viewport's y is replaced.
				dragonEvolveCamera.transform.position = dragonSpawnPos.position + offsetFromLookAtTarget;
                dragonEvolveCamera.transform.LookAt(dragonSpawnPos);
                Rect vp = dragonEvolveCamera.rect;
				vp.y = viewPortY;
				dragonEvolveCamera.rect = vp;
			}

			// Retrieve dragon data
			UserDragon dragon = User.LocalUser.GetCurrentDragon();

			// Create new dragon
			Mover currentDragon = null;
            DragonInitData currentIData = dragon.GetNextStageInitData(0);
			// The new-stage dragon is created first and hidden at once, so the later swap needs no
			// loading.
			yield return CreateFakeDragon(currentIData, root, dragonSpawnPos, (d) => { currentDragon = d; currentDragon.gameObject.SetActive(false); });

			// Create previous dragon
			Mover previousDragon = null;
            DragonInitData previousIData = dragon.GetPreviousStageInitData(1);
            yield return CreateFakeDragon(previousIData, root, dragonSpawnPos, (d) => { previousDragon = d; });

			// Activate evolve animation
			previousDragon.AnimController.SetBool("isStartEvolving", true);

			// Delay before destroying previous dragon
			yield return new WaitForSeconds((previousDragon.EntityView as DragonView).DragonSkin.disappearWhenEvolveDelay);

			// Smoke spawn
			if (vfxEvolveSmoke != null)
			{
				FXPoolController.CreateFxEffect(vfxEvolveSmoke, FXPoolController.Transform, previousDragon.transform.position, previousDragon.transform.rotation);
			}

			// Replace dragon with new one
			previousDragon.gameObject.SetActive(false);
			currentDragon.gameObject.SetActive(true);
            currentDragon.AnimController.SetBool("isFinishEvolving", true);

			// Delay before waking up
			yield return new WaitForSeconds((currentDragon.EntityView as DragonView).DragonSkin.wakeUpAfterEvolveTime);

            // Finished evolve
            previousDragon.gameObject.SetActive(false);
            currentDragon.gameObject.SetActive(true);

            if (onFinish != null)
				onFinish(dragonEvolveCamera, previousDragon, currentDragon);
		}

		private IEnumerator CreateFakeDragon(DragonInitData dragonInitData, Transform root, Transform spawnPos, Action<Mover> onDragonCreated)
		{
			// The entity prefab and the first skin prefab are preloaded one after the other before
			// the unit is created; the empty callbacks leave the coroutine yield as the only wait.
			yield return AssetPool.PreloadCoroutine<GameObject>(new[] { new AssetKey(dragonInitData.packageName, AssetType.EntityPrefab) }, () => { });
			yield return AssetPool.PreloadCoroutine<GameObject>(new[] { new AssetKey(dragonInitData.skinNames[0], AssetType.SkinPrefab) }, () => { });

			Vector3 targetPos = spawnPos.position;
			float targetRot = spawnPos.rotation.eulerAngles.y;

            // Created with boss-level settings at the spawn's XZ position and yaw, with no random
            // offset and the navmesh ignored.
            Mover dragon = CreateUnit<Mover>(dragonInitData.entityCodeName, GetEntitySettings(dragonInitData.entityCodeName, isBoss: true), targetPos.ToVec2XZ(), targetRot, randomizeOffset: false, ignoreNavmesh: true);
            dragon.transform.SetParent(root);
            dragon.ForceInitView();
            // CreateUnit works from a 2D XZ position, so the full 3D spawn position, including
            // height, is set again after the view is initialised.
            dragon.Trans.position = targetPos;

            if (onDragonCreated != null)
                onDragonCreated(dragon);
		}

		public void CreateBuildModeDragon(bool isAfterEvolve = false, bool useFakeSkinAsNext = false)
		{
			StartCoroutine(CreateBuildModeDragonCoroutine(isAfterEvolve, useFakeSkinAsNext));
        }

		/// <summary>
		/// Level defaults to 1. The main base uses the level config for the user's level. A boss
		/// takes the opponent boss's level in human attack matches, otherwise the user's current
		/// dragon level, and the settings' dragon level when there is no user.
		/// </summary>
		public override EntitySettings GetEntitySettings(string entityCodeName, bool isMainBase = false, bool isBoss = false)
		{
			EntitySettings settings = new EntitySettings()
			{
				level = 1,
				player = this,
				entityCodeName = entityCodeName
			};

			if (isMainBase)
			{
				settings.level = InitDataManager.instance.GetPlayerLevelConfig(Settings.userLevel).mainBaseLevel;
			}
			else if (isBoss)
			{
                GameplayManager gameplayManager = GameplayManager.instance;
                if (gameplayManager.GameSetup.enemyMode == EnemyMode.Human && gameplayManager.GameSetup.gameMode == GameMode.Attack)
                {
                    settings.level = Settings.boss.Settings.level;
                }
                else if (Settings.GetUser() != null)
                {
                    settings.level = Settings.GetUser().GetCurrentDragon().level;
                }
                else
				{
                    settings.level = Settings.dragon.level;
                }
            }

			return settings;
		}

		public override T CreateUnit<T>(string entityCodeName, EntitySettings entitySetting, Vector2? forceSpawnPos = null, float? forceSpawnRot = null, bool randomizeOffset = true, bool localPos = false, bool ignoreNavmesh = false)
		{
			// The base call always gets localPos and ignoreNavmesh as false. The passed values are
			// applied instead by SetEntityPosNear, which places the unit near forceSpawnPos (or
			// the origin when it is absent) and exactly on it when randomizeOffset is false.
			T unit = base.CreateUnit<T>(entityCodeName, entitySetting, forceSpawnPos, forceSpawnRot, randomizeOffset, false, false);
            SetEntityPosNear(unit, forceSpawnPos ?? Vector2.zero, !randomizeOffset, localPos, ignoreNavmesh, 5, 5);

            // A missing rotation or positive infinity falls back to 0 degrees. The result is
            // applied as a pure Y rotation; for example, 90 turns the unit's forward to +X.
            if (!forceSpawnRot.HasValue || forceSpawnRot.Value == float.PositiveInfinity && forceSpawnRot != null)
            {
                forceSpawnRot = 0;
            }

            unit.Trans.rotation = Quaternion.Euler(0, forceSpawnRot.Value, 0);
            
			return unit;
		}

		/// <summary>
		/// The defender returns no skills here; in this class, its casts come only from
		/// AutoCastSkillsCoroutine calling UseSkill.
		/// </summary>
		public override List<Skill> CalcSkillsToUse(bool getCards, bool getHeroSpecial)
		{
			var skills = new List<Skill>() {};
			return skills;
		}

		public override bool CanUseSkill(Skill skill)
		{
			return skill.CooldownLeft <= 0;
		}

		public void SaveDefendSettings()
		{
			// The entity list is cleared before the LocalPlayer check, so a failed save still
			// leaves Settings.entities empty; growables are kept as they are.
			Settings.entities = new List<EntityInstance>();
			Settings.growables = Settings.growables ?? new List<BuildableEnvironmentInstance>();

			if (Player.LocalPlayer == null)
			{
				Debug.LogError("Unable to save defend settings LocalPlayer is NULL!");
				return;
			}

			// Entities are read from Player.LocalPlayer rather than from this instance. Each is
			// stored with its code name, XZ position, yaw and armed state, plus fresh default
			// settings.
			foreach (Entity entity in Player.LocalPlayer.Entities)
			{
				Settings.entities.Add(new EntityInstance(
					entity.EntityCodeName,
					new Vector2(entity.transform.position.x, entity.transform.position.z),
					entity.transform.rotation.eulerAngles.y,
					entity.IsArmed, 
					new EntitySettings(), 
					null));
			}

			// The backend update is sent with no callbacks, so success or failure is not reported
			// back here.
			BackendServices.instance.UpdateDefendSettingsEntities(Settings, null, null);
		}

		/// <summary>
		/// Recomputes only when more than 1 second has passed since the last computation or when
		/// forceRefresh is set; otherwise the cached value is returned. Progress is lost life over
		/// max life across the counted entities: 300 lost out of a total of 1200 returns 0.25.
		/// </summary>
		public float CalcDestructionProgress(bool forceRefresh = false)
		{
            if (lastDestuctionProgressCalcTime + 1 < Time.time || forceRefresh)
            {
                lastDestuctionProgressCalcTime = Time.time;

                float sumLostLife = 0;
                float sumMaxLife = 0;

                foreach (var entity in Entities)
                {
                    // Dont count base's life and traps
                    if ( ( entity.IsBuilding && !entity.IsObstacle && !entity.IsTrap && !entity.Invincible) || entity.IsBoss )
                    {
                        sumMaxLife += entity.MaxLife;
                        sumLostLife += entity.LostLife;
                    }

                    // If boss is dead, destruction is always 100%
                    if (entity.IsBoss)
                    {
                        // A dead boss, or one with under 1 life, ends the calculation at 1 and
                        // caches that value.
                        if (entity.State == EntityState.Dead || entity.Life < 1)
                        {
                            lastDestructionProgress = 1f;
                            return 1f;
                        }
                    }
                }

                lastDestructionProgress = sumLostLife / sumMaxLife;
            }

			return lastDestructionProgress;
		}
        
        /// <summary>
        /// Returns the saved instance ids of traps that were armed in Settings.entities but are
        /// disarmed now. Each trap's DefendSettingsInstanceId is used as the list index, so it has
        /// to match the index assigned in CreateEntities.
        /// </summary>
        public List<int> GetTriggeredTraps()
        {
            var trappedTraps = new List<int>();
            foreach (Entity entity in Entities)
            {
                // Render triggered traps
                if (entity.IsTrap && entity.IsArmed == false && Settings.entities[entity.DefendSettingsInstanceId].IsArmed)
                {
                    trappedTraps.Add(entity.DefendSettingsInstanceId);
                }
            }

            return trappedTraps;
        }

		/// <summary>
		/// Surviving entities get their victory state from the final progress. A value below 0.5,
		/// such as 0.4, passes true, and 0.5 or more passes false. Null entries and dead entities
		/// are skipped.
		/// </summary>
		private void OnGameFinished(float destructionProgress)
		{
			if (GameplayManager.instance)
			{
				GameplayManager.instance.onFinishGame -= OnGameFinished;
			}

			foreach (var entity in Entities)
			{
				if (entity != null && entity.State != EntityState.Dead)
				{
					entity.SetVictoryState(destructionProgress < 0.5f);
				}
			}
		}

		/// <summary>
		/// Spawns each saved entity according to its init-data class type and tags it with its
		/// index i in Settings.entities. Null entries and unknown code names are logged and
		/// skipped, which leaves their indices unused. Saved rotations pass through
		/// RotateTeamDependent.
		/// </summary>
		private void CreateEntities()
		{
			// Create all entities
			Entities = new List<Entity>();

			bool hasMainBase = false;
			for (int i = 0; i < Settings.entities.Count; i++)
			{
				var entity = Settings.entities[i];
				if (entity == null)
				{
                    Debug.LogError("Cannot create entity because its null for player: " + Settings.playerName);
					continue;
				}

				var initData = InitDataManager.instance.GetUnitData(entity.CodeName);
				if (initData == null)
				{
                    Debug.LogError("Cannot create entity - Not found init data for: " + entity.CodeName);
					continue;
				}

				switch (initData.ClassType)
				{
					case EntityClassType.Mover:
						Mover mover = CreateUnit<Mover>(entity.CodeName, GetEntitySettings(entity.CodeName), entity.Position2D, RotateTeamDependent(entity.Rotation), randomizeOffset: false);
						mover.SetDefendSettingsInstanceId(i);
						break;

					case EntityClassType.Attacker:
						Attacker attacker = CreateUnit<Attacker>(entity.CodeName, GetEntitySettings(entity.CodeName), entity.Position2D, RotateTeamDependent(entity.Rotation), randomizeOffset: false);
						attacker.SetDefendSettingsInstanceId(i);
                        
                        if (attacker.IsTrap)
						{
							attacker.InitTrap(entity.IsArmed);
                        }

						break;


					case EntityClassType.Entity:
						// An entity in the Base category becomes the main base at the map's base
						// position instead of its saved position, and gets no instance id.
						if (initData.entityCategories.Contains(EntityCategory.Base))
						{
							hasMainBase = true;
							CreateMainBase(entity.CodeName);
						}
						else
						{
							Entity e = CreateUnit<Entity>(entity.CodeName, GetEntitySettings(entity.CodeName), entity.Position2D, RotateTeamDependent(entity.Rotation), randomizeOffset: false);
							e.SetDefendSettingsInstanceId(i);
						}
						break;
				}
			}

			// Without a saved base, the first user card whose game card is in the MainBase
			// category supplies the base's code name; only settings backed by a user take this
			// path.
			if (hasMainBase == false && Settings.GetUser() != null)
			{
                // Create main base from user backend cards
                foreach (var card in Settings.GetUser().Cards.Values)
				{
					if (InitDataManager.instance.FindGameCard(card.CodeName).category == CardCategory.MainBase)
					{
						CreateMainBase(InitDataManager.instance.FindGameCard(card.CodeName).targetCodeName);
						break;
					}
				}

				// Save player
				if (BackendServices.instance.IsEnabled == true)
				{
                    // SaveDefendSettings rebuilds the entity list from LocalPlayer entities, replacing
                    // the Settings.entities just iterated.
                    SaveDefendSettings();
                }
			}

			GameSetup gameSetup = GameManager.instance.GameSetup;

            // Align dragon on gate in case of build mode
            if (gameSetup.isBuildMode)
			{
                CreateBuildModeDragon();
			}
            else
            {
                // Create dragon
                bool boss = gameSetup.enemyMode == EnemyMode.Human
                        && gameSetup.gameMode == GameMode.Attack;

                // Human attack matches use the opponent boss's code name; every other case uses
                // the dragon from the gameplay manager's defend settings.
                string bossCodeName = boss ? Settings.boss.CodeName : GameplayManager.instance.DefendSettings.dragon.codeName;
                var bossSettings = GetEntitySettings(bossCodeName, isBoss: true);

				// The unit is created as a Mover and cast with as, so Boss is null when the
				// spawned unit is not a Boss. It is added to Entities only if it is not already
				// listed.
				Boss = CreateUnit<Mover>(bossCodeName, bossSettings, randomizeOffset: false, ignoreNavmesh: true) as Boss;
				if (!Entities.Contains(Boss))
				{
                    Entities.Add(Boss);
                }
            }
		}

		/// <summary>
		/// Places the base from the scene's MapSettings with no random offset, with local
		/// positioning and with the navmesh ignored. East keeps a normal scale, and every other
		/// team is mirrored on X.
		/// </summary>
		private Entity CreateMainBase(string codeName)
		{
            // Read position from map settings
            var mapSettings = GameObject.FindObjectOfType<MapSettings>();

			MainBase = CreateUnit<Entity>(codeName, GetEntitySettings(codeName, isMainBase: true), mapSettings.basePosition2D, mapSettings.baseRotationY, false, true, true);

            if (Team == Team.East)
            {
                MainBase.Trans.localScale = Vector3.one;
            }
            else
            {
                MainBase.Trans.localScale = new Vector3(-1, 1, 1);
            }

            return MainBase;
		}

		/// <summary>
		/// Exits when no dragon is configured. After preloading, it waits frame by frame until the
		/// main base's build view and skin exist, because the spawn point comes from the base.
		/// </summary>
		private IEnumerator CreateBuildModeDragonCoroutine(bool isAfterEvolve, bool useFake)
		{
			if (this.Settings.dragon == null || this.Settings.dragon.codeName.IsNullOrEmpty())
            {
				yield break;
            }
			
			var dragonInitData = InitDataManager.instance.GetUnitData(this.Settings.dragon.codeName);		
			yield return AssetPool.PreloadCoroutine<GameObject>(new[] { new AssetKey(dragonInitData.packageName, AssetType.EntityPrefab) }, () => { });
            yield return AssetPool.PreloadCoroutine<GameObject>(new[] { new AssetKey(dragonInitData.skinNames[0], AssetType.SkinPrefab) }, () => { });

			while (MainBase.EntityBuildView == null || MainBase.EntityBuildView.EntitySkin == null)
            {
                yield return null;
            }

			Vector3 targetPos = MainBase.SpawnUnitPosition;
			float targetRot = MainBase.SpawnUnitTrans.rotation.eulerAngles.y;

			Mover dragon = CreateUnit<Mover>(Settings.dragon.codeName, GetEntitySettings(Settings.dragon.codeName, isBoss: true), targetPos.ToVec2XZ(), targetRot, randomizeOffset: false, ignoreNavmesh: true);
    
			dragon.ForceInitView();
            dragon.Trans.position = targetPos;
            // The dragon stands exactly on the spawn point, so LookAt faces +X. Slerping halfway
            // toward Vector3.back then turns it to the diagonal between +X and -Z, about (0.71, 0,
            // -0.71).
            dragon.Trans.LookAt(MainBase.SpawnUnitPosition + new Vector3(100, 0, 0));
            dragon.Trans.forward = Vector3.Slerp
            (
                dragon.Trans.forward, 
                Vector3.back, 
                0.5f
			);

            // A fake dragon is only displayed and does not replace Boss.
            if (!useFake)
			{
                Boss = dragon as Boss;
			}

            if (onDragonCreated != null)
            {
                onDragonCreated(this.Settings.dragon, isAfterEvolve, useFake);
            }
        }

    
    /// <summary>
    /// Map fields are retrieved before placement. The growable level comes from replay data during
    /// playback; otherwise it comes from the user's current arena, or from the campaign found by
    /// PlayerName when there is no user.
    /// </summary>
    private void CreateGrowables()
    {
      MapGrid.instance.RetrieveFields();

      int growableLevel = 1;
      if(!GameplayManager.instance.GameSetup.isInPlaybackMode)
      {
        if(Settings.GetUser() != null)
        {
		      growableLevel = Settings.GetUser().GetCurrentArena().level;
        }
        else
        {
          growableLevel = InitDataManager.instance.FindCampaign(PlayerName).arenaLevel;
        }
      }
      else
      {
        growableLevel = GameManager.instance.ReplayData.growableLevel;
      }
			for (int i = 0; i < Settings.growables.Count; i++)
			{
				var growable = Settings.growables[i];
				if (growable == null)
				{
                    Debug.LogError("Cannot create growable because its null for player: " + Settings.playerName);
					continue;
				}
				var initData = InitDataManager.instance.FindGrowable(growable.CodeName);
				if (initData == null)
				{
                    Debug.LogError("Cannot create growable - Not found init data for: " + growable.CodeName);
					continue;
				}

				Vector2Int growableGridPos;
				// 2x2 growables snap to the field from FindClosestLeftFieldFor2X2, and others snap
				// to the closest single field; the saved position and rotation are still passed to
				// the spawner.
				if(initData.xGridSize == 2 && initData.yGridSize == 2)
				{
					growableGridPos = MapGrid.instance.FindClosestLeftFieldFor2X2(growable.Position2D.ToVec3XZ());
				}
				else 
				{
					growableGridPos = (Vector2Int)MapGrid.instance.FindClosestField(growable.Position2D.ToVec3XZ());
				}

				GrowableSpawnManager.instance.SpawnGrowableOnMap(initData, growableGridPos, growable.Position2D.ToVec3XZ(), growable.Rotation, growableLevel);
			}
		}

		/// <summary>
		/// For East, the saved yaw is mirrored by negating it, so 30 becomes -30; other teams keep
		/// it unchanged.
		/// </summary>
		private float RotateTeamDependent(float rotY)
		{
			if (Team == Team.East)
			{
				rotY = -rotY;
			}

			return rotY;
        }

		/// <summary>
		/// Waits for the game to start, then checks once per second until the boss has guardian
		/// skills. It stops for good when no guardian skill code names are set or when the boss is
		/// stunned at that moment; neither check repeats inside the loop.
		/// </summary>
		private IEnumerator AutoCastSkillsCoroutine()
		{
			do { yield return null; } while (!GameplayManager.instance.IsGameStarted);

			var wait = new WaitForSeconds(1f);
			var waitFrame = new WaitForEndOfFrame();
			// The cooldown is read once here, so a later change to defenceSpawnWavesCooldown does
			// not alter the wave interval of a running coroutine.
			var waitWave = new WaitForSeconds(InitDataManager.instance.GameSettings.defenceSpawnWavesCooldown);

			while (Boss == null || Boss.GuardianSkills == null)
			{
				yield return wait; // Wait until ready if necessary
			}
			
			if (Settings.guardianSkillCodeNames.Count == 0)
			{
				yield break;
			}

			if (Boss.IsDragonStunned) // Dont use skills on stunned dragon
			{
				yield break;
			}

			LastWaveTime = Time.time;
			while (!GameplayManager.instance.IsGameFinished)
			{
				// When the boss or the attacking hero is not visible, only spawn skills are
				// chosen.
				bool summonOnly = !(Boss.EntityView.IsVisible && GameplayManager.instance.PlayerAttacker.Hero.EntityView.IsVisible);
				var skillsList = summonOnly ? Boss.GuardianSpawnSkills : Boss.GuardianSkills;

				if (skillsList.Count == 0)
				{
					// User has no guardian skills we can auto AI cast. Any wave skill is present during boss summon session wave indication
					IncomingWaveSkill = null;
					LastWaveTime = Time.time;

					// Needs to wait at least 1 frame or there will be infinite cycle, where unity cant exit
					yield return waitFrame;
					continue;
				}
				else
				{
					// A random pick equal to the previous wave's skill moves to the next index and
					// wraps around. With 3 skills and the previous skill at index 2, a roll of 2
					// becomes 0. With a single skill, the same skill repeats.
					int skillId = UnityEngine.Random.Range(0, skillsList.Count);
					if (skillsList[skillId] == IncomingWaveSkill)
					{
						skillId = (skillId + 1) % skillsList.Count;
					}
					
					IncomingWaveSkill = skillsList[skillId];

					yield return waitWave;

					if (GameplayManager.instance.IsGameFinished) { yield break; } // Tutorial exit

					if (Boss.CanCast == false || Boss.CurrentAttackStage == AttackStage.Preloading || Boss.CurrentAttackStage == AttackStage.Launching)
					{
						// Return if summon session has ended or boss cant cast right now or is casting
						yield return waitFrame;
						continue;
					}

					// Summon skills are cast at the boss's spawn point, or at the boss itself when
					// it has no spawn transform; other skills use the skill's auto-aim position.
					if (IncomingWaveSkill.Category == SkillCategory.Summon)
					{
						UseSkill(IncomingWaveSkill, Boss.SpawnUnitTrans == null ? Boss.Position : Boss.SpawnUnitPosition);
					}
					else
					{
						UseSkill(IncomingWaveSkill, IncomingWaveSkill.AutoAIMPos());
					}
					
					// LastWaveTime resets only after a cast attempt. A skipped wave leaves it
					// unchanged, so TimeToNextWave goes negative during the next wait.
					LastWaveTime = Time.time;
				}
			}
		}
	}
}
