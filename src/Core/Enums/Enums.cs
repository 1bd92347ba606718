/*
 * Holds the game's shared enumerations for battle entities, attacks, cards, chests, currencies,
 * clans, analytics, achievements and breakpoints. Most carry no explicit numbers, so each member's
 * value is its position from zero, and inserting a member shifts every later value; a few, such as
 * the analytics event kinds and the clan action and avatar kinds, set numbers explicitly instead.
 * Many types are marked for Newtonsoft.Json to read and write through SecuredEnumConverter of
 * themselves, and some also carry MongoEnum. EntityCategory is the only bit-flag set, and
 * EnemyMode gives one number several names.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using UnityEngine.UI;

namespace Core.Enums
{
	public enum EntityBuildState
	{
		Stay,
		Edit
	}

	/// <summary>
	/// NoAttack 0, Preloading 1, Launching 2, Idling 3; OnAttackStageChanged reports moves between
	/// them as old and current.
	/// </summary>
	public enum AttackStage
	{
		NoAttack,
        Preloading,
        Launching,
        Idling
    }

	/// <summary>
	/// Idle 0, PreCast 1, Cast 2; OnCastStageChanged reports transitions as old and current.
	/// </summary>
	public enum CastStage
	{
		Idle,
		PreCast,
		Cast
	}

	/// <summary>
	/// The JsonConverter attribute makes Newtonsoft.Json use SecuredEnumConverter&lt;AttackType&gt;
	/// for this type instead of its default enum handling.
	/// </summary>
	[Newtonsoft.Json.JsonConverter (typeof (SecuredEnumConverter <AttackType>))]
	public enum AttackType
	{
		Attack,
		MeleeNormal,
		MeleeArcDouble,
		MeleeHardAOE,
		BreathArcAOE,
		RangedNormal,
		RangedAOE,
		MeleeArc,
		BeetleWingAttack,
		DemonSkullAttack
	}

	public enum BuildableEnvironmentType
	{
		Growable,
		Decoration
	}

	/// <summary>
	/// Stay is 0, so a zeroed field reads as Stay; OnEntityStateChanged passes these as old/current
	/// pairs.
	/// </summary>
	public enum EntityState
	{
		Stay,
		Run,
		Attack,
		Cast,
		Dead,
		Victory,
		Rotate
	}

	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<DamageType>))]
	public enum DamageType
	{
		Physic,
		Magic,
		Fire,
		Frost,
		Poison
	}

	public enum ElementType
	{
		Fire,
		Water,
		Grass
	}

	public enum AnimationTrigger
	{
		Summon,
		HandleHit,
		PickUp,
		DropDown,
		IsTriggered,
		Feed,
		Appear,
		Teleport,
	}

	/// <summary>
	/// Each single category is one bit, from Towers (1) to Dragon (16384), and the groups below are
	/// OR-ed unions, so (value &amp; Building) != 0 holds for any tower, base, spawn or anti-air
	/// entry. All is -1, with every bit set, so it passes any such test; None is 0 and passes none.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<EntityCategory>))]
	[MongoEnum]
	[System.FlagsAttribute]
	public enum EntityCategory
	{
		None = 0,
		All = -1,

		Towers = 0x1 << 0,
		Base = 0x1 << 1,
		Traps = 0x1 << 2,
		Spawn = 0x1 << 3,
		Decorations = 0x1 << 4,
		Wall = 0x1 << 5,

		/// <summary>
		/// AntiAir (64) and Melee (128) are bits of their own; AntiAir is part of Building, while
		/// Melee belongs to none of the groups below.
		/// </summary>
		AntiAir = 0x1 << 6,
		Melee = 0x1 << 7,
		Ranged = 0x1 << 8,
		AirUnit = 0x1 << 9,
		LandUnit = 0x1 << 10,
		Hero = 0x1 << 11,
		Boss = 0x1 << 12,
		Tank = 0x1 << 13,
		Dragon = 0x1 << 14,

		/// <summary>
		/// DefBuilding = 1 | 8 = 9; Building = 1 | 2 | 8 | 64 = 75.
		/// </summary>
		DefBuilding = Towers | Spawn,
		Building = Towers | Base | Spawn | AntiAir,
		/// <summary>
		/// Units covers bits 8 to 14: 256 + 512 + 1024 + 2048 + 4096 + 8192 + 16384 = 32512.
		/// </summary>
		Units = Ranged | AirUnit | LandUnit | Hero | Boss | Tank | Dragon,
		/// <summary>
		/// Obstacles is just Wall (32); Other = Traps | Decorations = 4 | 16 = 20.
		/// </summary>
		Obstacles = Wall,
		Other = Traps | Decorations
	}

	/// <summary>
	/// Not marked as flags, though Forest (1) and Undead (2) are written as bit shifts; Goblins is
	/// 3, the same number as Forest | Undead, so a bit test with &amp; cannot tell a Goblins value
	/// from one holding both bits.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<EntityFraction>)), MongoEnum]
	public enum EntityFraction
    {
		All = 0,

		Forest = 0x1 << 0,
		Undead = 0x1 << 1,
		Goblins = 3
	}

    public enum EntityClassType
    {
        Entity,
        Attacker,
        Mover,
        None
    }

	/// <summary>
	/// Inited 0 through Rewarded 7; each Broken...ByUserLogin member sits right after Loaded,
	/// Started or Finished respectively, so numeric comparisons place it between two regular
	/// stages.
	/// </summary>
	[MongoEnum]
	public enum BattleState
	{
		Inited,
		Loaded,
		BrokenLoadByUserLogin,
		Started,
		BrokenFinishByUserLogin,
		Finished,
		BrokenRewardByUserLogin,
		Rewarded
	}

	/// <summary>
	/// Unknown is 0, so a default or zeroed value reads as Unknown.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<BattleFailReason>))]
	public enum BattleFailReason
	{
		Unknown,
		EnemyLoggedIn,
		BattleNotInitialized,
		BattleNotLoaded,
		WrongBattleState,
		ServerMaintenance,
		EnemyAlreadyAttacked,
		EnemyProtected,
		UserBanned,
	}

	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<DragonCategory>))]
	public enum DragonCategory
	{
		Red,
		Bone,
		Dark,
		Green,
		Yellow
	}

	/// <summary>
	/// None is 0, so an unset field means no chest size; Basic to Mega run 1 to 4.
	/// </summary>
	public enum ChestSize
	{
		None,
		Basic,
		Greate,
		Super,
		Mega
	}

	public enum CardWindowType
	{
		Info,
		Evolve,
		Compare,
		ShopCardConfirmation
	}

	/// <summary>
	/// 28 members numbered by position from Health 0 to HeroPassiveSkillHPForUnits 27; Count is an
	/// ordinary member with value 2, not a member count.
	/// </summary>
	public enum CardStatisticType
	{
		Health,
		Mana,
		Count,
		Damage,
		SpellDamage,
		DamagePerSecond,
		HealingRate,
		AttackSpeed,
		Range,
		PreferredTarget,
		AreaOfEffect,
		MovementSpeed,
		Other,
		Description,
		Gold,
		HeroDMGPercBonus,
		HeroHPPercBonus,
		UnitsDMGPercBonus,
		UnitsHPPercBonus,
		HeroSkillBoostStrength,
		HeroSkillHeal,
		HeroSkillDuration,
		HeroSkillCooldown,
		SkillDuration,
		HeroPassiveSkillDmgForUnits,
		HeroPassiveSkillASForUnits,
		HeroPassiveSkillRangeForUnits,
		HeroPassiveSkillHPForUnits
	}

	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<EnemyMode>))]
	public enum EnemyMode
	{
		/// <summary>
		/// PvE 0, PvP 1, TestPvE 2.
		/// </summary>
		PvE,
		PvP,
		TestPvE,
		// The campaign's computer enemy under the other names the code gives it.
		Campaign = PvE,
		/// <summary>
		/// Since Campaign, AI, Bot and Human all equal PvE (0), equality tests cannot tell them
		/// apart, and a switch cannot hold a case for PvE and for an alias together (duplicate case
		/// label).
		/// </summary>
		AI = PvE,
		Bot = PvE,
		Human = PvE
	}

	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<BreakpointUserDataRequirementType>))]
	public enum BreakpointUserDataRequirementType
	{
		Gold,
		Gems,
		PvPAttackWins,
		PvPAttackLoses,
		PvPDefenceLoses
	}

	/// <summary>
	/// Common 0 through Ancient 7 in declared order, so numeric comparisons such as rarity &gt;=
	/// Rarity.Epic follow that order; besides the JSON converter, System.ComponentModel type
	/// conversion goes through EnumTypeConverter.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<Rarity>))]
	[TypeConverter(typeof(EnumTypeConverter))]
	public enum Rarity
	{
		Common,
		Normal,
		Uncommon,
		Rare,
		Epic,
		Mythical,
		Legendary,
		Ancient
	}

	/// <summary>
	/// None is last, at 6, so default(CardCategory) and a zeroed field are Hero, not None.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<CardCategory>))]
	public enum CardCategory
	{
		Hero,
		Unit,
		Building,
		Spell,
		MainBase,
		InventoryItem,
		None
	}

	/// <summary>
	/// Numbers are explicit and run without gaps from 0 to 55, so reordering the names does not
	/// change any value.
	/// </summary>
	public enum AnalyticsEventType
	{
		Unknown = 0,

		CampaignProgress = 1,
		TutorialProgress = 2,
		Screen = 3,
		BuildBuilding = 4,
		DestroyBuilding = 5,
		FPS = 6,
		PvPBattleEnd = 7,
		CardReceive = 8,
		CardEvolve = 9,
		CapturedTime = 10,
		ShopBuy = 11,
		AudioSettingsChange = 12,
		AddRemoveCardFromAttackDeck = 13,
		UserSnapshot = 14,
		ResourceSpend = 15,
		QualitySettingsChange = 16,
		Revenge = 17,
		LoginFail = 18,
		BundleDownloadFail = 19,
		ActionState = 20,
		TransactionState = 21,
		GoldBuy = 22,
		ChestInstantOpenBuy = 23,
		DragonLevelUp = 24,
		DragonFeed = 25,
		Checkpoint = 26,
		PromotionState = 27,
		TutorialStep = 28,
		NotificationReceived = 29,
		FacebookData = 30,
		FacebookInvitationData = 31,
		DragonTraining = 32,
		DragonHappiness = 33,
		CreateClan = 34,
		RemoveClan = 35,
		ClanMemberInvitation = 36,
		ClanMemberAcceptInvitation = 37,
		ClanMemberRequest = 38,
		ClanMemberAcceptRequest = 39,
        ClanRecrutationChange = 40,
		ClanJoin = 41,
		ClanLeave = 42,

		Progress = 43,
		Funnel = 44,
		Activity = 45,
		Challenge = 46,
		ChallengeStats = 47,
		User = 48,
		Error = 49,
		EconSource = 50,
		EconSink = 51,
		DeviceStats = 52,
		ClanEvent = 53,
		Hearth = 54,

		MainDownloadHearthbeat = 55
	}

	public enum AnalyticsScreen
	{
		MainBase,
		Cards,
		Deck,
		Ranking,
		Shop,
		Chests,
		Storage,
		Clan,
		Challenge,
		Friends,
		Welcome,
		Ads,
		Loading,
	}

    /// <summary>
    /// Explicit numbers: Unknown 0, then Dev 1 up to Production 4.
    /// </summary>
    public enum AnalyticsStage
	{
		Unknown = 0,
		Dev = 1,
		Stable = 2,
		RC = 3,
		Production = 4
	}

	public enum AnalyticsSource
	{
        Base,
        Clan,
		Tutorial,
		Battle,
		Admin,
		System
    }

	public enum AnalyticsActionState
	{
		Started,
		Accepted,
		Canceled,
		Broken,
		Finished,
		Used,
		Available,
		Failed
	}

	/// <summary>
	/// Slot0, Slot1 and Slot2 take values 2, 3 and 4 by position.
	/// </summary>
	public enum AnalyticsActionTag
	{
		IsFromRevenge,
		IsStolen,
		Slot0,
		Slot1,
		Slot2,
		IsFree
	}


    /// <summary>
    /// NotStarted is 0, so a default value reads as not started.
    /// </summary>
    [MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<FTUEEventStageType>))]
    public enum FTUEEventStageType
    {
        NotStarted,
        Started,
        MilestoneAchieved,
        Finished,
        Error,
        Skipped
    }

    [Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<FTUEEventType>))]
    public enum FTUEEventType
    {
        None,
        HeroSkill,
        TargetingEnemy,
        WindowTest,
        InventoryItems,
        GuardianHatch,
        ChestOpening,
        PVPUnlockReward,
        DefenceDeck,
        FirstLevelUp,
        EvolveCard
    };

	/// <summary>
	/// Passed to OnFreeComputeTime as the kind of free compute time.
	/// </summary>
	public enum ComputeFreeType
	{
		Loading,
		HighFPS,
		AFK
	}

	public enum AnalyticsChallengeAction
	{
		Start,
		End,
		MapLoaded,
		TrueBattleStart,
		TrueBattleEnd
	}

	public enum AnalyticsChallengeType
	{
		Battle
	}

	public enum AnalyticsChallengeSource
	{
		Campaign,
		PvP
	}

	public enum AnalyticsRealtimeEventCategory
	{
		Unknown,
		NetworkStats,
		Disconnects,
		Cheats,
		PVPBattles,
		CampaignBattles
	}

	public enum AnalyticsCheckpointType
	{ 
		FinishLoadingScreen,
		Battle,
		SettingsShow,
		ChestZoom,
		ChestInstantOpen,
		BuyInShop,
		BuyForGems,
		TapDragon, 
		PickupSheep, 
		FeedDragonWithSheep, 
		WonPvP,
		LosePvP,
		LookAtBattleLog, 
		EvolveCard, 
		BuildBuilding, 
		UnstunDragon, 
		ViewRanking, 
		SelectDeck, 
		Revenge, 
		Replay, 
		ClickPromotionAccept,
		Afk,
		ServerMaintenance,
		NotificationReceived,
		TrainDragon,
		HappinessDragon,
		PickupFitnessDummy,
		PickupHappinessBall
	}

	/// <summary>
	/// Like the other breakpoint enums below, it goes through SecuredEnumConverter of itself in
	/// JSON.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<BreakpointType>))]
	public enum BreakpointType
	{
		None,
		UserData,
		OmniataChannel
	}

	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<BreakpointActionType>))]
	public enum BreakpointActionType
	{
		Popup
	}

	/// <summary>
	/// Less 0, ELess 1, Greater 2, EGreater 3, Equal 4 by position.
	/// </summary>
	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<BreakpointComparisonType>))]
	public enum BreakpointComparisonType
	{
		Less,
		ELess,
		Greater,
		EGreater,
		Equal
	}

	[Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<BreakpointTriggerType>))]
	public enum BreakpointTriggerType
	{
		OnPvPBattleEnd,
		OnCampaignBattleEnd,
		OnGameStart
	}

	/// <summary>
	/// None is 0, so an unset condition reads as None.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<AchievementCondType>))]
	public enum AchievementCondType
	{ 
		None,
		MissionId,
		Battles,
		Cards,
		CardPackageName,
		CardRaritySign,
		ArenaId,
		Chests,
		Fraction,
		DragonLevel,
		Days,
		Defences
	}

	/// <summary>
	/// None is 0; the others run from CampaignMission 1 to DonateCards 12 by position.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<AchievementType>))]
	public enum AchievementType
	{
		None,
		CampaignMission,
		NumberOfMultiplayerBattles,
		NumberOfChestsStolen,
		EvolveNumberOfCards,
		SpecifiedCardOnSpecifiedLevel,
		ReachArena,
		BaseDefended,
		FactionMaster,
		CampaigBossKiller,
		LevelUpDragon,
		LoginDaysNumber,
		DonateCards
	}

	/// <summary>
	/// Gold 0, Gems 1, RealMoney 2, GoldFill 3, Tickets 4.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter (typeof (SecuredEnumConverter <CurrencyType>))]
	public enum CurrencyType
	{
		Gold,
		Gems,
		RealMoney,
		GoldFill,
		Tickets
	}

	/// <summary>
	/// Member 0 up to Leader 3 in declared order, so numeric comparison ranks roles;
	/// OnClanRoleChange passes one of these.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<ClanRoleType>))]
	public enum ClanRoleType
	{
		Member,
		Elder,
		CoLeader,
		Leader
	}

	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof (SecuredEnumConverter <ClanRecrutationType>))]
	public enum ClanRecrutationType
	{
		Everyone,
		Applicants,
		NoOne
	}

	/// <summary>
	/// Passed by OnRemovedClanMember as the reason a member left the clan.
	/// </summary>
	[MongoEnum, Newtonsoft.Json.JsonConverter(typeof(SecuredEnumConverter<ClanRemoveMemberReason>))]
	public enum ClanRemoveMemberReason
	{
		Leave,
		Kick
	}

    /// <summary>
    /// Explicit numbers from None 0 to DonateCards 19, without gaps.
    /// </summary>
    public enum ClanActionType
    {
        None = 0,
        LeaveClan = 1,
        RemoveClan = 2,
        EditClanDetails = 3,
        KickMemberTimeRestricted = 4,
        KickMemberUnlimited = 5,
        KickElder = 6,
        KickCoLeader = 7,
        InviteUser = 8,
        AcceptInviteRequests = 9,
        RejectInviteRequests = 10,
        SendClanMail = 11,
        ReceiveClanMail = 12,
        PromoteToElder = 13,
        PromoteToCoLeader = 14,
        PromoteToLeader = 15,
        DemoteElderToMember = 16,
        DemoteCoLeaderToMember = 17,
        RequestForCardsDonation = 18,
        DonateCards = 19
    }

    /// <summary>
    /// None is 0, so a default value means no menu.
    /// </summary>
    public enum ClanMenuType
	{
		None,
		PlayerProfile,
		CreateEditClan,
		ClanSearch,
		ClanInvites,
		ClanInfo,
		NoClanChooseAction,
		ClanJoinRequests
	}

	/// <summary>
	/// None is 0, so a default value reports no donation problem.
	/// </summary>
	public enum DonateCardException
	{
        None,
		NotInClan,
		DoNotHavePrivilages,
		TargetUserIsNotInYourClan,
		TargetUserDidNoRequest,
		DoNotHaveCard,
		DoNotHaveEnoughExp, 
		DailyLimitExceed,
        NoNeedToDonate,
		CanNotDonateMore
	}

    /// <summary>
    /// Explicit numbers from None 0 to PatternDouble 5.
    /// </summary>
    public enum ClanAvatarElementColorType
    {
        None = 0,
        Border = 1,
        Pattern1 = 2,
        Pattern2 = 3,
        Sigil = 4,
        PatternDouble = 5
    }

	/// <summary>
	/// Explicit numbers from None 0 to Sigil 3.
	/// </summary>
	public enum ClanAvatarElementType
	{
		None = 0,
		Banner = 1,
		Pattern = 2,
		Sigil = 3
	}
}
