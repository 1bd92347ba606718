/*
 * Applies server script data from GameSparks log event responses to the local user and broadcasts
 * each change through static events. OnAnyRequestSuccess walks the keys of the response's
 * ScriptData, lowercases each key, maps it to a GlobalResponseType through a lookup built lazily
 * by Init, and runs the handler registered for that type in ResponseTypeToAction. Handlers
 * overwrite local user fields, raise their event, and send analytics. CurrentProceededRequest is
 * set only while this dispatch runs, so handlers can check which request produced the data.
 * OnAnyRequestFail counts consecutive failures and asks BackendServices to show the disconnected
 * popup when the error JSON mentions a timeout.
 */
using Core;
using Core.Delegates;
using Core.Enums;
using Core.Models;
using Newtonsoft.Json;
using GameSparks.Api;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is not a proper "Global Response", there is no request to send,
/// this is a handler that is created to respond to game sparks response data
/// // we should handle GameSparks responses to perform local changes like an inventory changes.
/// // should we or not perform local user inventory changes is determined by changes on the server. We should never
/// // accept a local inventory change for user because server can reject it in any time.
/// </summary>
[DefaultValueOnAppResetClass]
public static class GlobalResponse
{
    /// <summary> When response of any type is received, execute this method
    /// </summary>
    public static event Action<LogEventResponse, Request> onAnyResponseReceived;

    // =========================================================================
    // =========================================================================
    /// **************************** EVENTS ****************************

    // =========================================================================
    // =========================================================================

    #region User Events

    public static event Action<int, int> onUserExpChange;
    /// <summary>
    /// Raised by OnUserLevelChange with the new level first and the old level second, which is the
    /// reverse of the order used for experience.
    /// </summary>
    public static event Action<int, int> onUserLevelChange;
    /// <summary>
    /// Raised with the new gold amount first and the old amount second.
    /// </summary>
    public static event Action<int, int> onUserGoldChange;
    /// <summary>
    /// Raised with the new gem count first and the old count second.
    /// </summary>
    public static event Action<int, int> onUserGemsChange;
    /// <summary>
    /// Raised with the old ticket count first and the new count second.
    /// </summary>
    public static event Action<int, int> onUserDailyRewardTicketsChange;
    /// <summary>
    /// Carries the parsed shield end time from the server string; the value is not stored on the
    /// user before the event is raised.
    /// </summary>
    public static event Action<DateTime?> onUserChestsShieldChange;
    /// <summary>
    /// Raised after the raw shield string has been stored in User.ProtectedTill.
    /// </summary>
    public static event Action<DateTime?> onUserPvpShieldChange;
    /// <summary>
    /// Raised with the old trophy count first and the new count second, after Trophies and possibly
    /// MaxTrophies have been updated.
    /// </summary>
    public static event Action<int, int> onUserTrophiesChange;
    /// <summary>
    /// Receives the dragon entry read back from User.LocalUser.Dragons after the level-up data has
    /// been applied, not the freshly deserialized object.
    /// </summary>
    public static event Action<UserDragon> onUserDragonLevelUp;
    /// <summary>
    /// Receives the entry stored in User.LocalUser.Dragons, which replaces any earlier dragon of
    /// the same category.
    /// </summary>
    public static event Action<UserDragon> onUserDragonAdd;

    #endregion

    #region Hero Inventory and Spell Inventory Events

    /// <summary>
    /// Raised once per inventory entry with the hero package name, the item code name and whether
    /// the item was added, after the local user has applied that entry.
    /// </summary>
    public static event OnHeroInventoryChange onHeroInventoryChange;

    #endregion

    #region Campaign Events

    /// <summary>
    /// Raised for each campaign score that passes the event key filter in OnCampaignScoreReceived,
    /// after the campaign stage may have been raised.
    /// </summary>
    public static event Action<CampaignScore> onCampaignScoreReceived;

    #endregion

    #region PvpBattle Events

    /// <summary>
    /// Raised after win and loss counters are updated, whether or not a GameplayManager exists.
    /// </summary>
    public static event Action<PvpBattleScore> onPvpBattleScoreReceived;

    #endregion

    #region Chests

    /// <summary>
    /// Raised for each non-null chest in the server list, together with the chest id taken from the
    /// same index of the id list.
    /// </summary>
    public static event OnUserAddChest onUserAddChest;
    /// <summary>
    /// Raised with the newly created worker after it has been added to User.LocalUser.ChestGoblins.
    /// </summary>
    public static event OnUserAddChestGoblin onUserAddChestGoblin;
    /// <summary>
    /// Raised with the full list of deserialized chest statuses; the user model is not changed by
    /// this path.
    /// </summary>
    public static event Action<List<ChestStatus>> onChestStatusChanged;

    #endregion

    #region ALL ABOUT CARDS EVENTS HERE /////////////

    #region When cards changes

    /// <summary>
    /// Called when user gets new Some card
    /// </summary>
    public static event Action<string> onNewCardReceive;

    /// <summary>
    /// Called when user gets new amount of experience in some card
    /// </summary>
    public static event Action<string, int> onUserCardExpChange;

    /// <summary>
    /// When the player gets cards, we may receive a list of names. From start to end, that is ascending by date. So they will have: (2014, 2015, ..., 2018)
    /// That means that 2014 has less exp than 2015, and 2018 is the last.
    /// </summary>
    public static event Action<List<string>> onUserCardsPackExpChangedNames;

    /// <summary>
    /// Raised per removed card code name after the local user has removed it; a failure on one name
    /// is logged and the loop moves on to the next.
    /// </summary>
    public static event Action<string> onUserCardRemove;
    /// <summary>
    /// Called when the level of some card changes
    /// </summary>
    public static event OnUserCardLevelChange onUserCardLevelChange;
    /// <summary>
    /// Raised per entry with the old card code name and the rarity cast from the server's integer.
    /// </summary>
    public static event OnUserCardRarityChange onUserCardRarityChange;

    #endregion


    #region When card should be removed from settings (code name and id pairs should be sent)

    /// <summary>
    /// Raised once per removed instance id with its card code name, before the local defend
    /// settings and any live unit are updated.
    /// </summary>
    public static event OnDefendSettingsCardRemove onDefendSettingsCardRemove;

    #endregion

    #endregion

    /// **************************** EVENTS ENDS HERE ****************************

    // =========================================================================
    // =========================================================================
    // =========================================================================

    // =========================================================================
    // =========================================================================
    // =========================================================================

    public static int SuccessiveRequestFailCount { get; private set; }
    /// <summary>
    /// Non-null only inside OnAnyRequestSuccess once ScriptData is known to exist; handlers read
    /// its EventKey or runtime type, and code running outside the dispatch sees null.
    /// </summary>
    public static Request CurrentProceededRequest { get; private set; }
    /// <summary>
    /// Guards the one-time build of stringToResponseType, which happens on the first successful
    /// response.
    /// </summary>
    private static bool inited = false;
    /// <summary>
    /// Maps the lowercased name of every GlobalResponseType value to that value, so ScriptData keys
    /// match regardless of letter case.
    /// </summary>
    private static Dictionary<string, GlobalResponseType> stringToResponseType;

    /// <summary>
    /// Entry point for successful requests; it runs every matching handler for the response, then
    /// notifies onAnyResponseReceived subscribers.
    /// </summary>
    public static void OnAnyRequestSuccess(LogEventResponse response, Request request)
    {
        // Reset before anything else, so the counter only measures failures in a row; any success
        // sets it back to zero even if the response carries no script data.
        SuccessiveRequestFailCount = 0;
        if (!inited) Init();

        GSData scriptData = response.ScriptData;
        // Without script data there is nothing to dispatch, and onAnyResponseReceived is not
        // raised for such a response.
        if (scriptData == null) return;
        // Set before the handlers run because some of them branch on the request's event key or
        // type.
        CurrentProceededRequest = request;
        try
        {
            // The as cast yields null when BaseData is not a string keyed dictionary; reading Keys
            // then throws, and the outer catch logs it.
            foreach (string key in (scriptData.BaseData as Dictionary<string, object>).Keys)
            {
                try
                {
                    GlobalResponseType type;
                    // Keys are lowercased to match the table built by Init, for example "userGold"
                    // becomes "usergold" and resolves to UserGold; keys with no matching enum
                    // value are skipped.
                    if (!stringToResponseType.TryGetValue(key.ToLower(), out type)) continue;

                    // The original key is passed, not the lowercased one, because handlers read
                    // their payload from ScriptData with it; an enum value with no entry in
                    // ResponseTypeToAction makes this indexer throw.
                    ResponseTypeToAction[type].Invoke(response, key);
                }
                catch (Exception ex)
                {
                    // Each key has its own catch, so one failing handler is logged and the
                    // remaining keys are still processed.
                    Debug.LogError(ex);
                }
            }

            // Raised after every handler has run, so subscribers see the already updated local
            // state.
            if (onAnyResponseReceived != null) onAnyResponseReceived.Invoke(response, request);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        // Cleared even when dispatch threw, since both catch blocks fall through to this line.
        CurrentProceededRequest = null;
    }

    /// <summary>
    /// Counts failures in a row; OnAnyRequestSuccess resets the count to zero.
    /// </summary>
    public static void OnAnyRequestFail(LogEventResponse response, Request request)
    {
        SuccessiveRequestFailCount++;
        // A plain substring test on the error JSON, so any occurrence of "timeout" there triggers
        // the disconnected popup.
        if (response.Errors.JSON.Contains("timeout"))
            OnTimeout();
    }

    // =========================================================================
    // =========================================================================

    public static void OnUserCardExpChangeLocalHandle(List<string> cardCodeNames, List<int> exps)
    {
        // cardCodeNames and exps are parallel lists read by the same index; if exps is shorter,
        // the out of range error is caught per card and logged.
        for (int i = 0; i < cardCodeNames.Count; i++)
        {
            try
            {
                string cardCodeName = cardCodeNames[i];
                // The lookup uses the base code name, so a card counts as new only when no variant
                // with that base is owned; UniqueCardsCount grows once per such card.
                if (!User.LocalUser.Cards.ContainsKey(Card.CardToBaseCodeName(cardCodeName)))
                {
                    User.LocalUser.UniqueCardsCount++;
                    if (onNewCardReceive != null) onNewCardReceive(cardCodeName);
                }

                // With a request in progress its event key is passed as the source, otherwise the
                // literal "Missing" is passed together with a true flag in the fourth argument.
                if (CurrentProceededRequest != null)
                    User.LocalUser.HandleCardExpChangeFromDB(cardCodeName, exps[i], CurrentProceededRequest.EventKey, false, true);
                else User.LocalUser.HandleCardExpChangeFromDB(cardCodeName, exps[i], "Missing", true, true);

                if (onUserCardExpChange != null) onUserCardExpChange(cardCodeName, exps[i]);
            }
            catch (Exception ex)
            {
                // A failure on one card is logged and the loop goes on with the next index.
                Debug.LogError(ex);
            }
        }

        // Raised once with the whole list after the loop, even when some entries failed.
        if (onUserCardsPackExpChangedNames != null) onUserCardsPackExpChangedNames(cardCodeNames);
    }

    // =========================================================================
    // =========================================================================
    // =========================================================================
    // =========================================================================
    private static void Init()
    {
        // Set first, so Init runs at most once even if building the table throws.
        inited = true;

        stringToResponseType = new Dictionary<string, Core.Enums.GlobalResponseType>();

        // Lowercased enum names become the keys, for example UserCardExpChange maps from
        // "usercardexpchange".
        foreach (GlobalResponseType value in Enum.GetValues(typeof(GlobalResponseType)))
            stringToResponseType[value.ToString().ToLower()] = value;
    }

    /// <summary>
    /// Static dispatch table from response type to handler; a new response type needs both an enum
    /// value and an entry here before OnAnyRequestSuccess can act on it.
    /// </summary>
    private static Dictionary<GlobalResponseType, OnResponseAction> ResponseTypeToAction = new Dictionary<GlobalResponseType, OnResponseAction>()
    {
        {GlobalResponseType.UserExp, OnUserExpChange},
        {GlobalResponseType.UserLevel, OnUserLevelChange},
        {GlobalResponseType.UserGold, OnUserGoldChange},
        {GlobalResponseType.UserGems, OnUserGemsChange},

        {GlobalResponseType.UserCardExpChange, OnUserCardExpChange},
        {GlobalResponseType.UserCardRarityChange, OnUserCardRarityChange},
        {GlobalResponseType.UserCardRemove, OnUserCardRemove},
        {GlobalResponseType.UserCardLevel, OnUserCardLevelChange},

        {GlobalResponseType.DefendSettingsCardRemove, OnDefendSettingsCardRemove},

        {GlobalResponseType.CampaignScore, OnCampaignScoreReceived},
        {GlobalResponseType.PvpBattleScore, OnPvpBattleScoreReceived},

        {GlobalResponseType.UserAddChest, OnUserAddChest},
        {GlobalResponseType.UserAddChestGoblin, OnUserAddChestGoblin},
        {GlobalResponseType.UserChestsShield, OnUserChestsShieldChange},
        {GlobalResponseType.UserPvpShield, OnUserPvpShieldChange },

        {GlobalResponseType.HeroInventoryChange, OnHeroInventoryChanged},

        {GlobalResponseType.OnUserTrophiesChange, OnUserTrophiesChanged},

        {GlobalResponseType.UserDragonLevelUp, OnUserDragonLevelUp},
        {GlobalResponseType.UserDragonAdd, OnUserDragonAdd},

        {GlobalResponseType.UserDailyRewardsTickets, OnUserDailyRewardTicketsChange},

        {GlobalResponseType.States, OnStatesChange},

        {GlobalResponseType.TierSpendingRoundUpdates, OnTierSpendingRoundUpdates},
        {GlobalResponseType.TierSpendingRemoves, OnTierSpendingRemoves},
        {GlobalResponseType.TierSpendingCreates, OnTierSpendingCreates},
        {GlobalResponseType.TierSpendingExpAdds, OnTierSpendingExpAdds },

        {GlobalResponseType.TriggeredReward, OnRewardTriggered },
    };

    /// <summary>
    /// Handlers get the whole response plus the key as it appears in ScriptData, so each reads its
    /// own payload shape from ScriptData.
    /// </summary>
    private delegate void OnResponseAction(LogEventResponse response, string key);

    /// <summary>
    /// Only sets flags on BackendServices; showing the popup is left to the code that reads
    /// ForceShowDisconnectedPopup.
    /// </summary>
    private static void OnTimeout()
    {
        PersistentSingleton<BackendServices>.instance.ForceShowDisconnectedPopup = true;
        PersistentSingleton<BackendServices>.instance.ForceShowDisconnectedPopupReason = "Timeout";
    }

    // =========================================================================
    // =========================================================================
    // =========================================================================
    // =========================================================================
    private static void OnUserDailyRewardTicketsChange(LogEventResponse response, string key)
    {
        // GetInt returns a nullable int; .Value throws when the key holds no integer, and the
        // per-key catch in OnAnyRequestSuccess logs it.
        int? daiyRewardTicketsNew = response.ScriptData.GetInt(key);
        int daiyRewardTicketsOld = PersistentSingleton<BackendServices>.instance.User.DailyRewardsTickets;
        PersistentSingleton<BackendServices>.instance.User.DailyRewardsTickets = daiyRewardTicketsNew.Value;

        if (onUserDailyRewardTicketsChange != null)
            onUserDailyRewardTicketsChange(daiyRewardTicketsOld, daiyRewardTicketsNew.Value);

        // Analytics gets the delta and the new total, for example 3 old and 5 new tickets send +2
        // and 5.
        AnalyticsManager.SendTicketsChange(daiyRewardTicketsNew.Value - daiyRewardTicketsOld, daiyRewardTicketsNew.Value);
    }

    private static void OnUserExpChange(LogEventResponse response, string key)
    {
        int? expNew = response.ScriptData.GetInt(key);
        int expOld = PersistentSingleton<BackendServices>.instance.User.Experience;
        // The server value replaces the local one outright; no local arithmetic is applied.
        PersistentSingleton<BackendServices>.instance.User.Experience = expNew.Value;

        if (onUserExpChange != null) onUserExpChange(expOld, expNew.Value);

        // Sends the new total, the delta (for example 1200 - 1000 = 200) and the local user's
        // current level.
        AnalyticsManager.SendUserExpChange(expNew.Value, expNew.Value - expOld, User.LocalUser.Level);
    }

    private static void OnUserLevelChange(LogEventResponse response, string key)
    {
        int? LevelNew = response.ScriptData.GetInt(key);
        int LevelOld = PersistentSingleton<BackendServices>.instance.User.Level;
        PersistentSingleton<BackendServices>.instance.User.Level = LevelNew.Value;

        // Arguments are passed as new level, then old level.
        if (onUserLevelChange != null) onUserLevelChange(LevelNew.Value, LevelOld);

        // The Google Analytics style event is sent only when a PerformanceAnalyticsManager
        // instance exists; the name embeds the level, for example "PlayerLevels:Level7".
        if (PersistentSingleton<PerformanceAnalyticsManager>.instance)
        {
            PersistentSingleton<PerformanceAnalyticsManager>.instance.SendGAEvent("PlayerLevels:Level" + LevelNew.Value, LevelNew.Value);
        }

        // The level delta is new minus old, for example 5 - 4 = 1.
        AnalyticsManager.SendUserLevelChange(LevelNew.Value, User.LocalUser.Experience, LevelNew.Value - LevelOld);
    }

    private static void OnUserGoldChange(LogEventResponse response, string key)
    {
        int? goldNew = response.ScriptData.GetInt(key);
        int goldOld = PersistentSingleton<BackendServices>.instance.User.Gold;
        PersistentSingleton<BackendServices>.instance.User.Gold = goldNew.Value;

        // Arguments are passed as new gold, then old gold.
        if (onUserGoldChange != null) onUserGoldChange(goldNew.Value, goldOld);

        // Analytics gets the signed change, negative when gold was spent, followed by the new
        // total.
        AnalyticsManager.SendGoldChange(goldNew.Value - goldOld, goldNew.Value);
    }

    private static void OnUserGemsChange(LogEventResponse response, string key)
    {
        int? gemsNew = response.ScriptData.GetInt(key);
        int gemsOld = PersistentSingleton<BackendServices>.instance.User.Gems;
        PersistentSingleton<BackendServices>.instance.User.Gems = gemsNew.Value;

        if (onUserGemsChange != null) onUserGemsChange(gemsNew.Value, gemsOld);

        // Analytics gets the signed change, for example 40 new against 50 old sends -10, followed
        // by the new total.
        AnalyticsManager.SendGemsChange(gemsNew.Value - gemsOld, gemsNew.Value);
    }

    private static void OnUserChestsShieldChange(LogEventResponse response, string key)
    {
        // The chests shield value is only parsed and broadcast, while the PvP shield handler below
        // also stores its string on the user.
        string stringShieldTill = response.ScriptData.GetString(key);
        if (onUserChestsShieldChange != null) onUserChestsShieldChange(stringShieldTill.ParseToUTCTime());
    }

    private static void OnUserPvpShieldChange(LogEventResponse response, string key)
    {
        string stringShieldTill = response.ScriptData.GetString(key);
        // The raw string is stored before parsing, so ProtectedTill keeps the server's format.
        PersistentSingleton<BackendServices>.instance.User.ProtectedTill = stringShieldTill;

        if (onUserPvpShieldChange != null) onUserPvpShieldChange(stringShieldTill.ParseToUTCTime());
    }

    private static void OnUserCardExpChange(LogEventResponse response, string key)
    {
        // The payload is an object holding two parallel lists, "codeNames" and "exps", which are
        // handed to the shared local handler.
        GSData dataObj = response.ScriptData.GetGSData(key);

        List<string> cardCodeNames = dataObj.GetStringList("codeNames");
        List<int> exps = dataObj.GetIntList("exps");

        OnUserCardExpChangeLocalHandle(cardCodeNames, exps);
    }

    private static void OnUserCardRarityChange(LogEventResponse response, string key)
    {
        // Each list item names the card by its old code name and gives the new rarity as an
        // integer.
        List<GSData> gsDataList = response.ScriptData.GetGSDataList(key);

        foreach (GSData data in gsDataList)
        {
            string cardCodeName = data.GetString("oldCardCodeName");
            int newRarity = data.GetInt("newRarity").Value;

            // The integer is cast straight to Rarity without a range check.
            Rarity rarity = (Rarity)newRarity;

            User.LocalUser.HandleCardRarityChangeFromDB(cardCodeName, rarity);

            if (onUserCardRarityChange != null) onUserCardRarityChange(cardCodeName, rarity);
        }
    }

    private static void OnUserCardRemove(LogEventResponse response, string key)
    {
        // The payload is an object whose "codeNames" list names every card to drop.
        GSData dataObj = response.ScriptData.GetGSData(key);

        List<string> cardCodeNames = dataObj.GetStringList("codeNames");

        for (int i = 0; i < cardCodeNames.Count; i++)
        {
            try
            {
                User.LocalUser.HandleCardRemoveFromDB(cardCodeNames[i]);
                if (onUserCardRemove != null) onUserCardRemove(cardCodeNames[i]);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
    }

    private static void OnUserCardLevelChange(LogEventResponse response, string key)
    {
        // Reads parallel "codeNames" and "levels" lists; with no try in the loop, an error stops
        // the rest of this key's cards and is logged by the dispatcher.
        GSData dataObj = response.ScriptData.GetGSData(key);

        List<string> cardCodeNames = dataObj.GetStringList("codeNames");
        List<int> levels = dataObj.GetIntList("levels");

        for (int i = 0; i < cardCodeNames.Count; i++)
        {
            User.LocalUser.HandleCardLevelChangeFromDB(cardCodeNames[i], levels[i]);
            if (onUserCardLevelChange != null) onUserCardLevelChange(cardCodeNames[i], levels[i]);
        }
    }

    private static void OnDefendSettingsCardRemove(LogEventResponse response, string key)
    {
        // "codeNames" and "instancesIds" are parallel; each instancesIds item holds a "list" of
        // instance ids removed for the card at the same index.
        GSData dataObj = response.ScriptData.GetGSData(key);

        List<string> cardCodeNames = dataObj.GetStringList("codeNames");
        List<GSData> instancesIds = dataObj.GetGSDataList("instancesIds");

        for (int i = 0; i < cardCodeNames.Count; i++)
        {
            string cardCodeName = cardCodeNames[i];

            List<string> removed = instancesIds[i].GetStringList("list");

            foreach (string instanceId in removed)
            {
                if (onDefendSettingsCardRemove != null) onDefendSettingsCardRemove(cardCodeName, instanceId);
                // Runs after the event, so subscribers still see the instance in the local defend
                // settings.
                User.LocalUser.HandleDefendSettingsCardRemove(cardCodeName, instanceId);

                // Is the removed unit currently in battle?? We should remove th unit
                if (DestroyableSingleton<BuildManager>.instance)
                {
                    // Only when a BuildManager instance exists; it receives the simple code name
                    // rather than the full one.
                    DestroyableSingleton<BuildManager>.instance.RemoveLocalyUnitByCardInstanceId(Card.CardToSimpleCodeName(cardCodeName), instanceId);
                }
            }
        }
    }

    private static void OnCampaignScoreReceived(LogEventResponse response, string key)
    {
        // Dispatch overload; it passes no GameSetup, so the current GameplayManager setup is used
        // later.
        OnCampaignScoreReceived(response, key, null);
    }

    private static void OnCampaignScoreReceived(LogEventResponse response, string key, GameSetup gameSetup)
    {
        // Scores that arrive with campaign score list or user fetch requests are skipped, so only
        // other requests, such as those that finish a battle, update progress and analytics.
        if (CurrentProceededRequest.EventKey == "GetUserCampaignScoresList" || CurrentProceededRequest.EventKey == "GetUser")
            return;

        GSData dataObj = response.ScriptData.GetGSData(key);

        CampaignScore score = JsonConvert.DeserializeObject<CampaignScore>(dataObj.JSON);
        // When scores are not cached yet, they are fetched and this method runs again from the
        // callback with the gameplay setup captured at that point.
        if (PersistentSingleton<BackendServices>.instance.CampaignScores == null)
        {
            PersistentSingleton<BackendServices>.instance.CacheCampaignScores((List<CampaignScore> scores) =>
            {
                OnCampaignScoreReceivedForScoreResponse(scores, response, key, DestroyableSingleton<GameplayManager>.instance.GameSetup);
            }, false, false);
            return;
        }

        // prevStars and isFirstTime come from the cached score with the same campaign id; no match
        // means a first completion with 0 previous stars.
        int prevStars = 0;
        bool isFirstTime = true;
        foreach (CampaignScore item in PersistentSingleton<BackendServices>.instance.CampaignScores)
        {
            if (item.campaignId == score.campaignId)
            {
                isFirstTime = false;
                prevStars = item.stars;
                break;
            }
        }

        Core.InitData.CampaignInitData campaignInit = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindCampaign(score.campaignId);
        // Any win with at least one star unlocks the next stage, for example stars 2 on a stage 3
        // campaign raises CampaignStage to 4 if it was lower; the stage never drops here.
        if (campaignInit != null && score.stars > 0 && User.LocalUser.CampaignStage < campaignInit.stage + 1)
        {
            User.LocalUser.CampaignStage = campaignInit.stage + 1;
        }

        if (onCampaignScoreReceived != null) onCampaignScoreReceived(score);

        // The first completion event is sent only when no cached score exists for this campaign
        // and the manager instance exists.
        if (isFirstTime && PersistentSingleton<PerformanceAnalyticsManager>.instance)
        {
            PersistentSingleton<PerformanceAnalyticsManager>.instance.SendGAEvent("Campaign:Stage" + score.CampaignStage, score.CampaignStage);
        }


        if (gameSetup == null)
        {
            gameSetup = DestroyableSingleton<GameplayManager>.instance.GameSetup;
        }

        // The econ target is set before the challenge events so they are attributed to this
        // campaign.
        AnalyticsManager.CurrentEconTarget = gameSetup.VictimEnemyOrCampaignId;

        // Two challenge events are sent per result, TrueBattleEnd and then End, with entity and
        // spell analytics flushed between them; success means at least one star.
        AnalyticsManager.SendChallenge(AnalyticsChallengeType.Battle, AnalyticsChallengeSource.Campaign, AnalyticsChallengeAction.TrueBattleEnd, User.LocalUser.LastBattleId,
            null, gameSetup.VictimEnemyOrCampaignId, score.stars, score.stars > 0, -1, -1);
        EntityAndSpellAnalytics.SendAnalyticsData();

        AnalyticsManager.SendChallenge(AnalyticsChallengeType.Battle, AnalyticsChallengeSource.Campaign, AnalyticsChallengeAction.End, User.LocalUser.LastBattleId,
            null, gameSetup.VictimEnemyOrCampaignId, score.stars, score.stars > 0, -1, -1);

        // Progress sends the best star count and the gain, for example 2 previous and 3 new send 3
        // and 1, while 3 previous and 1 new send 3 and 0.
        AnalyticsManager.SendCampaignProgressChange(score.campaignId, Mathf.Max(prevStars, score.stars), isFirstTime, Mathf.Max(0, score.stars - prevStars));
    }

    /// <summary>
    /// Callback for the score cache: it recomputes the user's total campaign stars from the fetched
    /// list and then re-runs the score handler.
    /// </summary>
    static void OnCampaignScoreReceivedForScoreResponse(List<CampaignScore> scores, LogEventResponse response, string key, GameSetup gameSetup = null)
    {
        // The total is rebuilt from zero, for example scores of 3, 2 and 1 stars give 6.
        User.LocalUser.CampaignStars = 0;
        foreach (CampaignScore item in scores)
        {
            User.LocalUser.CampaignStars += item.stars;
        }

        OnCampaignScoreReceived(response, key, gameSetup);
    }

    private static void OnPvpBattleScoreReceived(LogEventResponse response, string key)
    {
        GSData dataObj = response.ScriptData.GetGSData(key);

        // The payload JSON is deserialized into PvpBattleScore; any positive star count counts as
        // a win.
        PvpBattleScore scoreData = JsonConvert.DeserializeObject<PvpBattleScore>(dataObj.JSON);

        if (scoreData.stars > 0)
        {
            User.LocalUser.Wins++;
            User.LocalUser.WinsAttacks++;
            User.LocalUser.WinsAttacksInRow++;
            User.LocalUser.LosesAttacksInRow = 0;
            // finalStarsForChest is clamped to 0..10 on a win, for example 12 becomes 10; a loss
            // leaves StarsForChest unchanged.
            User.LocalUser.StarsForChest = Mathf.Clamp(scoreData.finalStarsForChest, 0, 10);
        }
        else
        {
            User.LocalUser.Loses++;
            User.LocalUser.LosesAttacks++;
            User.LocalUser.LosesAttacksInRow++;
            User.LocalUser.WinsAttacksInRow = 0;
        }

        if (onPvpBattleScoreReceived != null) onPvpBattleScoreReceived(scoreData);

        // Analytics runs only when a GameplayManager exists, while the user counters and event
        // above always update.
        if (DestroyableSingleton<GameplayManager>.instance != null)
        {
            GameSetup gameSetup = DestroyableSingleton<GameplayManager>.instance.GameSetup;

            // The econ target is the code name of the user's current arena.
            AnalyticsManager.CurrentEconTarget = User.LocalUser.GetCurrentArena().arenaCodeName;

            // The challenge event carries the opponent id, the stars, a success flag for any
            // positive stars and the final trophy count.
            AnalyticsManager.SendChallenge(AnalyticsChallengeType.Battle, AnalyticsChallengeSource.PvP, AnalyticsChallengeAction.TrueBattleEnd, User.LocalUser.LastBattleId, gameSetup.VictimEnemyOrCampaignId, null, scoreData.stars, scoreData.stars > 0, scoreData.finalTrophies, -1);
            EntityAndSpellAnalytics.SendAnalyticsData();

            AnalyticsManager.SendUserSnapshot();
            // The checkpoint is LosePvP for zero stars and WonPvP otherwise.
            if (scoreData.stars == 0)
            {
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.LosePvP);
            }
            else
            {
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.WonPvP);
            }
        }
    }

    private static void OnUserAddChest(LogEventResponse response, string key)
    {
        GSData dataObj = response.ScriptData.GetGSData(key);

        // "chests" and "chestsIds" are parallel lists; a null chest is skipped but the index still
        // advances, so later ids stay aligned.
        List<GSData> gsData = dataObj.GetGSDataList("chests");
        List<int> gsIds = dataObj.GetIntList("chestsIds");

        for (int i = 0; i < gsData.Count; i++)
        {
            GSData chestGSData = gsData[i];
            if (chestGSData == null) continue;
            UserChest createdChest = JsonConvert.DeserializeObject<UserChest>(chestGSData.JSON);
            int userChestId = gsIds[i];

            User.LocalUser.HandleChestReceive(createdChest, userChestId);

            if (onUserAddChest != null) 
                onUserAddChest(createdChest, userChestId);
        }
    }

    private static void OnUserAddChestGoblin(LogEventResponse response, string key)
    {
        // A worker starts with workingAtChest set to -1 and is appended to the user's goblin list.
        UserGoblinChestWorker worker = new UserGoblinChestWorker();
        worker.workingAtChest = -1;
        User.LocalUser.ChestGoblins.Add(worker);

        if (onUserAddChestGoblin != null) onUserAddChestGoblin(worker);
    }

    // =========================================================================
    // =========================================================================
    // =========================================================================
    private static void OnHeroInventoryChanged(LogEventResponse response, string key)
    {
        // Each list item has heroPackageName, itemCodeName and isAdd; errors are caught per item
        // and logged together with the item JSON.
        List<GSData> updatedList = response.ScriptData.GetGSDataList(key);
        foreach (var updated in updatedList)
        {
            try
            {
                string heroPackageName = updated.GetString("heroPackageName");
                string itemCodeName = updated.GetString("itemCodeName");
                // A missing isAdd flag makes .Value throw, which the catch below logs with the
                // item JSON.
                bool? isAdd = updated.GetBoolean("isAdd");
                User.LocalUser.HandleHeroInventoryChanged(heroPackageName, itemCodeName, isAdd.Value);

                if (onHeroInventoryChange != null)
                    onHeroInventoryChange(heroPackageName, itemCodeName, isAdd.Value);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex + " for data: " + updated.JSON);
            }
        }
    }

    private static void OnUserTrophiesChanged(LogEventResponse response, string key)
    {
        int? trophiesNew = response.ScriptData.GetInt(key);
        int trophiesOld = User.LocalUser.Trophies;

        // Trophies take the server value, and MaxTrophies follows only when the new value reaches
        // it, for example max 500 and new 520 give max 520, while new 480 leaves 500.
        User.LocalUser.Trophies = trophiesNew.Value;

        if (trophiesNew.Value >= User.LocalUser.MaxTrophies)
        {
            User.LocalUser.MaxTrophies = trophiesNew.Value;
        }

        if (onUserTrophiesChange != null) onUserTrophiesChange(trophiesOld, trophiesNew.Value);
    }

    private static void OnUserDragonLevelUp(LogEventResponse response, string key)
    {
        GSData dataObj = response.ScriptData.GetGSData(key);
        UserDragon userDragon = JsonConvert.DeserializeObject<UserDragon>(dataObj.JSON);

        // Evolution is decided before the update is applied, because afterwards the current
        // dragon's stage would already equal the new one.
        bool evolved = User.LocalUser.GetCurrentDragon().stage != userDragon.stage;
        User.LocalUser.HandleOnUserDragonLevelUpFromDB(userDragon);

        if (PersistentSingleton<DragonManager>.instance != null)
            PersistentSingleton<DragonManager>.instance.OnDragonLevelUp(evolved);

        if (onUserDragonLevelUp != null)
            onUserDragonLevelUp(User.LocalUser.Dragons[userDragon.dragonCategory]);

        AnalyticsManager.SendDragonLevelUp(userDragon);

        // An exact type check, so only EndBattleRequest itself counts; when that request evolves a
        // dragon to stage 2, the forced evolve flag is saved to player prefs.
        if (CurrentProceededRequest.GetType() == typeof(EndBattleRequest) && evolved && userDragon.stage == 2)
        {
            PlayerPrefsManager.SetInt("wasForcedDragonEvolvePrefsKey", 1);
            PlayerPrefsManager.Save();
        }
    }

    private static void OnUserDragonAdd(LogEventResponse response, string key)
    {
        GSData dataObj = response.ScriptData.GetGSData(key);
        UserDragon userDragon = JsonConvert.DeserializeObject<UserDragon>(dataObj.JSON);

        // The dragon is stored by its category, replacing any existing entry for that category.
        User.LocalUser.Dragons[userDragon.dragonCategory] = userDragon;

        if (onUserDragonAdd != null)
            onUserDragonAdd(User.LocalUser.Dragons[userDragon.dragonCategory]);
    }

    private static void OnStatesChange(LogEventResponse response, string key)
    {
        // Each list item is one chest status JSON object; all of them are collected first and
        // broadcast together.
        List<GSData> gsDataList = response.ScriptData.GetGSDataList(key);

        List<ChestStatus> chestStateList = new List<ChestStatus>();
        foreach (var gsData in gsDataList)
        {
            chestStateList.Add(JsonConvert.DeserializeObject<ChestStatus>(gsData.JSON));
        }

        if (onChestStatusChanged != null)
            onChestStatusChanged(chestStateList);
    }

    private static void OnTierSpendingRemoves(LogEventResponse response, string key)
    {
        // The payload is a list of tier spending ids; each id removes matching entries from the
        // local list.
        List<string> ids = response.ScriptData.GetStringList(key);

        foreach (string id in ids)
        {
            User.LocalUser.TierSpendings.RemoveIf(val => val.tierSpendingId == id, true);
        }
    }

    private static void OnTierSpendingCreates(LogEventResponse response, string key)
    {
        List<GSData> gsList = response.ScriptData.GetGSDataList(key);

        foreach (var gsData in gsList)
        {
            // New tier spendings are appended, and analytics reports each with 0 as both the
            // previous value and the previous tier id.
            TierSpendingData tierSpending = JsonConvert.DeserializeObject<TierSpendingData>(gsData.JSON);
            User.LocalUser.TierSpendings.Add(tierSpending);
            AnalyticsManager.SendTierSpendingProgressChange(tierSpending, 0, 0);
        }
    }

    private static void OnTierSpendingExpAdds(LogEventResponse response, string key)
    {
        List<GSData> gsList = response.ScriptData.GetGSDataList(key);

        foreach (var gsData in gsList)
        {
            // Each item gives an amount and a currency type as integers; the amount is added to
            // every local tier spending of that currency.
            int value = gsData.GetInt("value").Value;
            CurrencyType type = (CurrencyType)gsData.GetInt("currencyType").Value;

            foreach (TierSpendingData tierSpending in User.LocalUser.TierSpendings)
            {
                if (tierSpending.currencyType == type)
                {
                    int old = value;
                    // The current tier id is captured before exp changes, so analytics can compare
                    // it with the tier after the gain.
                    int oldTierID = tierSpending.CalcCurrentTierId();
                    tierSpending.exp += value;

                    // Update local unlocks immediately
                    for (int i = 0; i < tierSpending.tiers.Count; i++)
                    {
                        // Unlocks every tier whose trigger is at or below the new exp, for example
                        // exp 80 + 30 = 110 with triggers 50, 100 and 150 unlocks the first two;
                        // tiers are never locked here.
                        if (tierSpending.tiers[i].trigger <= tierSpending.exp)
                        {
                            tierSpending.tiers[i].isUnlocked = true;
                        }
                    }

                    // old holds the amount just added, not the previous exp, and is passed along
                    // with the tier id from before the gain.
                    AnalyticsManager.SendTierSpendingProgressChange(tierSpending, old, oldTierID);
                }
            }
        }
    }

    private static void OnTierSpendingRoundUpdates(LogEventResponse response, string key)
    {
        List<GSData> gsList = response.ScriptData.GetGSDataList(key);

        foreach (var gsData in gsList)
        {
            try
            {
                // Each item is a full tier spending object matched to a local one by
                // tierSpendingId; errors are logged per item.
                TierSpendingData updatedTS = JsonConvert.DeserializeObject<TierSpendingData>(gsData.JSON);
                TierSpendingData targetTS = User.LocalUser.TierSpendings.Find(val => val.tierSpendingId == updatedTS.tierSpendingId);

                // Ids unknown locally are skipped; for a known id the tiers list, the round end
                // date and the exp are replaced with the server's values.
                if (targetTS == null) continue;

                // Update things
                targetTS.tiers = updatedTS.tiers;
                targetTS.endRoundDate = updatedTS.endRoundDate;
                targetTS.exp = updatedTS.exp;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
    }

    private static void OnRewardTriggered(LogEventResponse response, string key)
    {
        // The payload is a single reward object; only its deserialization and storage sit inside
        // the try.
        GSData dataObj = response.ScriptData.GetGSData(key);
        try
        {
            TriggeredRewardUserData data = JsonConvert.DeserializeObject<TriggeredRewardUserData>(dataObj.JSON);
            // Stored by rewardId, so a repeated reward id overwrites the earlier entry.
            User.LocalUser.TriggeredRewards[data.rewardId] = data;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }
}
