/*
 * InitData is the root configuration container. It groups the lists of skills, entities by class,
 * campaigns, damage modifiers, cards, player levels, game settings, arenas, rewards, avatar
 * colors, chests, shop progress and first-time-user events, and writes itself out as JSON. Every
 * list and settings object starts non-null except tutorialSettings, and version starts at -1.
 * Smaller records for card XP costs, inventory items and shop pricing sit beside it.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.InitData
{
	[Serializable]
	public class XpCardCostInitData
	{
	    public Rarity rarity;
	    public int xpEvolveCost;
	    public int xpForBurn;
	    public int evolveGoldCost;
	    public int expRewardForPlayer;
	}

    /// <summary>
    /// Альтернативный вариант: разделить эти данные по игровым режимам. 
    /// Но, если будет мультиплеер - то все равно всего будет много информации о юнитах в режиме игры сражения.
    /// 
    /// там будут разные таблицы характеристик.
    /// 
    /// Тогда необділимо будет вытаскивать таблицу из родительских данных...
    /// </summary>
    [Serializable]
	public class InitData
    {
        /// <summary>
        /// Set to -1 by the constructor. It is hidden from the inspector but still serialized.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public int version;

		/// <summary>
		/// The only member not created by construction, so it stays null until assigned.
		/// </summary>
		public TutorialInitData tutorialSettings;

        /// <summary>
        /// Наборы зданий юнитов разных категорий.
        /// </summary>
        [Header("Entity info")]

        #region Entities info

		public List<SkillInitData> skills = new List<SkillInitData>();

        /// <summary>
        /// Entity definitions are split by concrete class. Heroes and bosses are movers, and
        /// ClassType reports Mover for both.
        /// </summary>
        public List<HeroInitData> heroes = new List<HeroInitData>();

        public List<MoverInitData> units = new List<MoverInitData>();

        public List<AttackerInitData> towers = new List<AttackerInitData>();

        public List<EntityInitData> staticBuildings = new List<EntityInitData>();

        public List<BossInitData> bosses = new List<BossInitData>();

        public List<DragonInitData> dragons = new List<DragonInitData>();

        public List<DragonLevelInitData> dragonLevels = new List<DragonLevelInitData>();

        public List<InventoryItemInitData> inventoryItems = new List<InventoryItemInitData>();
        
        public List<GrowableInitData> growables = new List<GrowableInitData>();


        #endregion
        
        /// <summary>
        /// Настройки миссий.
        /// </summary>
		[Header("Settings")]

		public List<CampaignInitData> campaignSettings = new List<CampaignInitData>();

        [Header("Damage modifications")]
        #region Damage modifications

        public List<EntityCategoryInfo> categoryInfos = new List<EntityCategoryInfo>();

        public List<EntityFractionInfo> fractionInfos = new List<EntityFractionInfo>();

        #endregion


        [Header("Card info")]
        #region Cards 

        public List<GameCard> gameCards = new List<GameCard>();

        #endregion

        [Header("Player config")]
        public List<PlayerLevelConfig> playerLevels = new List<PlayerLevelConfig>();
		public List<XpCardCostInitData> xpCardCosts = new List<XpCardCostInitData>();

		[Header("Game config")]
		public GameInitData gameSettings = new GameInitData();

		public ClanSettingsData clanSettings = new ClanSettingsData();

        public ChatMessageSettings chatMessageSettings = new ChatMessageSettings();

		public List<ArenaInitData> arenas = new List<ArenaInitData>();

		public List<AchievementInitData> achievements = new List<AchievementInitData>();

        [Header("Rewards config")]

		public List<DailyRewardsData> dailyRewards = new List<DailyRewardsData>();

		public List<DailyRewardFreindsData> dailyRewardFriends = new List<DailyRewardFreindsData>();
        
		public List<TriggeredRewardData> triggeredRewards = new List<TriggeredRewardData>();

        [Header("Avatar colors config")]
        public List<string> avatarColors = new List<string>();

        /// <summary>
        /// Pairs compare by value through AvatarColorsPair.Equals, so a lookup finds an equal pair
        /// even from a different instance.
        /// </summary>
        public List<AvatarColorsPair> avatarColorsPairs = new List<AvatarColorsPair>();

        [Header("Chest config")]
        public List<ChestInitData> chests = new List<ChestInitData>();

        public List<ChestWorkerInitData> chestWorkers = new List<ChestWorkerInitData>();

        public List<ChestCardsGroup> chestCardsGroups = new List<ChestCardsGroup>();

        [Header("Shop config")]
        public List<ShopItemInitData> shopItems = new List<ShopItemInitData>();
        
        public List<ShopCardsProgressInitData> shopCardsProgress = new List<ShopCardsProgressInitData>();

		public List<ShopHeroCardsProgressInitData> shopHeroCardsProgress = new List<ShopHeroCardsProgressInitData>();

        public List<ShopWorkersProgressInitData> shopWorkersProgress = new List<ShopWorkersProgressInitData>();

        [Header("Tutorial|FTUE")] 
        public List<FTUEInitData> ftues = new List<FTUEInitData>();

        /// <summary>
        /// Only version is set here; the field initializers create everything else.
        /// </summary>
        public InitData()
        {
            version = -1;
        }

        /// <summary>
        /// Uses default JsonConvert settings, which leave out JsonIgnore members but write public
        /// read-only properties. Reading DailyRewardResetTime and ShopCardsRefreshTime during
        /// serialization parses their strings, so both strings must hold valid times.
        /// </summary>
        public string ToJson() {
            return JsonConvert.SerializeObject(this);
        }
    }

    [Serializable]
	public class InventoryItemInitData
	{
		public string itemName;
		public string itemCodeName;
		public string packageName;
		public string setCodeName;
		public Rarity rarity;
		public InventoryItemSlotType slotType;
		public float bonus;
		public InventoryItemBonusType bonusType;
		public float inSetBonusFactor;
		public string descriptionInfo;        
	}


	/// <summary>
	/// Gives one price per rarity tier for the purchase numbered purchaseId.
	/// </summary>
	[Serializable]
	public class ShopCardsProgressInitData
	{
		public int purchaseId;
		public int commonPrice;
        public int normalPrice;
		public int uncommonPrice;
        public int rarePrice;
		public int epicPrice;
		public int mythicalPrice;
		public int legendaryPrice;
        public int ancientPrice;
    }

	/// <summary>
	/// Has the same per-rarity price layout as ShopCardsProgressInitData, kept as a separate list.
	/// </summary>
	[Serializable]
	public class ShopHeroCardsProgressInitData
	{
		public int purchaseId;
		public int commonPrice;
        public int normalPrice;
		public int uncommonPrice;
        public int rarePrice;
		public int epicPrice;
		public int mythicalPrice;
		public int legendaryPrice;
        public int ancientPrice;
	}

	[Serializable]
	public class ShopItemInitData
	{
		public string itemId;
		public string[] bundleIds;
		public ShopItemType itemType;
        public PackSize packSize;
		public string itemName;
		public string appStoreId;
		public string googlePlayId;
		public string steamId;
		public float steamPriceUSD;
		public float steamPriceEUR;
		public string cardCodeName;
		public int cardCount;
		public string chestCodeName;
		public float workTime;
		public CurrencyType resourceCurrency;
		public int resourceValue;
	}

    [Serializable]
    public class ShopWorkersProgressInitData
    {
        public int purchaseId;
        public int price;
    }
}
