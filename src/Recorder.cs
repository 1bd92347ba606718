using System.Collections.Generic;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Core;
using Core.InGameModels;
using UnityEngine;

/// <summary>
/// Records a battle for its replay. The entities each player places at the start are recorded by
/// their id; entities spawned later by their spawner's id and the spawn's number. Times are kept
/// relative to the time mark. At the end the recording is written as ReplayData, uploaded, and,
/// when the backend accepted the battle's end, registered with the battle.
/// </summary>
public class Recorder
{
	public List<PlayerRecordLiveData> playersData;

	private readonly List<Entity> watchedEntities = new List<Entity>();
	private float timeMark;
	private float mapFlightSkipTime;
	private CameraController cameraController;

	public Recorder(List<Player> players)
	{
		playersData = new List<PlayerRecordLiveData>();
		foreach (Player player in players)
		{
			playersData.Add(new PlayerRecordLiveData(player));
		}

		Player.onStartGameInitEntities += OnStartGameInitEntities;

		cameraController = DestroyableSingleton<CameraController>.instance;
		if (cameraController != null)
		{
			cameraController.onMapFlightSkip += OnMapFlightSkip;
		}
	}

	/// <summary>
	/// The moment the recording counts from.
	/// </summary>
	public void MakeTimeMark(float time)
	{
		timeMark = time;
	}

	/// <summary>
	/// Stops recording and stores the replay; battleEndAccepted tells whether the backend
	/// accepted the battle's end, only then the replay is registered with the battle.
	/// </summary>
	public void SaveAndRemoveEventHandlers(bool battleEndAccepted)
	{
		RemoveEventHandlers();

		ReplayData replayData = CreateReplayData();
		byte[] bytes = ReplayDataManager.Serialize(replayData);
		string fileName = (string.IsNullOrEmpty(replayData.battleId) ? "battle_" + System.DateTime.UtcNow.Ticks : replayData.battleId) + ".rep";

		Debug.Log("Replay " + fileName + " recorded, " + bytes.Length + " bytes");

		if (PersistentSingleton<FileUploader>.instance == null)
		{
			Debug.LogError("No FileUploader to store replay " + fileName);
			return;
		}

		PersistentSingleton<FileUploader>.instance.UploadFile(bytes, fileName, WWWFileCategory.Replay, () =>
		{
			if (battleEndAccepted && PersistentSingleton<BackendServices>.instance != null && PersistentSingleton<BackendServices>.instance.IsEnabled)
			{
				PersistentSingleton<BackendServices>.instance.SaveReplayInfo(replayData.battleId, fileName, bytes.Length, null, () =>
				{
					Debug.LogError("Unable to register replay " + fileName);
				});
			}
		}, error =>
		{
			Debug.LogError("Unable to upload replay " + fileName + ": " + error);
		});
	}

	private void OnStartGameInitEntities(Player player, List<Entity> entities)
	{
		PlayerRecordLiveData playerData = playersData.Find(x => x.player == player);
		if (playerData == null)
		{
			return;
		}

		foreach (Entity entity in entities)
		{
			if (entity == null || playerData.staticEntity.ContainsKey(entity))
			{
				continue;
			}

			playerData.staticEntity[entity] = EntityRecordLiveData.Create(entity, entity.Id);
			Watch(entity);
		}
	}

	private void OnSpawnAnotherEntity(Entity newEntity, Entity spawnSource, int subId)
	{
		PlayerRecordLiveData playerData = playersData.Find(x => x.player == newEntity.OriginPlayer);
		if (playerData == null)
		{
			playerData = playersData.Find(x => x.player == spawnSource.OriginPlayer);
		}

		if (playerData == null || playerData.dynamicEntitiesWithSpawnSource.ContainsKey(newEntity))
		{
			return;
		}

		playerData.dynamicEntitiesWithSpawnSource[newEntity] = EntityRecordLiveData.Create(newEntity, subId, spawnSource.Id);
		Watch(newEntity);
	}

	private void OnMapFlightSkip()
	{
		mapFlightSkipTime = Time.time - timeMark;
	}

	private void Watch(Entity entity)
	{
		entity.onSpawnAnotherEntity += OnSpawnAnotherEntity;
		watchedEntities.Add(entity);
	}

	private void RemoveEventHandlers()
	{
		Player.onStartGameInitEntities -= OnStartGameInitEntities;

		if (cameraController != null)
		{
			cameraController.onMapFlightSkip -= OnMapFlightSkip;
		}

		foreach (Entity entity in watchedEntities)
		{
			if (entity != null)
			{
				entity.onSpawnAnotherEntity -= OnSpawnAnotherEntity;
			}
		}
		watchedEntities.Clear();
	}

	private ReplayData CreateReplayData()
	{
		GameplayManager gameplayManager = DestroyableSingleton<GameplayManager>.instance;

		foreach (PlayerRecordLiveData playerData in playersData)
		{
			playerData.SetTimeMark(timeMark);
		}

		ReplayData replayData = new ReplayData();
		replayData.repSystemVersionIdentificator = ReplayDataManager.repVersionIdentificator;
		replayData.battleId = gameplayManager.DBBattleId;
		replayData.mapName = PersistentSingleton<GameManager>.instance.MapName;
		replayData.gameMode = gameplayManager.GameSetup.gameMode;
		replayData.enemyMode = gameplayManager.GameSetup.enemyMode;
		replayData.spawnDrops = new List<SpawnDropData>(gameplayManager.GameSetup.spawnDrops);
		replayData.attackSettings = gameplayManager.AttackSettings;
		replayData.defendSettings = gameplayManager.DefendSettings;
		replayData.mainBaseInfo = CreateMainBaseInfo();
		replayData.mapFlightSkipTime = mapFlightSkipTime;

		if (gameplayManager.DefendSettings.dragon != null)
		{
			replayData.dragonCodeName = gameplayManager.DefendSettings.dragon.codeName;
		}

		replayData.staticClassInfo = new StaticClassRawInfo(StaticClassRecordInfo.Instance);

		replayData.players = new PlayerRecordRawData[playersData.Count];
		for (int i = 0; i < playersData.Count; i++)
		{
			replayData.players[i] = new PlayerRecordRawData(playersData[i].player, playersData[i]);
			replayData.players[i].playerId = i;
		}

		// The defender's growables grow with the defender's arena, as in the battle.
		User defender = gameplayManager.DefendSettings.GetUser();
		if (defender != null)
		{
			replayData.growableLevel = defender.GetCurrentArena().level;
		}

		return replayData;
	}

	private static MainBaseInfo CreateMainBaseInfo()
	{
		MainBaseInfo mainBaseInfo = new MainBaseInfo();

		UserChestGameplayManager chestManager = PersistentSingleton<UserChestGameplayManager>.instance;
		UserChestBaseView baseView = chestManager != null ? chestManager.CurrentBaseView : null;
		if (baseView == null)
		{
			return mainBaseInfo;
		}

		mainBaseInfo.isProtected = baseView.IsBaseProtected;

		if (baseView.Chests != null)
		{
			foreach (UserChestView chest in baseView.Chests)
			{
				mainBaseInfo.chestInfos.Add(new ChestInfo
				{
					chestSkinName = chest.ChestInitData != null ? chest.ChestInitData.chestSkinName : null,
					slotIndex = chest.SlotIndex,
					isProtected = chest.IsBeingProtected
				});
			}
		}

		return mainBaseInfo;
	}
}
