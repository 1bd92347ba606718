/*
 * Holds the player's profile as one object that Newtonsoft.Json writes through ToJson, and keeps
 * client-only state in members marked JsonIgnore. The HandleXFromDB methods apply incoming changes
 * to it. Card changes update the Cards dictionary, which is keyed by base code name, then update
 * the matching linked card held by BackendServices, BuildManager for buildings, and the attack and
 * defend decks that use the card. Arena lookups walk InitDataManager's arena list by trophy
 * thresholds. Hero inventory edits are applied locally and logged by LocalUpdateHeroesInventory,
 * and BackendUpdateHeroesInventory later sends the log in one batch and empties it. OnLoadedFromDB
 * waits for init data before choosing a hero from the campaign stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenleRix;
using Newtonsoft.Json;
using Core;
using Core.Enums;
using Core.InitData;
using Core.Models;
using Core.Settings;
using UnityEngine;

[Serializable]
public class User
{
    /// <summary>
    /// AttackSettings sizes its array with MAX_ATTACK_DECKS, so it exposes one deck even though
    /// five AttackSettingsN properties exist.
    /// </summary>
    public const int MAX_ATTACK_DECKS = 1;
    public const int MAX_DEFENCE_DECKS = 1;
    public const int AVILABLE_DEFENCE_DECKS = 1;

    /// <summary>
    /// Holds the stored peak only; the public MaxTrophies property, which is not ignored, carries
    /// the value in and out of JSON.
    /// </summary>
    [JsonIgnore] int maxTrophies;

    [JsonIgnore] int attacksSinceLastLogin;
    /// <summary>
    /// Each event is raised only when it has a subscriber. onGameCardAddedToCardBook receives the
    /// new card's code name from HandleCardExpChangeFromDB.
    /// </summary>
    public event Action<string> onGameCardAddedToCardBook;
	public event Action onEntitiesListChanged;
	public event Action<int> onAttacksSinceLastLoginChanged;
    public event Action<string> onUsernameChanged;

    public ChatBannedData ChatBanned;

    /// <summary>
    /// Only FTUEEvents and TriggeredRewards are created here; Cards, Chests, ChestGoblins and the
    /// other collections stay null until deserialisation fills them, and the methods below that
    /// loop over them need them set.
    /// </summary>
    public User()
    {
        FTUEEvents = new Dictionary<FTUEEventType, FTUEData>();
        TriggeredRewards = new Dictionary<string, TriggeredRewardUserData>();
    }

    // Singleton
    static public User LocalUser
    {
        get {
            // With no BackendServices instance there is no local user, and IsLocalUser then
            // reports false for every User.
            if(BackendServices.instance == null)
            {
                return null;
            }

            return BackendServices.instance.User;
        }
    }

	// All fields from schema are listed here
    public string UserId { get; set; }
    public string Name { get; set; }
    public string ReferralCode { get; set; }
    public string LastActiveDate { get; set; }
    public bool IsUserNameSet { get; set; }
    public int Level { get; set; }
    public int Experience { get; set; }
    public string BalanceGroup { get; set; }
    public string PromotionGroup { get; set; }
    public int StarsForChest { get; set; }
    public TutorialStageType TutorialStage { get; set; }
    public bool TutorialFinished { get; set; }
    public int Wins { get; set; }
    public int WinsAttacks { get; set; }
    public int WinsAttacksInRow { get; set; }
    public int LosesAttacks { get; set; }
    public int Loses { get; set; }
    public int LosesAttacksInRow { get; set; }
    public int CampaignStars { get; set; }
    public int CampaignStage { get; set; }
    /// <summary>
    /// These date fields are kept as strings and turned into UTC times by the Get…Date methods
    /// below through ParseToUTCTime.
    /// </summary>
    public string ProtectedTill { get; set; }
    public string LastStarChestOpenDate { get; set; }
    public string LastFreeChestOpenDate { get; set; }
    public int Gems { get; set; }
    public int Gold { get; set; }
    public int Trophies { get; set; }
    public string Clan { get; set; }
    public string ClanAvatar { get; set; }
    public string ClanName { get; set; }
    public Dictionary<string, ClanInvitationWithClanData> ClanMemberInvitations { get; set; }
    public Dictionary<string, ClanInvitationWithClanData> ClanMemberRequests { get; set; }

    public int UniqueCardsCount { get; set; }
    public Dictionary<string, UserGameCard> Cards { get; set; }
    public UserDefendSettings DefendSettings { get; set; }
    public UserAttackSettings AttackSettings0 { get; set; }
    public UserAttackSettings AttackSettings1 { get; set; }
    public UserAttackSettings AttackSettings2 { get; set; }
    public UserAttackSettings AttackSettings3 { get; set; }
    public UserAttackSettings AttackSettings4 { get; set; }

    public List<UserChest> Chests { get; set; }
    public List<UserGoblinChestWorker> ChestGoblins { get; set; }
    public Dictionary<string, string> LastItemBuyTimes { get; set; }
    public UserInventory Inventory { get; set; }
    public DragonCategory UsedDragon { get; set; }
    public Dictionary<DragonCategory, UserDragon> Dragons { get; set; }
    public ServerMaintenanceData CurrentServerMaintenanceState { get; set; }
    public int UsedDailyRewardedVideoAds { get; set; }
    public string LastWatchedRewardedVideoAdDate { get; set; }
    public string RateUsDate { get; set; }
    public string LastGrowableSpawnDate { get; set; }

    // last time and day index of drawn daily reward
    public int DailyRewardDay { get; set; }
    /// <summary>
    /// Unlike the string dates above, these are DateTime values that the JSON converter reads
    /// directly.
    /// </summary>
    public DateTime DailyRewardDayDate { get; set; }

    // Spined wheel fields
    public int DailyRewardsTickets { get; set; }
    public DateTime DailyRewardsLastFreeSpin { get; set; }
    public DateTime DailyRewardsLastPaidSpin { get; set; }

    // Achievements fields

    public int TransactionCount { get; set; }
    public int EvolveCardCount { get; set; }
    /// <summary>
    /// Not serialised and zero until RefreshCardEvolutionsCount runs, which happens after a rarity
    /// change or a newly added card.
    /// </summary>
    [JsonIgnore] public int CardEvolutionsCount {get; private set;}
    public int StealChestCount { get; set; }
    public int LoginDaysCount { get; set; }
    public int CardsDonatedCount { get; set; }
    public List<TierSpendingData> TierSpendings { get; set; }

    // FTUE fields
    public Dictionary<FTUEEventType, FTUEData> FTUEEvents { get; set; }
    public bool IsTester { get; set; }

    // Promo Services fields
    public Dictionary<string, TriggeredRewardUserData> TriggeredRewards { get; set; }

    public int MaxTrophies
    {
        // The getter never reports less than the current Trophies. For example, a stored peak of
        // 1200 with 1500 trophies now reads as 1500, even though the setter stored 1200.
        get { return Mathf.Max(maxTrophies, Trophies); }
        set { maxTrophies = value; }
    }

    [JsonIgnore] public int AttacksSinceLastLogin
    {
        get { return attacksSinceLastLogin; }
        // The event is invoked only when it has a subscriber, so setting this property with no
        // subscriber just stores the value.
        set { attacksSinceLastLogin = value; if(onAttacksSinceLastLoginChanged != null) onAttacksSinceLastLoginChanged(value); }
    }

	/// <summary>
	/// Cached so that AttackSettings hands back the same array instance on each read.
	/// </summary>
	[JsonIgnore] private UserAttackSettings[] attackSettingsArray;
    public UserAttackSettings[] AttackSettings
    {
        get
        {
            if(attackSettingsArray == null)
            {
                attackSettingsArray = new UserAttackSettings[MAX_ATTACK_DECKS];//Establecemos el primero en este caso
            }

            // Slot 0 is refreshed from AttackSettings0 on every read, so a later assignment to
            // AttackSettings0 is seen, and anything written into slot 0 by a caller is overwritten
            // on the next read.
            attackSettingsArray [0] = AttackSettings0;

            return attackSettingsArray;
        }
    }

    public int AvailableDecksCount
    {
        get
        {
            // Counts the non-null slots of AttackSettings; with one slot the result is 0 or 1.
            return AttackSettings.Count(atkS => atkS != null);
        }
    }

    [JsonIgnore] public bool IsLocalUser
    {
        get
        {
            // Reference comparison: true only for the exact instance held by BackendServices, not
            // for a copy with the same UserId.
            return this == LocalUser;
        }
    }

    [JsonIgnore] public string LastBattleId { get; set; }
    [JsonIgnore] public GameSetup LastBattleGameSetup { get; set; }

    public string FacebookId { get; set; }
    public string GameCenterId { get; set; }
    public string GooglePlayId { get; set; }
    /// <summary>
    /// Set only by ValidateGameCenter and ValidateGooglePlay, so both stay false until those run
    /// after the ids are known.
    /// </summary>
    bool _gameCenterConnected;
    bool _googlePlayConnected;

    public bool HasGameCenterConnected
    {
        get { return _gameCenterConnected; }
    }

    public bool HasGooglePlayConnected
    {
        get { return _googlePlayConnected; }
    }

    [JsonIgnore] public ClanData CurrentClan { get; set; }

    #region public methods

    public bool HasFreeSpin()
    {
        DateTime nextFreeSpin = NextFreeSpinTime();

        // The remaining time is truncated to whole seconds, so 0.7 seconds left becomes 0 and
        // already counts as a free spin; the current time is converted to UTC, so the stored spin
        // date is compared as UTC.
        int timeToFreeSpin = (int)(nextFreeSpin - TimeManager.CurrentTime.ToUniversalTime()).TotalSeconds;
        bool canDoFreeSpin = timeToFreeSpin <= 0;

        return canDoFreeSpin;
    }

    /// <summary>
    /// Builds the reset moment on the day of the last free spin and pushes it one day later if the
    /// spin came after it. With a 10:00 reset, a spin at 14:00 on day D gives 10:00 on day D+1,
    /// while a spin at 08:00 on day D gives 10:00 on day D, which has already passed. A default
    /// DailyRewardsLastFreeSpin gives a reset in year 1, so a spin is free.
    /// </summary>
    public DateTime NextFreeSpinTime()
    {
        DateTime lastFreeSpinDate = DailyRewardsLastFreeSpin;
        TimeSpan dailyResetTime = InitDataManager.instance.GameSettings.DailyRewardResetTime;
        DateTime dailyResetSpinDateForLastFreeSpin = new DateTime(lastFreeSpinDate.Year, lastFreeSpinDate.Month, lastFreeSpinDate.Day,//Date
                                                                  dailyResetTime.Hours, dailyResetTime.Minutes, dailyResetTime.Seconds);//Hour

        if(lastFreeSpinDate > dailyResetSpinDateForLastFreeSpin)//Reset
        {
            dailyResetSpinDateForLastFreeSpin = dailyResetSpinDateForLastFreeSpin.AddDays(1);
        }

        return dailyResetSpinDateForLastFreeSpin;
    }

    #endregion
    #region interface

    public String ToJson()
    {
        // With default settings every public property and field not marked JsonIgnore is written,
        // including computed getters such as AttackSettings, AvailableDecksCount and MaxTrophies.
        return JsonConvert.SerializeObject(this);
    }

    public override String ToString()
    {
        // Name and id separated by two spaces, for logs.
        return Name + "  " + UserId;
    }

    public void DefaultInit()
    {
        // Resets only these four values; cards, decks and every other field are left as they are.
        Level = 1;
        Experience = 0;
        Gems = 0;
        Gold = 0;
    }

    /// <summary>
    /// Sums, over all cards, how many rarity steps each card stands above its required drop rarity,
    /// clamped at zero. A card with rarity value 3 and drop rarity 1 adds 2; one below its drop
    /// rarity adds 0. Cards must be non-null and each card's InitData present.
    /// </summary>
    public void RefreshCardEvolutionsCount()
    {
        CardEvolutionsCount = 0;

        foreach(KeyValuePair<string, UserGameCard> _pair in Cards)
        {
            GameCard _card = _pair.Value.InitData;

            CardEvolutionsCount += Mathf.Max(0, (int)_card.rarity - (int)_card.requiredDropRarity);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="cardCodeName"></param>
    /// <param name="showLog"></param>
    /// <returns></returns>
    public UserGameCard FindGameCard(string cardCodeName, bool showLog = true)
    {
        // Cards is keyed by base code name, so the lookup goes by base first and then compares the
        // full code name. A card stored under the same base with a different full name, such as
        // another rarity, counts as not found and returns null, and with showLog both warnings are
        // logged.
        string cardBaseCodeName = Card.CardToBaseCodeName(cardCodeName);

        UserGameCard _userGameCard = null;
        if(Cards.TryGetValue(cardBaseCodeName, out _userGameCard))//Si hemos encontrado la carta
        {
            if(_userGameCard.CodeName == cardCodeName)//Comparamos sus nombres
            {
                return _userGameCard;
            }

            if(showLog)
            {
                Debug.LogWarning("Unable to find card " + cardCodeName + " in user's card book but found its package name sibling: " + _userGameCard.CodeName);
            }
        }

        if(showLog)
        {
            Debug.LogWarning("Unable to find card " + cardCodeName + " in user's card book");
        }

        return null;
    }

    /// <summary>
    /// Returns whatever card is stored under the base, whatever its full code name; the rarity
    /// change below uses this because the stored full name is about to change.
    /// </summary>
    public UserGameCard FindGameCardByBaseCodeName(string cardBaseCodeName, bool showLog = true)
    {
        UserGameCard _userGameCard = null;
        if(Cards.TryGetValue(cardBaseCodeName, out _userGameCard))//Si hemos encontrado la carta
        {
            return _userGameCard;
        }

        if(showLog)
        {
            Debug.LogWarning("Unable to find card " + cardBaseCodeName + " in user's card book");
        }

        return null;
    }

    public UserAttackSettings GetAttackSettings(int index)
    {
        // Maps indexes 0 to 4 to the five properties, so unlike AttackSettings it reaches every
        // deck; any other index, negative included, gives null.
        if(index == 0)
        {
            return AttackSettings0;
        }
        if(index == 1)
        {
            return AttackSettings1;
        }
        if(index == 2)
        {
            return AttackSettings2;
        }
        if(index == 3)
        {
            return AttackSettings3;
        }
        if(index == 4)
        {
            return AttackSettings4;
        }
        return null;
    }

    public UserDragon GetCurrentDragon()
    {
        // Precondition: Dragons holds an entry for UsedDragon; otherwise the dictionary indexer
        // throws KeyNotFoundException.
        return Dragons[UsedDragon];
    }

    public ClanMemberData GetCurrentClanMemberData()
    {
        // Null both when no clan data is loaded and when this UserId is not among its members.
        if(CurrentClan == null)
        {
            return null;
        }
        if(!CurrentClan.clanMembers.ContainsKey(UserId))
        {
            return null;
        }

        return CurrentClan.clanMembers[UserId];
    }

    #endregion

    #region internal methods
    public DateTime? GetProtectedTillTime()
    {
        // These getters return ParseToUTCTime's nullable result for the stored string unchanged.
        return ProtectedTill.ParseToUTCTime();
    }

    public DateTime? GetLastActiveDate()
    {
        return LastActiveDate.ParseToUTCTime();
    }

    public DateTime? GetLastStarChestOpenDate()
    {
        return LastStarChestOpenDate.ParseToUTCTime();
    }

    public DateTime? GetLastFreeChestOpenDate()
    {
        return LastFreeChestOpenDate.ParseToUTCTime();
    }

    public DateTime? GetRateUsDate()
    {
        return RateUsDate.ParseToUTCTime();
    }

    public DateTime GetLastGrowableSpawnDate()
    {
        // A null result maps to tick 0 (year 1), so a missing spawn date looks as if it lies far
        // in the past.
        return LastGrowableSpawnDate.ParseToUTCTime() ?? new DateTime(0);//Mapeamos el valor a utc
    }

    public float GetTimeFromLastGrowableSpawn()
    {
        DateTime _lastGrowableSpawnDate = GetLastGrowableSpawnDate();
        TimeSpan _timeFromLastGrowableSpawn = TimeManager.CurrentUTCTime - _lastGrowableSpawnDate;
        double _days = _timeFromLastGrowableSpawn.TotalDays;
        // Caps the result at 360 days in seconds (360 × 86400 = 31104000), so a missing date, read
        // as year 1, yields the cap. A spawn date in the future gives a negative value.
        if(_days > 360)
        {
            return 31104000f;
        }
        else
        {
            return (float)_timeFromLastGrowableSpawn.TotalSeconds;
        }
    }

    /// <summary>
    /// The arena list must be non-empty and sorted by ascending minTrophies, because the walk stops
    /// at the first arena the player has not reached. With minimums 0, 400 and 800 and 500
    /// trophies, this returns the second arena. Trophies below the first minimum still return the
    /// first arena.
    /// </summary>
    public ArenaInitData GetCurrentArena()
    {
        List<ArenaInitData> arenasList = InitDataManager.instance.Arenas;
        ArenaInitData arenaData = arenasList[0];

        for(int i = 0; i < arenasList.Count; i++)
        {
            if(Trophies >= arenasList[i].minTrophies)
            {
                arenaData = arenasList[i];
            }
            else
            {
                break;
            }
        }

        return arenaData;
    }

    /// <summary>
    /// Same walk as GetCurrentArena, but the first arena not reached fills slot 1. With minimums 0,
    /// 400 and 800, 500 trophies give the second and third arenas, and 900 gives the third twice,
    /// because slot 1 falls back to slot 0.
    /// </summary>
    public ArenaInitData[] GetCurrentAndNextArenas()
    {
        List<ArenaInitData> arenasList = InitDataManager.instance.Arenas;
        ArenaInitData[] arenaData = new ArenaInitData[]{ arenasList[0], null };//0 current, 1 next

        for(int i = 0; i < arenasList.Count; i++)
        {
            if(Trophies >= arenasList[i].minTrophies)
            {
                arenaData[0] = arenasList[i];
            }
            else
            {
                arenaData[1] = arenasList[i];
                break;
            }
        }

        if(arenaData[1] == null)
        {
            arenaData[1] = arenaData[0];
        }

        return arenaData;
    }

    /// <summary>
    /// Uses MaxTrophies and scans the whole list without stopping, keeping the last index whose
    /// minimum is reached, then steps one arena further if there is one. With minimums 0, 400 and
    /// 800 and a peak of 500, this returns the 800 arena; at the top arena it returns the top
    /// arena.
    /// </summary>
    public ArenaInitData GetTheBestArena()
    {
        List<ArenaInitData> arenasList = InitDataManager.instance.Arenas;
        ArenaInitData arenaData = arenasList[0];
        int bestCurrentArenaIndex = 0;

        for(int i = 0; i < arenasList.Count; i++)
        {
            if(MaxTrophies >= arenasList[i].minTrophies)
            {
                bestCurrentArenaIndex = i;
                arenaData = arenasList[bestCurrentArenaIndex];
            }
        }
        if(bestCurrentArenaIndex + 1 < arenasList.Count)
        {
            bestCurrentArenaIndex ++;
            arenaData = arenasList[bestCurrentArenaIndex];
        }
        return arenaData;
    }

    public void HandleCardLevelChangeFromDB(string cardCodeName, int level)
    {
        // Needs an exact code name match; on a mismatch FindGameCard logs and the level change is
        // dropped.
        UserGameCard _userGameCard = FindGameCard(cardCodeName);
        if(_userGameCard != null)
        {
            _userGameCard.EntityLevel = level;
        }
    }

    public void HandleCardRemoveFromDB(string codeName)
    {
        // Removal goes by base code name, so the stored card is removed whatever its rarity
        // suffix; a missing key does nothing.
        string cardBaseCodeName = Card.CardToBaseCodeName(codeName);
        Cards.Remove(cardBaseCodeName);
    }

    public void HandleCardRarityChangeFromDB(string oldCodeName, Rarity newRarity)
    {
        // Steps run in order: rename the stored card, refresh its linked card and building,
        // rewrite attack decks and defend entities from the old name to the new one, then recount
        // evolutions. The old name is needed throughout, so the card is found by base name.
        string cardBaseName = Card.CardToBaseCodeName(oldCodeName);
		#pragma warning disable
		UserGameCard _userGameCard = FindGameCardByBaseCodeName(cardBaseName);
        #pragma warning restore

        if(_userGameCard == null)
        {
            return;
        }

        // The new suffix is an underscore plus the first letter of the lower-cased rarity enum
        // name, appended to the base and converted to card code form.
        _userGameCard.CodeName = Card.SimpleToCardCodeName(cardBaseName + (string.Format("_{0}", newRarity.ToString().ToLower()[0])));//Actualizamos su rareza

        //Actualizamos el linked card
        if(!BackendServices.instance.LinkedCards.IsEmptyOrNull() && BackendServices.instance.LinkedCards.ContainsKey(cardBaseName))
        {
            BackendServices.instance.LinkedCards[cardBaseName].UpdateByUserCard(_userGameCard);
        }
        {
            // Only building cards update BuildManager, and only when a BuildManager exists.
            if(BuildManager.instance != null && _userGameCard.GetGameCard().category == CardCategory.Building)
            {
                BuildManager.instance.UpdateEvolution(_userGameCard.CodeName);
            }
        }

        //Actualizamos los attack settings que lo contengan
        foreach(UserAttackSettings _attackSettings in AttackSettings)
        {
            // AttackSettings holds only slot 0, so only that deck is rewritten here; empty slots
            // and slots without a deck are skipped.
            if(_attackSettings == null || _attackSettings.Deck == null)
            {
                continue;
            }

            //Cada atk settings
            string heroCardCodeName = Card.SimpleToCardCodeName(_attackSettings.HeroId);

            // Hero ids are kept in simple form, so they are converted to card form before
            // comparing with oldCodeName. When the hero matches, the deck itself is not scanned,
            // and the slot is marked dirty.
            if(heroCardCodeName.Equals(oldCodeName))//Comparamos su heroId
            {
                _attackSettings.HeroId = Card.CardToSimpleCodeName(_userGameCard.CodeName);
                _attackSettings.IsDirty = true;
            }
            else
            {
                List<string> deck = _attackSettings.Deck;
                // Deck entries are held in card code form; at most one entry per deck is replaced
                // because the loop stops at the first match.
                for(int j = 0; j < deck.Count; j++)//Comparamos sus cards
                {
                    if(deck[j].Equals(oldCodeName))
                    {
                        deck[j] = _userGameCard.CodeName;
                        _attackSettings.IsDirty = true;

                        break;
                    }
                }
            }
        }

        //Actualizamos los defense settings que lo contengan
        string oldInstanceSimpleCodeName = Card.CardToSimpleCodeName(oldCodeName);
        // Defend entities hold simple code names, so both names are converted before comparing.
        // DefendSettings must be non-null.
        string newInstanceSimpleCodeName = Card.CardToSimpleCodeName(_userGameCard.CodeName);
        foreach(EntityInstance _entityInstance in DefendSettings.Entities)
        {
            if(_entityInstance == null)//Null
            {
                continue;
            }

            if(_entityInstance.CodeName.Equals(oldInstanceSimpleCodeName))//Si esta la instancia de la carta que lo cambiamos
            {
                _entityInstance.CodeName = newInstanceSimpleCodeName;
            }
        }

        //Debug ->
        Debug.Log("Evolved card " + oldCodeName + " to " + _userGameCard.CodeName);

        //Recalculamos el numero de evolutions
        RefreshCardEvolutionsCount();
    }

    /// <summary>
    /// Adds experience to the card the user owns or creates the card on its first grant, then keeps
    /// the linked card, BuildManager, the evolution count and analytics in step.
    /// </summary>
    public void HandleCardExpChangeFromDB(string codeName, int expToAdd, string requestKey = "Missing", bool isFromGlobalMessage = false, bool sendAnalytics = true)
    {
        if(!isFromGlobalMessage)
        {
            // Only direct request replies are cached, keyed by the current request's hash; global
            // messages skip the cache.
            LinkedCardsCache.LastUpdateHashCode = GlobalResponse.CurrentProceededRequest.GetHashCode();
            LinkedCardsCache.AddToLastUpdateCache(codeName, expToAdd);
        }

        UserGameCard _userGameCard = null;

        //El codigo de carta entra con el level, lo separamos
        string codeNameWithoutLevel = codeName.Split('_')[0];

        //Miramos si esta en la cartera de cartas
        foreach(KeyValuePair<string, UserGameCard> pair in Cards)
        {
            // A card matches either by exact code name or when its dictionary key equals the text
            // before the first underscore, so "knight_2" also matches the stored "knight". A name
            // without an underscore is compared whole.
            bool _cardFind = pair.Value.CodeName == codeName;
            if(!_cardFind)
            {
                if(pair.Key == codeNameWithoutLevel)
                {
                    _cardFind = true;//Adelanto nueva version de la carta
                }
            }

            if(_cardFind)//Comparacion usada para las cartas que pueden tener varios niveles
            {
                _userGameCard = pair.Value;
                // Only the first matching card gets the experience, and the loop then stops.
                _userGameCard.Experience += expToAdd;

                //actualizar nivel de una carta
                if(!PersistentSingleton<BackendServices>.instance.LinkedCards.IsEmptyOrNull())//No empieza en el mainMenu
                {
                    //Actualizamos tambien la carta en el menu de edificios, si hay si
                    if(PersistentSingleton<BackendServices>.instance.LinkedCards.ContainsKey(_userGameCard.BaseCodeName))
                    {
                        // The linked card receives the card's new total, not the amount just
                        // added.
                        LinkedCard linkedBuild = PersistentSingleton<BackendServices>.instance.LinkedCards[_userGameCard.BaseCodeName];
                        linkedBuild.UpdateWithNewExperience(_userGameCard.Experience);
                    }
                    else
                    {
                        // Logged only when linked cards exist but none belongs to this base; the
                        // experience is still added.
                        Debug.LogError("Unable to find on linked card[0]: " + _userGameCard.BaseCodeName);
                    }
                }
                break;
            }
        }

        GameCard _card = null;

        //Si no existia entonces creamos una nueva
        if(_userGameCard == null)
        {
            // Reached only when nothing matched; the new card is stored under its BaseCodeName, so
            // later lookups by base find it.
            _userGameCard = new UserGameCard();
            _userGameCard.CodeName = codeName;
            _userGameCard.Experience = expToAdd;
            Cards [_userGameCard.BaseCodeName] = _userGameCard;//Se agrega a la carteta

            if(onGameCardAddedToCardBook != null)
            {
                onGameCardAddedToCardBook(_userGameCard.CodeName);
            }

            if(!PersistentSingleton<BackendServices>.instance.LinkedCards.IsEmptyOrNull())//A la hora de construir se crea y se crashea
            {
                //Actualizamos tambien la carta en el menu de edificios, si hay si
                if(PersistentSingleton<BackendServices>.instance.LinkedCards.ContainsKey(_userGameCard.BaseCodeName))
                {
                    LinkedCard _linkedCard = PersistentSingleton<BackendServices>.instance.LinkedCards[_userGameCard.BaseCodeName];
                    // The extra argument true is passed only for newly created cards; updates to
                    // existing cards use UpdateWithNewExperience instead.
                    _linkedCard.UpdateByUserCard(_userGameCard, true);
                    {
                        if(BuildManager.instance != null && _linkedCard.GetGameCard().category == CardCategory.Building)
                        {
                            BuildManager.instance.UpdateEvolution(codeName);
                        }
                    }
                }
                else
                {
                    Debug.LogError("Unable to find on linked card[1]: " + _userGameCard.BaseCodeName);
                }
            }

            _card = _userGameCard.InitData;
            if(sendAnalytics)
            {
                AnalyticsManager.SendCardRarityChange(_userGameCard.BaseCodeName,
                                                      (Int32)_userGameCard.Experience,
                                                      _card.rarity,
                                                      _card.category,
                                                      false);
            }
            RefreshCardEvolutionsCount();
        }

        // Existing cards reach this point with _card still null, so both paths load InitData
        // before sending. A new card sends both the rarity-change event and the received-card
        // event.
        if(_card == null)
        {
            _card = _userGameCard.InitData;
        }
        if(sendAnalytics)
        {
            AnalyticsManager.SendReceivedCard(_userGameCard.BaseCodeName, expToAdd, (Int32)_userGameCard.Experience, _card.rarity, _card.category);
        }
    }

    public void HandleDefendSettingsCardRemove(string cardPackageName, string instanceId)
    {
        // Removes every defend entity whose code name equals the simple form of the card, so all
        // placed instances of that card are removed; subscribers are then told the list changed.
        DefendSettings.Entities.RemoveAll(e => e != null && e.CodeName == Card.CardToSimpleCodeName(cardPackageName));
        OnEntitiesListchanged();
    }

    public void HandleUsernameChanged(string newUserName)
    {
        // Only raises the event; Name itself is not changed here.
        if(onUsernameChanged != null)
        {
            onUsernameChanged(newUserName);
        }
    }

    public void OnEntitiesListchanged()
    {
        if(onEntitiesListChanged != null)
        {
            onEntitiesListChanged();
        }
    }

    public void LinkCardBookWithDecks()
    {
    }

    public void HandleChestReceive(UserChest chest, int chestId)
    {
        if(chest == null)
        {
            Debug.LogError("User got null chest");
            return;
        }

        // Pads Chests with null slots so chestId exists. For example, a Count of 2 with chestId 4
        // adds three nulls and then fills slot 4; the padded slots count as free in
        // HasAnyChestSlotFree. chestId must not be negative.
        while(Chests.Count < chestId + 1)
        {
            Chests.Add(null);
        }

        Chests [chestId] = chest;
    }

    public DateTime GetItemLastBuyTime(string itemName)
    {
        // Gives DateTime.MinValue when nothing is recorded, and any stored string must parse,
        // because .Value is read from the nullable result.
        if(LastItemBuyTimes.ContainsKey(itemName) &&
            LastItemBuyTimes[itemName] != null)
        {
            return LastItemBuyTimes[itemName].ParseToUTCTime().Value;
        }

        return DateTime.MinValue;
    }

#pragma warning disable 1591

    /// <summary>
    /// Creates the hero's inventory on first use, then looks up the item's slot type in init data.
    /// </summary>
    public void HandleHeroInventoryChanged(string heroPackageName, string itemCodeName, bool isAdd)
    {
        HeroInventory _heroInventory = null;

        if(!Inventory.heroPackageNameToInventory.TryGetValue(heroPackageName, out _heroInventory))
        {
            HeroInventory heroInventory = new HeroInventory();

            Inventory.heroPackageNameToInventory[heroPackageName] = heroInventory;

            _heroInventory = heroInventory;
        }

        InventoryItemInitData _inventoryItemInitData = InitDataManager.instance.FindInventoryItem(itemCodeName);//Buscamos su item slot

        //Establecemos el valor en su hero inventario
        if(isAdd)
        {
            // Adding replaces whatever item held that slot, and the item's card in the local
            // user's card book is marked as attached to this hero.
            _heroInventory.slotTypeToItemCodeName[_inventoryItemInitData.slotType] = itemCodeName;

            User.LocalUser.FindGameCard(Card.SimpleToCardCodeName(itemCodeName)).AttchedToHeroPackageName = heroPackageName;
        }
        else
        {
            //Eliminamos el valor establecido en su hero inventario
            if(_heroInventory.slotTypeToItemCodeName[_inventoryItemInitData.slotType] == itemCodeName)
            {
                _heroInventory.slotTypeToItemCodeName[_inventoryItemInitData.slotType] = string.Empty;
            }

            User.LocalUser.FindGameCard(Card.SimpleToCardCodeName(itemCodeName)).AttchedToHeroPackageName = string.Empty;
        }
    }

#pragma warning restore 1591

    //Chest
    public bool HasAnyChestSlotFree()
    {
        // A free slot is a null entry; an empty list has none, so this returns false until
        // HandleChestReceive pads the list.
        for(int i = 0; i < Chests.Count; i++)
        {
            if(Chests[i] == null)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasAnyChest()
    {
        for(int i = 0; i < Chests.Count; i++)
        {
            if(Chests[i] != null)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasAnyChestReadyToUnlock()
    {
        //Si hay goblins libres
        bool hasAnyGoblinFree = false;
        // Both a chest worker whose workingAtChest equals -1 and a chest whose unlock has not
        // started (null start date) are needed for true.
        for(int i = 0; i < ChestGoblins.Count; i++)
        {
            UserGoblinChestWorker goblinData = ChestGoblins[i];
            if(goblinData != null && goblinData.workingAtChest == -1)
            {
                hasAnyGoblinFree = true;
                break;
            }
        }

        if(!hasAnyGoblinFree)
        {
            return false;
        }

        for(int i = 0; i < Chests.Count; i++)
        {
            UserChest chest = Chests[i];
            if(chest != null)
            {
                if(chest.GetStartUnlockDate() == null)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void ClearHeroesInventoryChangelog()
    {
        // Empties each inner per-slot map before emptying the outer map.
        foreach(KeyValuePair<string, Dictionary<InventoryItemSlotType, InventoryItemAction>> item in heroesInventoryChangelog)
        {
            item.Value.Clear();
        }
        heroesInventoryChangelog.Clear();
    }

    public void LocalUpdateHeroesInventory(string heroBaseCodeName, InventoryItemSlotType slotType, InventoryItemAction itemAction)
    {
        // Keeps only the latest action per hero and slot, because a later action on the same slot
        // overwrites the earlier one.
        if(!heroesInventoryChangelog.ContainsKey(heroBaseCodeName) ||
                heroesInventoryChangelog[heroBaseCodeName] == null)
        {
            heroesInventoryChangelog [heroBaseCodeName] = new Dictionary<InventoryItemSlotType, InventoryItemAction>();
        }

        heroesInventoryChangelog [heroBaseCodeName] [slotType] = itemAction;

        //Actualizamos las cosas
        HandleHeroInventoryChanged(heroBaseCodeName, itemAction.itemCodeNameLocalInventory,
                                   itemAction.actionType == InventoryItemAction.InventoryItemActionType.Add);
    }

    public void BackendUpdateHeroesInventory()
    {
        // Sends only when something was logged but clears the log either way, so it belongs after
        // the local updates it should carry.
        if(heroesInventoryChangelog.Count > 0)
        {
            BackendServices.instance.UpdateInventory(heroesInventoryChangelog);
        }
        ClearHeroesInventoryChangelog();
    }

    /// <summary>
    /// Created by the field initialiser, so it exists on any instance, and it is not serialised.
    /// </summary>
    [JsonIgnore] private Dictionary<string, Dictionary<InventoryItemSlotType, InventoryItemAction>> heroesInventoryChangelog =
        new Dictionary<string, Dictionary<InventoryItemSlotType, InventoryItemAction>>();

    /// <summary>
    /// Only actionType and the computed itemCodeName reach JSON; itemCodeName is read from
    /// linkedCard, which must be set before the action is serialised.
    /// </summary>
    public struct InventoryItemAction
    {
        [MongoEnumAttribute]
        [JsonConverter(typeof(SecuredEnumConverter<InventoryItemActionType>))]
        public enum InventoryItemActionType
        {
            /// <summary>
            /// None is 0, so a default-constructed action has type None.
            /// </summary>
            None = 0, Add, Remove
        }

        public InventoryItemActionType actionType;

        public string itemCodeName
        {
            get
            {
                return Card.CardToSimpleCodeName(linkedCard.Card.codeName);
            }
        }

        [JsonIgnore] public string itemCodeNameLocalInventory;
        [JsonIgnore] public LinkedCard linkedCard;
    }

    public void HandleOnUserDragonLevelUpFromDB(UserDragon dragon)
    {
        //Change hero type i didn't re-create the Dragon, we are counting on it being in the Dragons dictionaru before any changes are applied to it
        //Otherwise client will panic
        UserDragon usedDragon = Dragons[dragon.dragonCategory];
        // Copies onto the dictionary's existing object rather than replacing it, so every holder
        // of that UserDragon sees the new values; happiness, feed and training points restart at
        // 0.
        usedDragon.codeName = dragon.codeName;
        usedDragon.isStunned = dragon.isStunned;
        usedDragon.stage = dragon.stage;
        usedDragon.level = dragon.level;
        usedDragon.happinessPoints = 0;
        usedDragon.feedPoints = 0;
        usedDragon.trainingPoints = 0;
        usedDragon.lastFeedDate = dragon.lastFeedDate;
    }

    /// <summary>
    /// A guardian care request's answer: the dragon's new state goes into the dragon the user holds, which the views and
    /// the defend settings hold too.
    /// </summary>
    public void HandleOnUserDragonChangeFromDB(GameSparks.Core.GSData dragon)
    {
        // Fills the dragon for UsedDragon, whatever category the incoming data names;
        // PopulateObject overwrites only the members present in the JSON.
        JsonConvert.PopulateObject(dragon.JSON, GetCurrentDragon());
    }

    public void HandleOnUserClanUpdate(ClanData clanData)
    {
        // A null clan clears the id and avatar to empty strings and drops CurrentClan.
        if(clanData == null)
        {
            Clan = string.Empty;
            ClanAvatar = string.Empty;
        }
        else
        {
            Clan = clanData.clanId;
            ClanAvatar = clanData.avatar;
        }
        CurrentClan = clanData;
    }

    public void HandleClanInvitation(string clanId, ClanInvitationWithClanData clanInvitation)
    {
        // Created lazily because the JSON may carry no invitations; a second invitation from the
        // same clan overwrites the first.
        if(ClanMemberInvitations == null)
        {
            ClanMemberInvitations = new Dictionary<string, ClanInvitationWithClanData>();
        }

        ClanMemberInvitations[clanId] = clanInvitation;
    }

    public void HandleClanRequest(string clanId, ClanInvitationWithClanData clanInvitation)
    {
        // Lazily created as well, and keyed by clan id, so repeated requests to one clan keep only
        // the latest.
        if(ClanMemberRequests == null)
        {
            ClanMemberRequests = new Dictionary<string, ClanInvitationWithClanData>();
        }

        ClanMemberRequests[clanId] = clanInvitation;
    }

    #region RewardedVideoView

    public DateTime? GetLastWatchedRewardedVideoAdDate()
    {
        return LastWatchedRewardedVideoAdDate.ParseToUTCTime();
    }

    #endregion

    #region connections

    public void SetGameCenterId(string gameCenterId)
    {
        // Stores the id only; HasGameCenterConnected changes once ValidateGameCenter runs, so call
        // Set and then Validate.
        GameCenterId = gameCenterId;
    }

    public void ValidateGameCenter()
    {
        // A null or empty id counts as not connected.
        _gameCenterConnected = !string.IsNullOrEmpty(GameCenterId);
    }

    public void SetGooglePlayId(string googlePlayId)
    {
        GooglePlayId = googlePlayId;
    }

    public void ValidateGooglePlay()
    {
        // Same rule as Game Center: a null or empty id leaves the flag false.
        _googlePlayConnected = !string.IsNullOrEmpty(GooglePlayId);
    }
    #endregion

    public bool IsMultiplayerAvailable()
    {
        // Reads LocalUser's stage, not this instance's. The stage must be at least one past the
        // configured campaign id, so a setting of 5 unlocks multiplayer at stage 6.
        return LocalUser.CampaignStage >= InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1;
    }

    public int GetMatchmakingLockPrice()
    {
        // Prices are indexed by arena level minus one, so a level 1 arena uses the first price.
        return InitDataManager.instance.GameSettings.matchmakingLockPrices[GetCurrentArena().level - 1];
    }

    public void OnLoadedFromDB()
    {
        // User has no base class that can run coroutines, so the BackendServices component runs
        // the coroutine.
        PersistentSingleton<BackendServices>.instance.StartCoroutine(OnLoadedFromDBCoroutine());
    }

    IEnumerator OnLoadedFromDBCoroutine()
    {
        // Polls once per frame until the init data is downloaded, because choosing the hero reads
        // TutorialSettings; AttackSettings0 must be non-null.
        while(!InitDataManager.instance.IsInitDataDownloaded)
        {
            yield return null;
        }

        if(AttackSettings0.HeroId.IsNullOrEmpty())
        {
            SetHeroIdDependentOnCampaignStage();
        }
    }

    public void SetHeroIdDependentOnCampaignStage()
    {
        // Stops when the stage is past the hero list; with three heroes, stage 3 or above changes
        // nothing.
        if(InitDataManager.instance.TutorialSettings.campaignHeroes.Count <= CampaignStage)
        {
            return;
        }

        string campaignHero = InitDataManager.instance.TutorialSettings.campaignHeroes [CampaignStage];
        AttackSettings0.HeroId = campaignHero;
        // Grants the hero card with 1 experience only if its base is missing. As a global message
        // with analytics off, this skips both the request cache and the analytics events.
        if(!Cards.ContainsKey(campaignHero.Split('_')[0]))
        {
            HandleCardExpChangeFromDB(Card.SimpleToCardCodeName(campaignHero), 1, null, isFromGlobalMessage: true, sendAnalytics: false);
        }
    }
    #endregion
}
