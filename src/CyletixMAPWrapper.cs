/*
 * Maps server-call keys to analytics event metadata and forwards events and global default values
 * to the MAP API of NPA.NPAccount. GetInstanceData looks a key up in a static table, sets the
 * target and stamps a new instance ID. That ID is built from the key, the current UTC timestamp
 * and either the local user's ID or a device ID. CyletixMAPWrapper.Initialize must run before
 * SetDefaultValue or SendEvent, which otherwise log an error and return. The default-value
 * dictionary is static and shared, and the whole dictionary is sent again after every change.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Describes one analytics event: an action name, a lowercased source category, a per-call instance
/// ID and an optional forced target. The objects stored in the static table are reused on every
/// lookup of their key, so InstanceId and ForceTarget have public setters and are overwritten per
/// call.
/// </summary>
[System.Serializable]
public class CyletixMAPEventInstanceData {

    /// <summary>
    /// instanceId and forceTarget default to null, and every table entry leaves them null.
    /// GetInstanceData fills both before an object is handed out.
    /// </summary>
    public CyletixMAPEventInstanceData(string action, string source, string instanceId = null, string forceTarget = null){
        Action = action;
        Source = source;
        InstanceId = instanceId;
        ForceTarget = forceTarget;
    }

    public string Action { get; private set; }
    public string Source { get; private set; }
    public string InstanceId { get; set; }
    public string ForceTarget { get; set; }

    /// <summary>
    /// Builds InstanceId as key, timestamp and identity joined by underscores, then returns this so
    /// GetInstanceData can return the result directly. Without a local user, the device ID is used:
    /// it is hashed when longer than 32 characters, and the result is cut to 64 characters. With a
    /// local user, the user ID is appended and no length cap is applied.
    /// </summary>
    private CyletixMAPEventInstanceData RefreshInstanceId(string key){
        if (User.LocalUser == null){
            string deviceID = PersistentSingleton<GameSparksUnity>.instance.DeviceId;
            // Device IDs of 32 characters or fewer are used as they are; longer ones are replaced
            // by the value ZenleRix.MD5Encoder.Md5Sum returns for them.
            if (deviceID.Length > 32) {
                deviceID = ZenleRix.MD5Encoder.Md5Sum(PersistentSingleton<GameSparksUnity>.instance.DeviceId);
            }
            InstanceId = key + "_" + TimeManager.CurrentUTCTimestamp + "_" + deviceID;
            // Keeps the tail, so the identity part at the end survives and the key prefix is what
            // gets cut. A 70-character ID gives Substring(6), leaving the last 64 characters. An
            // ID of exactly 64 gives Substring(0) and stays unchanged. Mathf.Max keeps the start
            // index from going below zero.
            if (InstanceId.Length >= 64){
                InstanceId = InstanceId.Substring(Mathf.Max(0, InstanceId.Length - 64));
            }
        } else {
            InstanceId = key + "_" +  TimeManager.CurrentUTCTimestamp + "_" + User.LocalUser.UserId;
        }
        return this;
    }
    /// <summary>
    /// Static table from server-call key to event metadata, built once when the type is first used.
    /// Entries with a null Action carry only a source. Some keys share one action name, so reports
    /// cannot tell them apart by action alone. For example, LevelUpDragon and ForceLevelUpDragon
    /// both report "dragon_level_up", and ClaimAchievementReward and ClaimAchievementAllRewards
    /// both report "claim_achievement_reward".
    /// </summary>
    static readonly Dictionary<string, CyletixMAPEventInstanceData> key2nexonEventInstanceData = new Dictionary<string, CyletixMAPEventInstanceData> {
        { "AddUser"                       ,  new CyletixMAPEventInstanceData("add_user",                        AnalyticsSourceToString(Core.Enums.AnalyticsSource.System) ) },
        { "OpenChest"                     ,  new CyletixMAPEventInstanceData("open_chest",                      AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base) ) }, 
        { "OpenChestInstant"              ,  new CyletixMAPEventInstanceData("expedite_open_chest",            AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base) ) }, 
        { "FeedDragon"                    ,  new CyletixMAPEventInstanceData("engage_guardian_food",            AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base) ) }, 
        { "TrainingDragon"                ,  new CyletixMAPEventInstanceData("engage_guardian_fitness",         AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base) ) }, 
        { "HappinessDragon"               ,  new CyletixMAPEventInstanceData("engage_guardian_happiness",       AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base) ) },  
        /** CLAN **/
        { "CreateClan"                    ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "RemoveClan"                    ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "RemoveUserFromClan"            ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "SendMemberInvitationToClan"    ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "AcceptMemberInvitationToClan"  ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "SendMemberRequestToClan"       ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "AcceptMemberRequestToClan"     ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "ChangeClanRecrutation"         ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "DonateCardsClan"               ,  new CyletixMAPEventInstanceData("clan_cards_donate",               AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) }, 
        { "ChangeClanFullData"            ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Clan), null, null ) },
        {"SetTutorialStage"               ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Tutorial), null, null ) },
        {"EndBattle"                      ,  new CyletixMAPEventInstanceData(null,                              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Battle), null, null ) },
        {"UpdateSettings"                 ,  new CyletixMAPEventInstanceData("update_deck_settings",            AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"RedeemTier"                     ,  new CyletixMAPEventInstanceData("redeem_tier",                     AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"LevelUpDragon"                  ,  new CyletixMAPEventInstanceData("dragon_level_up",                 AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"ForceLevelUpDragon"             ,  new CyletixMAPEventInstanceData("dragon_level_up",                 AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"RespawnDragon"                  ,  new CyletixMAPEventInstanceData("dragon_respawn",                  AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"UpdateNewsData"                 ,  new CyletixMAPEventInstanceData("update_news",                     AnalyticsSourceToString(Core.Enums.AnalyticsSource.Admin), null, null ) },
        {"UpdateEntityInstance"           ,  new CyletixMAPEventInstanceData("update_defend_building",          AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"UpdateSettingsBatch"            ,  new CyletixMAPEventInstanceData("update_attack_defend_settings",   AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"EvolveUserGameCard"             ,  new CyletixMAPEventInstanceData("evolve_card",                     AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"RemoveGrowable"                 ,  new CyletixMAPEventInstanceData("remove_growable",                 AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"PostBattleStealChest"           ,  new CyletixMAPEventInstanceData("steal_chest",                     AnalyticsSourceToString(Core.Enums.AnalyticsSource.Battle), null, null ) },
        {"SetFTUEData"                    ,  new CyletixMAPEventInstanceData("change_ftue_state",               AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"ResetFTUE"                      ,  new CyletixMAPEventInstanceData("reset_ftue",                      AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"ValidateAppStorePurchase"       ,  new CyletixMAPEventInstanceData("app_store_purchase"  ,            AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"ValidateGooglePlayPurchase"     ,  new CyletixMAPEventInstanceData("google_play_purchase",            AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"ValidateRewardedVideoAd"        ,  new CyletixMAPEventInstanceData("rewarded_video",                  AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"TierSpendingProgressChange"     ,  new CyletixMAPEventInstanceData("tier_spending_progress_change",   AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"BuyGold"                        ,  new CyletixMAPEventInstanceData("buy_gold",                        AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"UpdateInventory"                ,  new CyletixMAPEventInstanceData("update_inventory",                AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"BuyShopItem"                    ,  new CyletixMAPEventInstanceData("buy_shop_item",                   AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"UseFreeTickets"                 ,  new CyletixMAPEventInstanceData("free_spin_daily_reward",          AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"UsePaidTickets"                 ,  new CyletixMAPEventInstanceData("paid_spin_daily_reward",          AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"OpenStarChest"                  ,  new CyletixMAPEventInstanceData("open_star_chest",                 AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"RenameDragon"                   ,  new CyletixMAPEventInstanceData("dragon_rename",                   AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"CheckIfShouldGetFreeChest"      ,  new CyletixMAPEventInstanceData("get_free_chest",                  AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"RerollCards"                    ,  new CyletixMAPEventInstanceData("reroll_cards",                    AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"TriggerReceiveReward"           ,  new CyletixMAPEventInstanceData("receive_triggered_reward",        AnalyticsSourceToString(Core.Enums.AnalyticsSource.System), null, null ) },
        {"ClaimAchievementReward"         ,  new CyletixMAPEventInstanceData("claim_achievement_reward",        AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"ClaimAchievementAllRewards"     ,  new CyletixMAPEventInstanceData("claim_achievement_reward",        AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"SetAchievementStage"            ,  new CyletixMAPEventInstanceData("set_achievement_stage",           AnalyticsSourceToString(Core.Enums.AnalyticsSource.System), null, null ) },
        {"FindUserMatchmakingShortList"   ,  new CyletixMAPEventInstanceData("matchmaking_search",              AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"LockUserForMatchmaking"         ,  new CyletixMAPEventInstanceData("matchmaking_user_lock",           AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"LockPvpBotForTutorial"          ,  new CyletixMAPEventInstanceData("matchmaking_user_lock",           AnalyticsSourceToString(Core.Enums.AnalyticsSource.Base), null, null ) },
        {"AddUserStartHero"               ,  new CyletixMAPEventInstanceData("add_start_hero",                  AnalyticsSourceToString(Core.Enums.AnalyticsSource.Tutorial), null, null ) },
        {"FacebookLogin"                  ,  new CyletixMAPEventInstanceData("facebook_login",                  AnalyticsSourceToString(Core.Enums.AnalyticsSource.System), null, null ) },
    };

    /// <summary>
    /// Returns the table entry itself after overwriting its ForceTarget and InstanceId. A reference
    /// kept from an earlier call with the same key therefore shows the newer values. A key missing
    /// from the table is logged and answered with a new object that is not stored. That object uses
    /// the key as its Action and the literal "unkonwn" as its source.
    /// </summary>
    public static CyletixMAPEventInstanceData GetInstanceData(string key, string forceTarget = null ){
        CyletixMAPEventInstanceData data;
        if (!key2nexonEventInstanceData.TryGetValue(key, out data)){
            Debug.LogError("Unable to find mapping for event instance data: " + key);
            data = new CyletixMAPEventInstanceData(key, "unkonwn", null, null );
        }
        // Assigned on every call, so a call without forceTarget resets any target set by a
        // previous call for the same key to null.
        data.ForceTarget = forceTarget;
        return data.RefreshInstanceId(key);
    }

    /// <summary>
    /// Lowercases the enum member name; for example, AnalyticsSource.Base becomes "base". Every
    /// Source in the table is derived this way.
    /// </summary>
    public static string AnalyticsSourceToString(Core.Enums.AnalyticsSource source){
        return source.ToString().ToLower();
    }
}

/// <summary>
/// Persistent singleton that forwards analytics to MAP through NPA.NPAccount.Instance. The
/// initialization flag and default values are static, so they are shared by every instance rather
/// than held per object.
/// </summary>
public class CyletixMAPWrapper : PersistentSingleton<CyletixMAPWrapper> 
{
    static bool isInitialized = false;
    public static bool IsInitialized { get { return isInitialized; } }

    public bool debugEvents = true;

    static Dictionary<string, object> defaultValues = new Dictionary<string, object>();


    /// <summary>
    /// Work happens only on the first call; later calls find isInitialized set and return. The
    /// order is MapInit with a stage name, then MapSetOptions, then the version defaults, so MAP is
    /// set up before options and values reach it.
    /// </summary>
    public static void Initialize()
    {
        if (!isInitialized) {

            // Only PRODUCTION maps to "prod". STABLE and every other stage report to "dev".
            string stage = "dev";
            if (VersionManager.VersionInfo.buildStage == Stage.PRODUCTION) {
                stage = "prod";
            } else if (VersionManager.VersionInfo.buildStage == Stage.STABLE) {
                stage = "dev";
            }

            NPA.NPAccount.Instance.MapInit( stage );

            // Production builds use the "info" level; every other stage uses "debug".
            if(VersionManager.VersionInfo.buildStage == Stage.PRODUCTION){
                NPA.NPAccount.Instance.MapSetOptions(true, "info");
            } else {
                NPA.NPAccount.Instance.MapSetOptions(true, "debug");
            }
            defaultValues.Add("app_build_version",   VersionManager.VersionInfo.buildVersion);
            // Joins build version and revision with "|"; for example, "1.4.0" and "r12" give
            // "1.4.0|r12". Add throws on a duplicate key, and these two keys are only added here,
            // behind the first-call guard.
            defaultValues.Add("app_version",   VersionManager.VersionInfo.buildVersion + "|" + VersionManager.VersionInfo.RevisionAnalyticsString);
            NPA.NPAccount.Instance.MapSetGlobalDefaultValues( defaultValues );

            // Set last, after the defaults have been sent, so the guards in the other methods pass
            // only after all MAP setup steps above have run.
            isInitialized = true;
        }
    }

    /// <summary>
    /// Forwards to SetDefaultValue, so a null playerId removes developer_player_id, and the value
    /// is dropped if called before Initialize.
    /// </summary>
    public void SetPlayerId( string playerId ){
        SetDefaultValue("developer_player_id",playerId);
    }

    /// <summary>
    /// Like SetPlayerId, a null socialGroup removes social_group from the defaults.
    /// </summary>
    public void SetSocialGroup( string socialGroup ){
        SetDefaultValue("social_group",socialGroup);
    }
    
    /// <summary>
    /// Requires Initialize. Before that, the value is dropped with only an error log; it is not
    /// queued for later. A null value removes the key, and any other value adds or replaces it.
    /// </summary>
    public void SetDefaultValue(string key, object value){
        if (!isInitialized){
            Debug.LogError("[CyletixMAPWrapper] MAP not initialized!");
            return;
        }
        if (value == null){
            defaultValues.Remove(key);
        } else {
            defaultValues[key] = value;
        }
        // Sends the full dictionary, version entries included, rather than only the changed key,
        // so each update to MAP carries the complete current set.
        NPA.NPAccount.Instance.MapSetGlobalDefaultValues(defaultValues);
    }

    /// <summary>
    /// Converts the enum to the MAP event name through CyletixMAPEventConverter before reporting.
    /// </summary>
    public void SendEvent(Core.Enums.AnalyticsEventType eventType, Dictionary<string, object> data) {
        // The guard comes before the conversion, so an uninitialized call never reaches
        // CyletixMAPEventConverter.
        if (!isInitialized){
            Debug.LogError("[CyletixMAPWrapper] MAP not initialized!");
            return;
        }
        NPA.NPAccount.Instance.MapReportCustomEvent( EventTypeToCyletixEvent(eventType), data );
    }

    /// <summary>
    /// Sends eventType unchanged as the MAP event name, bypassing the enum-to-name conversion the
    /// other overload applies; the same initialization guard applies.
    /// </summary>
    public void SendEvent(string eventType, Dictionary<string, object> data) {
        if (!isInitialized){
            Debug.LogError("[CyletixMAPWrapper] MAP not initialized!");
            return;
        }
        NPA.NPAccount.Instance.MapReportCustomEvent( eventType, data );
    }

    /// <summary>
    /// Delegates to CyletixMAPEventConverter, so the enum-to-name mapping lives in that one class.
    /// </summary>
    private string EventTypeToCyletixEvent(Core.Enums.AnalyticsEventType eventType) {
        return CyletixMAPEventConverter.ConvertToCyletixEvent(eventType);
    }
}
