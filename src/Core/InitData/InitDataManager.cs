/*
 * Holds the game's configuration data as a persistent singleton. It exposes each list in initData
 * through a property and looks entries up by code name, either by linear scans or through lazily
 * built dictionaries. Awake feeds the hate and damage systems from whatever initData is present at
 * startup. Start subscribes to backend login, and each login either downloads fresh data or reuses
 * the in-memory copy. OnInitDataDownloaded then replaces initData, drops every dictionary,
 * recomputes per-arena rarities and refreshes linked cards and the HUD. Damage and hate setup is
 * not repeated after a download.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using ZenleRix;
using UnityEngine;
using Assets.Scripts.Utilities.DamageModificationSystem;
using Assets.Scripts.AI;

namespace Core.InitData
{
	public class InitDataManager : PersistentSingleton<InitDataManager>
	{
		/// <summary>
		/// Replaced as a whole by OnInitDataDownloaded, so any list taken from the properties
		/// before a download still points at the old data.
		/// </summary>
		public InitData initData = new InitData();

		/// <summary>
		/// Awake overwrites this with true, so an inspector value has no effect; it only chooses
		/// between downloading and reusing the in-memory data in OnLoginSuccess.
		/// </summary>
		public bool downloadFromBackend;

		/// <summary>
		/// Lookup caches keyed by code name or id, built on first access and set back to null
		/// whenever initData is replaced.
		/// </summary>
		private Dictionary<string, GameCard> gameCardDict;

		private Dictionary<string, InventoryItemInitData> inventoryItemDict;

		private Dictionary<string, ShopItemInitData> shopItemsDict;

		private Dictionary<string, ChestInitData> chestsDict;

		private Dictionary<string, DragonInitData> dragonsDict;

		private Dictionary<string, EntityInitData> allUnitsDict;

		private Dictionary<string, GrowableInitData> growableDict;

		/// <summary>
		/// Stays null until the first OnInitDataDownloaded has run GenerateRaritiesPerArena.
		/// </summary>
		private Dictionary<string, Rarity> rarityPerArena;

		public List<SkillInitData> Skills { get { return initData.skills; } }
		
		public List<HeroInitData> Heroes { get { return initData.heroes; } }
		
		public List<MoverInitData> Units { get { return initData.units; } }
		
		public List<DragonInitData> Dragons { get { return initData.dragons; } }
		
		public List<BossInitData> Bosses { get { return initData.bosses; } }
		
		public List<DragonLevelInitData> DragonLevels { get { return initData.dragonLevels; } }
		
		public List<AttackerInitData> Towers { get { return initData.towers; } }
		
		public List<EntityInitData> StaticBuildings { get { return initData.staticBuildings; } }
		
		public List<InventoryItemInitData> InventoryItems { get { return initData.inventoryItems; } }
		
		public List<GrowableInitData> Growables { get { return initData.growables; } }
		
		public List<ShopItemInitData> ShopItems { get { return initData.shopItems; } }
		
		public List<FTUEInitData> FTUEs { get { return initData.ftues; } }
		
		public List<AchievementInitData> Achievements { get { return initData.achievements; } }
		
		public List<CampaignInitData> CampaignSettings { get { return initData.campaignSettings; } }
		
		public List<EntityCategoryInfo> CategoryInfos { get { return initData.categoryInfos; } }
		
		public List<GameCard> GameCards { get { return initData.gameCards; } }
		
		public GameInitData GameSettings { get { return initData.gameSettings; } }
		
		public ClanSettingsData ClanSettings { get { return initData.clanSettings; } }
		
		public TutorialInitData TutorialSettings { get { return initData.tutorialSettings; } }
		
		public ChatMessageSettings ChatMessageSettings { get { return initData.chatMessageSettings; } }
		
		public List<string> AvatarColors { get { return initData.avatarColors; } }
		
		public List<AvatarColorsPair> AvatarColorsPairs { get { return initData.avatarColorsPairs;} }
		
		public List<PlayerLevelConfig> PlayerLevels { get { return initData.playerLevels; } }
		
		public List<ChestInitData> Chests { get { return initData.chests; } }
		
		public List<ChestWorkerInitData> UserChestWorkers { get { return initData.chestWorkers; } }
		
		public List<ArenaInitData> Arenas { get { return initData.arenas; } }
		
		public List<XpCardCostInitData> XpCardCosts { get { return initData.xpCardCosts; } }
		
		public List<EntityFractionInfo> FractionInfos { get { return initData.fractionInfos; } }
		
		public List<TriggeredRewardData> TriggeredRewards { get { return initData.triggeredRewards; } }
		
		
		/// <summary>
		/// Set on the first successful data arrival, including the in-memory path, and never
		/// cleared afterwards.
		/// </summary>
		public bool IsInitDataDownloaded { get; private set; }

		public Dictionary<string, GameCard> GameCardDict
		{
			get
			{
				// Rebuilt when the card count changes or initData is replaced. A duplicate codeName keeps the last
				// card, which also makes the counts differ and forces a rebuild on every access.
				if (gameCardDict == null || gameCardDict.Count != GameCards.Count)
				{
					gameCardDict = new Dictionary<string, GameCard>();
					foreach (GameCard gameCard in GameCards)
						gameCardDict[gameCard.codeName] = gameCard;
				}
				return gameCardDict;
			}
		}

		/// <summary>
		/// Uses the same count-based rebuild as GameCardDict, keyed by codeName.
		/// </summary>
		public Dictionary<string, GrowableInitData> GrowableDict
		{
			get
			{
				if (growableDict == null || growableDict.Count != Growables.Count)
				{
					growableDict = new Dictionary<string, GrowableInitData>();
					foreach (GrowableInitData growable in Growables)
						growableDict[growable.codeName] = growable;
				}
				return growableDict;
			}
		}

		public Dictionary<string, InventoryItemInitData> InventoryItemDict
		{
			get
			{
				// Rebuilt whenever the counts differ, keyed by itemCodeName.
				if (inventoryItemDict == null || InventoryItems.Count != inventoryItemDict.Count)
				{
					inventoryItemDict = new Dictionary<string, InventoryItemInitData>();
					foreach (InventoryItemInitData item in InventoryItems)
						inventoryItemDict[item.itemCodeName] = item;
				}
				return inventoryItemDict;
			}
		}
		/// <summary>
		/// Keyed by itemId and rebuilt on a count mismatch, like the card cache.
		/// </summary>
		public Dictionary<string, ShopItemInitData> ShopItemsDict
		{
			get
			{
				if (shopItemsDict == null || shopItemsDict.Count != ShopItems.Count)
				{
					shopItemsDict = new Dictionary<string, ShopItemInitData>();
					foreach (ShopItemInitData item in ShopItems)
						shopItemsDict[item.itemId] = item;
				}
				return shopItemsDict;
			}
		}

		public Dictionary<string, ChestInitData> ChestsDict
		{
			get
			{
				// Unlike the cards, growables, items and shop items, this cache is built once per
				// initData and rebuilt only after initData is replaced.
				if (chestsDict == null)
				{
					chestsDict = new Dictionary<string, ChestInitData>();
					foreach (ChestInitData chest in Chests)
						chestsDict[chest.chestCodeName] = chest;
				}
				return chestsDict;
			}
		}

		public Dictionary<string, DragonInitData> DragonsDict
		{
			get
			{
				if (dragonsDict == null)
				{
					dragonsDict = new Dictionary<string, DragonInitData>();
					foreach (DragonInitData dragon in Dragons)
						dragonsDict[dragon.entityCodeName] = dragon;
				}
				return dragonsDict;
			}
		}

		public Dictionary<string, EntityInitData> AllUnitsDict
		{
			get
			{
				// Built once per initData. Later lists overwrite earlier entries that share a code name, so for
				// a duplicate name a static building beats a tower, which beats a mover, and so
				// on. Dragons are added twice, the second pass after static buildings, so a dragon
				// always wins.
				if (allUnitsDict == null)
				{
					allUnitsDict = new Dictionary<string, EntityInitData>();
					for (int i = 0; i < Heroes.Count;++i)
					{
						allUnitsDict[Heroes[i].entityCodeName] = Heroes[i];
					}
					for (int i = 0; i < Dragons.Count; ++i)
					{
						allUnitsDict[Dragons[i].entityCodeName] = Dragons[i];
					}
					for (int i = 0; i < Bosses.Count; ++i)
					{
						allUnitsDict[Bosses[i].entityCodeName] = Bosses[i];
					}
					for (int i = 0; i < Units.Count; ++i)
					{
						allUnitsDict[Units[i].entityCodeName] = Units[i];
					}
					for (int i = 0; i < Towers.Count; ++i)
					{
						allUnitsDict[Towers[i].entityCodeName] = Towers[i];
					}
					for (int i = 0; i < StaticBuildings.Count; ++i)
					{
						allUnitsDict[StaticBuildings[i].entityCodeName] = StaticBuildings[i];
					}
					for (int i = 0; i < Dragons.Count;++i)
					{
						allUnitsDict[Dragons[i].entityCodeName] = Dragons[i];
					}
				}
				return allUnitsDict;
			}
		}

		public Dictionary<string, Rarity> RarityPerArena
		{
			get { return rarityPerArena; }
		}

		/// <summary>
		/// Returns the cached singleton while that Unity object is still alive; otherwise it
		/// searches the scene, which yields null when no manager exists.
		/// </summary>
		public static new InitDataManager FindInstance()
		{
			if (instance)
				return instance;

			return FindObjectOfType<InitDataManager>();
		}

		/// <summary>
		/// Linear scan in which the first matching skill wins; it returns null when nothing matches
		/// and logs only if logError is set.
		/// </summary>
		public SkillInitData GetSkillData(string skillCodeName, bool logError = true)
		{
			for (int i = 0; i < Skills.Count; i++)
			{
				if (Skills[i].skillCodeName == skillCodeName)
					return Skills[i];
			}

			if (logError)
				Debug.LogError("Unable to find init data for " + skillCodeName);

			return null;
		}

		public AchievementInitData GetAchievementData(string achievementId, bool logError = true)
		{
			for (int i = 0; i < Achievements.Count; i++)
			{
				if (Achievements[i].achievementId == achievementId)
					return Achievements[i];
			}

			if (logError)
				Debug.LogError("Unable to find init data for achievementId " + achievementId);

			return null;
		}

		/// <summary>
		/// Resolves through AllUnitsDict, so the overwrite order described there decides which
		/// entity a shared code name returns.
		/// </summary>
		public EntityInitData GetUnitData(string unitCodeName, bool logError = true)
		{
			EntityInitData result = null;

			if (!AllUnitsDict.TryGetValue(unitCodeName, out result) && logError)
				Debug.LogError("Unable to find init data for " + unitCodeName);

			return result;
		}

		/// <summary>
		/// Picks a dragon by list position, based on the first stage word found in the name. For
		/// example, "Teen" gives dataIndex 3 and returns Dragons[2], and a name with no stage word
		/// returns Dragons[0]. Dragons must be stored in stage order and must hold enough entries
		/// for the chosen index.
		/// </summary>
		public DragonInitData GetDragonUnitDataAlternative(string unitCodeName)
		{
			int dataIndex = 1; // It means Dragon_Child

			if (unitCodeName.Contains("Young"))
				dataIndex = 2;
			else if (unitCodeName.Contains("Teen"))
				dataIndex = 3;
			else if (unitCodeName.Contains("Adult"))
				dataIndex = 4;

			return Dragons[dataIndex - 1];
		}

		/// <summary>
		/// Checks heroes first, then movers, then towers. This is the opposite priority to
		/// AllUnitsDict, so for a shared name it returns the hero's categories while GetUnitData
		/// returns the tower. An unknown name yields an empty array rather than null, so callers
		/// can iterate without checking.
		/// </summary>
		public IEnumerable<EntityCategory> PrioritizedTargetCategory(string codeName)
		{
			foreach (var hero in Heroes)
			{
				if (codeName.Equals(hero.entityCodeName))
					return hero.prioritizedTargetCategories;
			}

			foreach (var mover in Units)
			{
				if (codeName.Equals(mover.entityCodeName))
					return mover.prioritizedTargetCategories;
			}

			foreach (var tower in Towers)
			{
				if (codeName.Equals(tower.entityCodeName))
					return tower.prioritizedTargetCategories;
			}

			return new EntityCategory[] { };
		}

		/// <summary>
		/// Cached lookup that returns null on a miss and logs only when showLog is set.
		/// </summary>
		public GameCard FindGameCard(string codeName, bool showLog = true)
		{
			GameCard result = null;
			if (GameCardDict.TryGetValue(codeName, out result))
				return result;

			if (showLog)
				Debug.LogError("Unable to find game card " + codeName);

			return null;
		}

		public GrowableInitData FindGrowable(string codeName, bool showLog = true)
		{
			GrowableInitData result = null;
			if (GrowableDict.TryGetValue(codeName, out result))
				return result;

			if (showLog)
				Debug.LogError("Unable to find growable " + codeName);

			return null;
		}

		/// <summary>
		/// A miss falls back to GetDragonUnitDataAlternative instead of returning null, so an
		/// unknown name still gets a dragon chosen by the stage words in its name.
		/// </summary>
		public DragonInitData FindDragon(string codeName, bool showLog = true)
		{
			DragonInitData result = null;
			if (DragonsDict.TryGetValue(codeName, out result))
				return result;

			if (showLog)
				Debug.LogError("Unable to find dragon: " + codeName);

			return GetDragonUnitDataAlternative(codeName);
		}

		/// <summary>
		/// Expects PlayerLevels to be sorted so that level n sits at index n - 1; for example,
		/// level 5 reads PlayerLevels[4]. Levels below 1 are clamped to 1, and a level above the
		/// list count fails at the index before any scan can run. If the slot holds the wrong
		/// level, it logs and falls back to a linear search.
		/// </summary>
		public PlayerLevelConfig GetPlayerLevelConfig(int level)
		{
			if (level < 1)
				level = 1;

			PlayerLevelConfig cfg = PlayerLevels[level - 1];
			if (cfg.level == level)
				return cfg;
			else
			{
				Debug.LogError("Not sorted playerlevel configs!");
				foreach (PlayerLevelConfig config in PlayerLevels)
				{
					if (config.level == level)
						return config;
				}
			}
			Debug.LogError("Unable to find player config for level " + level);
			return null;
		}

		/// <summary>
		/// Dereferences the config directly, so the level must resolve to an existing config.
		/// </summary>
		public float GetBuildLimitLengthFactor(int level)
		{
			PlayerLevelConfig config = GetPlayerLevelConfig(level);
			return config.buildLimitLengthFactor;
		}

		/// <summary>
		/// Linear scan by levelCodeName that logs on every miss.
		/// </summary>
		public CampaignInitData FindCampaign(string campaignLevelCodeName)
		{
			foreach (CampaignInitData campaignInitData in CampaignSettings)
			{
				if (campaignInitData.levelCodeName == campaignLevelCodeName)
					return campaignInitData;
			}

			Debug.LogError("Unable to find campaign by level name: " + campaignLevelCodeName);
			return null;
		}

		/// <summary>
		/// Always logs a miss and returns null.
		/// </summary>
		public InventoryItemInitData FindInventoryItem(string codeName)
		{	
			InventoryItemInitData result = null;
			if (!InventoryItemDict.TryGetValue(codeName, out result))
				Debug.LogError("Unable to find inventory item: " + codeName);

			return result;
		}

		/// <summary>
		/// When an id is not in the cache but ends with "Card", a one-card shop item is created on
		/// the spot. For example, "XCard" becomes a Card item with cardCodeName "XCard" and
		/// cardCount 1. That item is new on each call and is not added to the cache. Any other miss
		/// is logged and returns null.
		/// </summary>
		public ShopItemInitData FindShopItem(string itemId)
		{
			ShopItemInitData result = null;
			if (!ShopItemsDict.TryGetValue(itemId, out result))
			{
				if (itemId.EndsWith("Card"))
				{
					result = new ShopItemInitData() { itemId = itemId, itemType = ShopItemType.Card, cardCodeName = itemId, cardCount = 1 };
					return result;
				}

				Debug.LogError("Unable to find shop item: " + itemId);
			}

			return result;
		}

		/// <summary>
		/// Works only when itemId is itself a known shop item. It then collects every shop item
		/// that lists itemId among its bundleIds, adding an item once for each time the id appears
		/// in its list.
		/// </summary>
		public List<ShopItemInitData> FindShopItemsInBundle(string itemId)
		{
			List<ShopItemInitData> result = new List<ShopItemInitData>();
			ShopItemInitData itemData = null;
			if (ShopItemsDict.TryGetValue(itemId, out itemData))
			{
				foreach (ShopItemInitData item in ShopItems)
				{
					foreach (var bundleId in item.bundleIds)
					{
						if (bundleId == itemId)
						{
							result.Add(item);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Uses the same gate as FindShopItemsInBundle, but reads the live shop list held by
		/// ShopManager and returns the price data of the bundle members instead of their init data.
		/// </summary>
		public List<ShopItemPriceData> FindShopItemsPriceDataInBundle(string itemId)
		{
			List<ShopItemPriceData> result = new List<ShopItemPriceData>();
			ShopItemInitData itemData = null;


			if (ShopItemsDict.TryGetValue(itemId, out itemData))
			{
				foreach (ShopItem item in ShopManager.instance.shopItemsList.shopItems)
				{
					foreach (var bundleId in item.bundleIds)
					{
						if (bundleId == itemId)
						{
							result.Add(item.priceData);
						}
					}
				}
			}
			return result;
		}

		public ChestInitData FindChest(string chestCodeName)
		{
			ChestInitData result = null;
			if (!ChestsDict.TryGetValue(chestCodeName, out result))
				Debug.LogError("Unable to find chest: " + chestCodeName);

			return result;
		}

		/// <summary>
		/// Definitions are registered from the initData present at startup. Heroes register entity,
		/// category and same-fraction multipliers, movers and towers register only entity and
		/// category multipliers, and fraction counters come last. The damage system is initialized
		/// before any definition is added.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			downloadFromBackend = true;

			// Initialize hate system
			HateSystem.Initialize(initData.categoryInfos);

			// Initialize damage modification system
			DamageModificationSystem.Initialize();

			foreach (var hero in Heroes)
			{
				DamageModificationSystem.AddCategoryDmgMultiplierDefinition(hero.packageName, hero.entityToEntityDmgMultipliers, hero.entityToCategoryDmgMultiplier);
				DamageModificationSystem.AddHeroFractionDmgMultiplierDefinition(hero.packageName, hero.dmgMultiplierForUnitsOfSameFraction);
			}

			foreach (var mover in Units)
			{
				DamageModificationSystem.AddCategoryDmgMultiplierDefinition(mover.packageName, mover.entityToEntityDmgMultipliers, mover.entityToCategoryDmgMultiplier);
			}

			foreach (var tower in Towers)
			{
				DamageModificationSystem.AddCategoryDmgMultiplierDefinition(tower.packageName, tower.entityToEntityDmgMultipliers, tower.entityToCategoryDmgMultiplier);
			}

			foreach(var fraction in FractionInfos)
			{
				DamageModificationSystem.AddFractionCounterDmgMultiplierDefinition(fraction.source, fraction.dmgMultipliers);
			}
		}

		/// <summary>
		/// Unsubscribes only when a BackendServices instance still exists, which avoids a null
		/// dereference during teardown.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (BackendServices.instance)
				BackendServices.instance.onLoginSuccess -= OnLoginSuccess;
		}

		/// <summary>
		/// Requires BackendServices.instance to exist at this point; each later login success
		/// reruns the data load.
		/// </summary>
		private void Start()
		{
			BackendServices.instance.onLoginSuccess += OnLoginSuccess;
		}

		/// <summary>
		/// Passes itself as the second callback to the backend request, so whenever the backend
		/// invokes that callback the whole load runs again. Any exception is logged and retried
		/// after one second with no retry limit.
		/// </summary>
		public void OnLoginSuccess()
		{
			try
			{
				GameFlowAnalyser.RegisterFlowPoint("Download initData");

				if (downloadFromBackend)
				{
					BackendServices.instance.GetInitDataFromWWW(OnInitDataDownloaded, OnLoginSuccess);
					// The defend-settings cache is cleared as soon as a download is requested,
					// before the new data arrives.
					GameManager.cachePlayerDefendSettingsContainer.Clear();
				}
				else
				{
					// init from memory
					OnInitDataDownloaded(initData);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
				StartCoroutine(OnLoginFailedCorutine());
			}
		}

		private IEnumerator OnLoginFailedCorutine()
		{
			yield return new WaitForSeconds(1);
			OnLoginSuccess();
		}

		/// <summary>
		/// The list checks only log problems; they never stop the new data from being assigned.
		/// Rarities are generated after the assignment because they read Arenas and Chests through
		/// initData.
		/// </summary>
		private void OnInitDataDownloaded(InitData initData)
		{
			if (initData == null)
			{
				Debug.LogError("InitData is null");
			}
			CheckIfListInNullOrEmpty(initData.campaignSettings, "campaignSettings");
			CheckIfListInNullOrEmpty(initData.categoryInfos, "categoryInfos");
			CheckIfListInNullOrEmpty(initData.gameCards, "gameCards");
			CheckIfListInNullOrEmpty(initData.playerLevels, "playerLevels");
			CheckIfListInNullOrEmpty(initData.skills, "skills");
			CheckIfListInNullOrEmpty(initData.staticBuildings, "staticBuildings");
			CheckIfListInNullOrEmpty(initData.towers, "towers");
			CheckIfListInNullOrEmpty(initData.units, "units");
			CheckIfListInNullOrEmpty(initData.heroes, "heroes");
			CheckIfListInNullOrEmpty(initData.xpCardCosts, "xpCardCosts");
			CheckIfListInNullOrEmpty(initData.chests, "chests");
			CheckIfListInNullOrEmpty(initData.chestWorkers, "chestWorkers");
			CheckIfListInNullOrEmpty(initData.arenas, "arenas");
			CheckIfListInNullOrEmpty(initData.dragons, "dragons");
			CheckIfListInNullOrEmpty(initData.shopItems, "shopItems");
			
			// Every lookup cache is cleared here, so each rebuilds from the replaced data.
			this.initData = initData;
			gameCardDict = null;
			growableDict = null;
			inventoryItemDict = null;
			shopItemsDict = null;
			chestsDict = null;
			dragonsDict = null;
			allUnitsDict = null;
			IsInitDataDownloaded = true;
			GameFlowAnalyser.RegisterEndFlowPoint("Download initData");

            GameFlowAnalyser.RegisterFlowPoint("PostDownload initData");
			GenerateRaritiesPerArena();
			BackendServices.instance.UpdateLinkedCardsCollection();

			if (SingletonObservableBehaviour<PlayerHUD>.instance)
                SingletonObservableBehaviour<PlayerHUD>.instance.UpdateHUDWithUserValues();

			GameFlowAnalyser.RegisterEndFlowPoint("PostDownload initData");
		}

		/// <summary>
		/// Returns true for a null or empty list and logs under the given name unless showLogIfNull
		/// is false.
		/// </summary>
		private bool CheckIfListInNullOrEmpty(IList list, string listName, bool showLogIfNull = true)
		{
			if (list == null || list.Count == 0)
			{
				if (showLogIfNull)
					Debug.LogError(listName + " is empty in init data");

				return true;
			}
			return false;
		}

		/// <summary>
		/// For each arena, rarity starts at Common and is raised by looking only at the chest named
		/// first in chestCodeNames. An entry counts when it has at least one draw and a drop chance
		/// above 0.5, and higher enum values rank as rarer. For example, Common (draws 3, 0.9),
		/// Rare (draws 1, 0.6) and Epic (draws 1, 0.2) give Rare. Arena code names must be unique,
		/// because Dictionary.Add throws on a duplicate key.
		/// </summary>
		private void GenerateRaritiesPerArena()
		{
			rarityPerArena = new Dictionary<string, Rarity>();
			List<ArenaInitData> arenas = Arenas;
			List<ChestInitData> chests = new List<ChestInitData>(Chests);
			Rarity rarityMaxValue = Rarity.Common;
			for (int i = 0; i < arenas.Count; i++)
			{
				rarityPerArena.Add(arenas[i].arenaCodeName, Rarity.Common);
				ArenaInitData arena = arenas[i];
				ChestInitData chest = chests.Find(dataArena => dataArena.chestCodeName == arena.chestCodeNames[0]);
				for (int j = 0; j < chest.raritiesCounts.Count; j++)
				{
					if (chest.raritiesCounts[j].draws > 0 && chest.raritiesCounts[j].dropChance > 0.5f && 
						chest.raritiesCounts[j].rarity > rarityPerArena[arenas[i].arenaCodeName])
						rarityPerArena[arenas[i].arenaCodeName] = chest.raritiesCounts[j].rarity;
				}
			}
		}
	}
}
