/*
 * Collects gameplay, economy, tutorial, clan, device and error telemetry from static helpers and
 * sends it through CyletixMAPWrapper once the persistent AnalyticsManager instance has finished
 * initializing. Each public Send method builds a parameter dictionary and passes it to SendEvent,
 * often through the shared SendProgress, SendFunnel, SendDeviceStats, SendError, SendClanEvent or
 * SendResourceChangeEvent builders. SendEvent fills missing action, source, instance id and target
 * from a per-frame context (EventInstanceData), renames instance_id, then starts a coroutine that
 * waits for initialization before handing the event over. Update clears that context and
 * CurrentEconTarget, so both must be set and used within the same frame. One-time keys dedupe
 * events per session in memory, or across sessions through PlayerPrefsManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using Core.InitData;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class AnalyticsManager : PersistentSingleton<AnalyticsManager> {
    
    /// <summary>
    /// True between a tutorial download start and its finish; heartbeats are sent only while it is
    /// set, and a finish without a preceding start is ignored.
    /// </summary>
    private static bool waitingForTutorialAssetHeartbeath = false;

    //MAP
    private static HashSet<string> oneTimeSendKeys = new HashSet<string>();
    /// <summary>
    /// Unlike oneTimeSendKeys, this set is written to PlayerPrefsManager on every new key and
    /// reloaded in Initialize, so keys here survive restarts; oneTimeSendKeys is per session and is
    /// shared by several callers (device stats, FPS, bundle failures, one-time event types).
    /// </summary>
    private static HashSet<string> savedOneTimeSendKeys = new HashSet<string>();

    /// <summary>
    /// Start times in Time.realtimeSinceStartup seconds per key; entries are overwritten by
    /// StartCaptureTime and are never removed, so repeated EndCaptureTime calls all measure from
    /// the same start.
    /// </summary>
    private static Dictionary<string, float> keyToStartRecordTime = new Dictionary<string, float>();

    /// <summary>
    /// Starts at -5 so that the first heartbeat passes the "last + 5 &lt; Time.time" throttle as
    /// soon as Time.time is above zero.
    /// </summary>
    private static float lastHearthbeathSend = -5f;

    private bool initialized;

    /// <summary>
    /// Shared context for the current frame: SendEvent copies its InstanceId, Action, Source and
    /// ForceTarget into events that lack those keys, and Update resets it to null every frame.
    /// </summary>
    private static CyletixMAPEventInstanceData EventInstanceData
    {
        get; set;
    }

    /// <summary>
    /// Target attached to EconSource/EconSink events by SendResourceChangeEvent; set by SendShopBuy
    /// and cleared on the next Update, so only resource changes reported in the same frame carry
    /// it.
    /// </summary>
    public static string CurrentEconTarget { get; set; }

    public bool IsInitialized { get { return this.initialized; } }

    /// <summary>
    /// Called from Update each frame; any context registered earlier is dropped, so a later frame's
    /// events get no instance id unless they set one themselves.
    /// </summary>
    public static void ClearAnalyticsEventInstance()
    {
        EventInstanceData = null;
        CurrentEconTarget = null;
    }

    /// <summary>
    /// Register analytics event
    /// </summary>
    public static CyletixMAPEventInstanceData RegisterAnalyticsEventInstance(string key, string forceTarget = null, string forceAction = null)
    {
        // The returned object is the shared context itself, so callers that edit it (as
        // SendShopBuy does with InstanceId) change what every following event in this frame
        // inherits.
        EventInstanceData = CyletixMAPEventInstanceData.GetInstanceData(key, forceTarget);
        // A forced action rebuilds the context, keeping the looked-up Source and InstanceId but
        // replacing the action and passing forceTarget again.
        if (forceAction.IsNotNullOrEmpty())
        {
            EventInstanceData = new CyletixMAPEventInstanceData(forceAction, EventInstanceData.Source, EventInstanceData.InstanceId, forceTarget);
        }

        return EventInstanceData;
    }

    /// <summary>
    /// Returns true only the first time a key is seen in this session; the key is recorded
    /// immediately, so callers that then fail to send still block later attempts.
    /// </summary>
    public static bool RegisterOneTimeKey(string key)
    {
        if (oneTimeSendKeys.Contains(key))
            return false;

        oneTimeSendKeys.Add(key);

        return true;
    }

    /// <summary>
    /// Same as RegisterOneTimeKey but persistent; if no instance exists yet the key is only kept in
    /// memory until a later call saves the whole set.
    /// </summary>
    public static bool RegisterSavedOneTimeKey(string key)
    {
        if (savedOneTimeSendKeys.Contains(key))
            return false;

        savedOneTimeSendKeys.Add(key);

        // Saving writes the full set, so one call flushes any keys added while the instance was
        // missing.
        if (instance != null)
        {
            instance.SaveSavedOneTimeSendKeys();
        }

        return true;
    }

    /// <summary>
    /// Screen views carry their own action and source and skip the missing-instance-id warning,
    /// since they are not tied to a registered context.
    /// </summary>
    public static void SendScreen(AnalyticsScreen screen, AnalyticsSource source)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            { "target", screen.ToString() },
            {"action", "nx_screenview" },
            { "source", CyletixMAPEventInstanceData.AnalyticsSourceToString(source) }
        }, ignoreInstanceId: true);
    }

    /// <summary>
    /// The campaign lookup must succeed; its stage becomes the major balance while stars are the
    /// minor balance, and the major advancement is 1 only when the campaign id went up.
    /// </summary>
    public static void SendCampaignProgressChange(string campaignCodeName, int stars, bool campaignIdIncreased, int starsIncremented)
    {
        CampaignInitData campaign = PersistentSingleton<InitDataManager>.instance.FindCampaign(campaignCodeName);

        // Example: 2 new stars giving a total of 14 on an increased campaign sends minor
        // advancement 2, minor balance 14, major advancement 1, major balance = campaign stage.
        SendProgress("campaign", starsIncremented, stars, campaignIdIncreased ? 1 : 0, campaign.stage);
    }

    public static void SendAchievementProgressChange(int points, int pointsChange, int tier, int tierChange, string achievementId)
    {
        SendProgress("achievement", pointsChange, points, tierChange, tier, achievementId);
    }

    public static void SendTutorialSkip(string sourceOfEvent)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            {"target", sourceOfEvent},
            {"action", "tutorial_skip" }
        });
    }

    /// <summary>
    /// Defaults report only a step advance; the stage funnel step is sent only when stageIncreased
    /// is passed as true.
    /// </summary>
    public static void SendTutorialProgressChange(TutorialStageType tutorialStage, TutorialStepType tutorialStep, bool stageIncreased = false, bool stepIncreased = true)
    {
        if (stageIncreased)
        {
            //Stats tutorial stage
            SendFunnel("tutorialStage_" + tutorialStage);
        }

        if (stepIncreased)
        {
            //Stats tutorial step
            SendFunnel("tutorialStep_" + tutorialStep);
        }

        // The numeric value is put in front of the enum name so the event names sort in order: a
        // stage whose value is 3 yields "Tutorial:Stages:Stage3" followed by the stage name, with
        // 3 as the event value.
        if (PerformanceAnalyticsManager.instance != null)
        {
            //No Actions for Tutorial Steps as they will overwrite other action string values                        

            // Stats tutorial stage and steps as scope parameter and with linear number help group them better
            PerformanceAnalyticsManager.instance.SendGAEvent("Tutorial:Stages:Stage" + (int)tutorialStage + tutorialStage, (int)tutorialStage);
            PerformanceAnalyticsManager.instance.SendGAEvent("Tutorial:Steps:Step" + (int)tutorialStep + tutorialStep, (int)tutorialStep);
        }

        TutorialManager.Log(string.Format("Analytics send: {0} - {1}", tutorialStage, tutorialStep));
    }

    public static void SendTutorialStageIncreaseError(TutorialStageType tutorialStageType)
    {
        SendError("TutiorialUpdateErr", "Unable to increase tutorial stage from " + tutorialStageType);
    }

    public static void SendBuildBuilding(string buildingPackageName)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            { "target", buildingPackageName },
            { "source", "base" },
            {"action", "place_defense_card" },
            { "instance_id", null }
        });

        // Checkpoints are persistent one-time keys, so only the first building ever placed on this
        // install reaches the checkpoint funnel.
        SendCheckpoint(AnalyticsCheckpointType.BuildBuilding);
    }

    /// <summary>
    /// Builds a semicolon-joined tag string; example: a stolen chest in slot 1 whose unlock map
    /// contains the local user id gives "IsStolen;IsFromRevenge;Slot1", and a non-stolen chest with
    /// id 0 gives "IsFree;Slot0".
    /// </summary>
    public static void SendChestOpen(UserChest chest, int chestId)
    {
        List<AnalyticsActionTag> analyticsActionTags = new List<AnalyticsActionTag>();

        // Stolen and free are exclusive: a stolen chest in slot 0 is not tagged IsFree.
        if (chest.isStolen)
        {
            analyticsActionTags.Add(AnalyticsActionTag.IsStolen);

            // The revenge tag is decided by whether the local user's id is a key in the chest's
            // unlock duration map.
            if (chest.unlockDurationsInMsByUID.ContainsKey(User.LocalUser.UserId))
            {
                analyticsActionTags.Add(AnalyticsActionTag.IsFromRevenge);
            }
        }
        else if (chestId == 0)
        {
            analyticsActionTags.Add(AnalyticsActionTag.IsFree);
        }

        // Only ids 0 to 2 map to slot tags; any other id logs an error and the event is still sent
        // with the tags gathered so far.
        switch (chestId)
        {
            case 0:
                analyticsActionTags.Add(AnalyticsActionTag.Slot0);
                break;
            case 1:
                analyticsActionTags.Add(AnalyticsActionTag.Slot1);
                break;
            case 2:
                analyticsActionTags.Add(AnalyticsActionTag.Slot2);
                break;
            default:
                Debug.LogError("Unsupported chest id");
                break;
        }

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams["target"] = chest.chestCodeName;

        // With no tags at all (non-stolen chest with an unsupported id) ActionTagsToString returns
        // null and c_tags is set to null.
        eventParams["c_tags"] = ActionTagsToString(analyticsActionTags);

        SendEvent(AnalyticsEventType.Activity, eventParams);
    }

    /// <summary>
    /// Both arguments are optional; with neither, the event relies entirely on the frame context
    /// for action, source and instance id.
    /// </summary>
    public static void SendCurrentAction(string target = null, List<Core.Enums.AnalyticsActionTag> tags = null)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        if (target.IsNotNullOrEmpty())
        {
            eventParams["target"] = target;
        }

        string tagsStr = ActionTagsToString(tags);

        if (tagsStr.IsNotNullOrEmpty())
        {
            eventParams["c_tags"] = tagsStr;
        }

        SendEvent(AnalyticsEventType.Activity, eventParams);
    }

    /// <summary>
    /// Returns null for a null or empty list, otherwise tag names joined with ";" and no trailing
    /// separator; example: [IsStolen, Slot2] gives "IsStolen;Slot2".
    /// </summary>
    public static string ActionTagsToString(List<AnalyticsActionTag> tags)
    {
        if (tags == null || tags.Count == 0)
        {
            return null;
        }

        StringBuilder stringBuilder = new StringBuilder(tags[0].ToString());

        for (int i = 1; i < tags.Count; ++i)
        {
            stringBuilder.Append(";" + tags[i]);
        }

        return stringBuilder.ToString();
    }

    public static void SendDestroyBuilding(string buildingPackageName)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            { "target", buildingPackageName },
            { "source", "base" },
            {"action", "store_defense_card" },
            { "instance_id", null }
        });
    }

    public static void SendServerCode(string serverCode)
    {
        SendDeviceStats("DBServerCode", 0, serverCode);
    }

    public static void SendConnectionType()
    {
        SendDeviceStats("ConnectionType", (int)Application.internetReachability, Application.internetReachability.ToString());
    }

    public static void SendInstallMode()
    {
        SendDeviceStats("InstallMode", (int)Application.installMode, Application.installMode.ToString());
    }

    /// <summary>
    /// Each "when" label is reported once per session, and NaN readings are dropped without using
    /// up the label.
    /// </summary>
    public static void SendFPS(string when, float fps)
    {
        if (oneTimeSendKeys.Contains(when))
        {
            return;
        }

        if (float.IsNaN(fps))
        {
            return;
        }

        // The label goes into the shared session set, so a label equal to another one-time key
        // (such as "DBServerCode") would block it or be blocked by it.
        oneTimeSendKeys.Add(when);

        SendDeviceStats("FPS", fps, when);
    }

    /// <summary>
    /// Only the "Tutorial" asset is tracked; every other asset name returns without sending
    /// anything.
    /// </summary>
    public static void SendUpdateAssetDownload(string assetName, AnalyticsActionState state)
    {
        if (assetName == "Tutorial")
        {
            // The id is built from midnight of the current UTC day in milliseconds, so every
            // tutorial download on the same UTC day shares one instance id.
            string instanceID = "nx_asset_download" + DateTimeToUnixTimestamp(TimeManager.CurrentUTCTime.Date);

            switch (state)
            {
                case AnalyticsActionState.Started:
                    SendFunnel("nx_asset_download_start", instanceID);
                    // Arms heartbeats and allows the matching end event.
                    waitingForTutorialAssetHeartbeath = true;
                    break;
                // Finished clears the flag in every case, so later Progress-type states send no
                // heartbeats until a new Started.
                case AnalyticsActionState.Finished: // Success
                    if (waitingForTutorialAssetHeartbeath) // Don't log finish without a start
                    {
                        SendFunnel("nx_asset_download_end", instanceID);
                    }

                    waitingForTutorialAssetHeartbeath = false;
                    break;
                default:
                    // Any state other than Started or Finished is treated as a heartbeat tick,
                    // throttled to one per 5 seconds of Time.time; example: ticks at 12.5, 15 and
                    // 18 send at 12.5 and 18 only.
                    bool sendHearthbeath = waitingForTutorialAssetHeartbeath && lastHearthbeathSend + 5f < Time.time;

                    if (sendHearthbeath)
                    {
                        lastHearthbeathSend = Time.time;

                        SendEvent(AnalyticsEventType.MainDownloadHearthbeat, new Dictionary<string, object>
                        {
                            {"action", "nx_asset_download_heartbeat" },
                            { "instance_id", instanceID },
                            { "source", "tutorial" }
                        });
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Negative defaults act as "not given": score, user rating and challenge rating are added only
    /// when 0 or above, and isWinner is reported only together with a score.
    /// </summary>
    public static void SendChallenge(AnalyticsChallengeType challengeType, AnalyticsChallengeSource challengeSource, AnalyticsChallengeAction action, string instanceId, string targetUserId = null, string target = null, int score = -1, bool isWinner = false, int userRating = -1, int challengeRating = -1)
    {
        string actionCyletix = action.ToString();

        if (action == AnalyticsChallengeAction.Start)
            actionCyletix = "nx_challenge_start";
        else if (action == AnalyticsChallengeAction.End)
            actionCyletix = "nx_challenge_end";

        Dictionary<string, object> eventParams = new Dictionary<string, object>()
        {
            {"challenge_type", challengeType.ToString()},
            {"source", challengeSource.ToString()},
            {"action", actionCyletix},
            {"instance_id", instanceId},
        };
        // Besides this event, the challenge becomes the frame context, so other events sent later
        // in the same frame inherit this challenge's source, instance id and target.
        EventInstanceData = new CyletixMAPEventInstanceData("challenge_action", challengeSource.ToString(), instanceId, target);

        if (target.IsNotNullOrEmpty())
        {
            eventParams["target"] = target;
        }

        if (targetUserId.IsNotNullOrEmpty())
        {
            eventParams["target_developer_player_id"] = targetUserId;
        }

        // result_is_win is 1 or 0 and is only present when a score was supplied.
        if (score > -1)
        {
            eventParams["result"] = score;
            eventParams["result_is_win"] = isWinner ? 1 : 0;
        }

        if (userRating > -1)
        {
            eventParams["user_rating"] = userRating;
        }

        if (challengeRating > -1)
        {
            eventParams["challenge_rating"] = challengeRating;
        }

        SendEvent(AnalyticsEventType.Challenge, eventParams);
    }

    public static void SendChallengeUnitStats(string instanceId, int deckId, bool isAttacker, string packageName, CardCategory category, Rarity rarity, int useCount, int dmgDone, int dmgTaken, int deaths, int dmgDoneToBuildings, int destroyedBuildings, int dmgDoneToUnits, int destroyedUnits)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>()
        {
            {"c_deck_number", deckId},
            {"c_pvp_side", isAttacker ? "Attacking" : "Defending"},
            {"target", packageName},
            {"c_target_type", category.ToString()},
            {"c_card_rarity", rarity.ToString()},
            {"c_times_summoned", useCount},
            {"c_damage_done", dmgDone},
            {"c_damage_taken", dmgTaken},
            {"c_times_destroyed", deaths},
            {"c_building_damage", dmgDoneToBuildings},
            {"c_building_destroyed", destroyedBuildings},
            {"c_unit_damage", dmgDoneToUnits},
            {"c_unit_destroyed", destroyedUnits},

            {"instance_id", instanceId },
            {"action", null },
            {"source", null }
        };

        SendEvent(AnalyticsEventType.ChallengeStats, eventParams);
    }

    /// <summary>
    /// The sign picks the event type and the magnitude is sent; example: goldChange -50 with
    /// finalGold 150 becomes an EconSink of 50 gold with balance 150.
    /// </summary>
    public static void SendGoldChange(int goldChange, int finalGold)
    {
        SendResourceChangeEvent(goldChange < 0, "gold", Mathf.Abs(goldChange), finalGold);
    }
    public static void SendGemsChange(int change, int fianlVal)
    {
        SendResourceChangeEvent(change < 0, "gems", Mathf.Abs(change), fianlVal);
    }

    public static void SendTicketsChange(int change, int fianlVal)
    {
        SendResourceChangeEvent(change < 0, "tickets", Mathf.Abs(change), fianlVal);
    }

    public static void SendReceivedCard(string cardPackageName, int expToAdd, int finalExp, Rarity rarity, CardCategory cardCategory)
    {
        // A received card is reported as an EconSource whose currency name is the card package
        // name, with card experience as the amount and balance.
        SendResourceChangeEvent(false, cardPackageName, expToAdd, finalExp);

        // The rarity's numeric value is the major balance and the major advancement is always 0
        // here.
        SendProgress(CardCategoryToMAPType(cardCategory), expToAdd, finalExp, 0, (int)rarity, cardPackageName);
    }

    public static void SendFTUEStateChange(FTUEEventType eventType, FTUEEventStageType stage, FTUEEventStageType prevStage)
    {
        // The major advancement is the numeric distance between the stage values, so moving back
        // to an earlier stage gives a negative value.
        SendProgress("FTUE", 0, 0, (int)stage - (int)prevStage, (int)stage, eventType.ToString());

        if(stage == FTUEEventStageType.Error)
        {
            SendError("FTUEError", "Got error at FTUE " + eventType);
        }
    }

    public static void SendCardRarityChange(string cardPackageName, int exp, Rarity rarity, CardCategory cardCategory, bool wasEvolution)
    {
        // On evolution the major advancement is 1; otherwise the rarity's numeric value is sent as
        // both advancement and balance.
        SendProgress(CardCategoryToMAPType(cardCategory), 0, exp, wasEvolution ? 1 : (int)rarity, (int)rarity, cardPackageName);

        if (wasEvolution)
        {
            SendCheckpoint(AnalyticsCheckpointType.EvolveCard);
        }
    }

    /// <summary>
    /// Uses real time since startup, so the measurement is not affected by Time.timeScale or paused
    /// game time.
    /// </summary>
    public static void StartCaptureTime(string key)
    {
        //MAP
        keyToStartRecordTime[key] = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Requires an earlier StartCaptureTime with the same key; without it a warning is logged and
    /// nothing is sent.
    /// </summary>
    public static void EndCaptureTime(string key, float timeRangeStep = 10, bool oneTime = false)
    {
        if (instance == null)
            return;

        float startTime = 0;

        if (keyToStartRecordTime.TryGetValue(key, out startTime) == false)
        {
            Debug.LogWarning("EndCaptureTime is unable to find start capture time key " + key);

            return;
        }

        // Example: a start at 3.2 s and an end at 5.7 s reports 2.5 seconds under the key as
        // context.
        float capturedTime = Time.realtimeSinceStartup - startTime;

        SendCapturedTime(capturedTime, key, timeRangeStep, oneTime);
    }

    /// <summary>
    /// Durations under one millisecond, including zero and negative values, are dropped.
    /// </summary>
    public static void SendCapturedTime(float time, string key, float timeRangeStep = 10, bool oneTime = false)
    {
        if (time < 0.001f)
            return;

        SendDeviceStats("CaptureTime", time, key);
    }

    /// <summary>
    /// Failed purchases send nothing, and the event body is empty on purpose: action, source,
    /// instance id and target all come from the context registered here.
    /// </summary>
    public static void SendShopBuy(ShopItem itemData, bool success)
    {
        if (success == false)
            return;

        // The shop item id is passed as the forced target, so it ends up as the event target.
        CyletixMAPEventInstanceData instanceData = RegisterAnalyticsEventInstance("BuyShopItem", itemData.itemId);

        if (itemData.priceData.promotionId.IsNotNullOrEmpty())
        {
            // Editing the returned object edits the shared context, giving promoted purchases a
            // promotion-based instance id instead of the looked-up one.
            instanceData.InstanceId = GeneratePromotionInstanceId(itemData.priceData.promotionId);
        }
        
        // Resource changes reported later in this frame (for example the gems spent) will carry
        // the item id as their target.
        CurrentEconTarget = itemData.itemId;

        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>());
    }

    /// <summary>
    /// The result is promotion id, UTC timestamp and user id joined by "_"; SendEvent keeps only
    /// its first 64 characters.
    /// </summary>
    public static string GeneratePromotionInstanceId(string promotionId)
    {
        return promotionId + "_" + TimeManager.CurrentUTCTimestamp + "_" + User.LocalUser.UserId;
    }

    public static void SendGoldBuy(int gemsCost, int expectedGold, int maxPossibleGold, bool success)
    {
        if (success == false)
            return;

        if (gemsCost <= 0)
        {
            Debug.LogError("Wrong gems cost: " + gemsCost);
            gemsCost = 1;
        }

        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams["target"] = expectedGold.ToString();

        SendEvent(AnalyticsEventType.Activity, eventParams);
    }

    public static void SendAudioSettingsChange(string audioType, bool enable)
    {
        SendEvent(AnalyticsEventType.User, new Dictionary<string, object>
        {
            { "action", "change_audio_" + audioType },
            { "action_value", enable ? 1 : 0 }
        });
    }

    public static void SendQualitySettingsChange(int quality, int qualityDelta)
    {
        SendDeviceStats("Quality", quality, quality.ToString());

        if (qualityDelta != 0)
        {
            SendDeviceStats("QualityDelta", qualityDelta);
        }
    }

    public static void SendAddRemoveCardFromAttackDeck(string cardPackageName, bool isRemove)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            { "target", cardPackageName },
            { "source", "deck" },
            {"action", isRemove ? "remove_deck_card" : "add_deck_card" }
        }, ignoreInstanceId: true);
    }

    /// <summary>
    /// Sends one snapshot of the local user's balances, record, dragon, chests and groups, then the
    /// once-per-session device facts; it is called at the end of Initialize.
    /// </summary>
    public static void SendUserSnapshot()
    {
        StringBuilder chests = new StringBuilder();

        // Null chest slots are skipped and each chest name is followed by ";", so the string ends
        // with a separator when it is not empty.
        foreach (UserChest userChest in User.LocalUser.Chests)
        {
            if (userChest != null)
            {
                chests.Append(userChest.chestCodeName + ";");
            }
        }

        // The snapshot sets its own instance id from the UTC time and nulls action and source so
        // no frame context leaks into it.
        SendEvent(AnalyticsEventType.UserSnapshot, new Dictionary<string, object>
        {
            { "c_level", User.LocalUser.Level },

            { "c_is_tester", User.LocalUser.IsTester ? 1 : 0 },

            { "c_gold_balance", User.LocalUser.Gold },
            { "c_gem_balance", User.LocalUser.Gems },
            { "c_ticket_balance", User.LocalUser.DailyRewardsTickets },

            { "c_stars_for_chest", Mathf.Min(User.LocalUser.StarsForChest, 10) },

            { "c_wins", User.LocalUser.Wins },
            
            { "c_battles", User.LocalUser.Wins + User.LocalUser.Loses },
            
            { "c_attack_wins", User.LocalUser.WinsAttacks },
            { "c_attack_losses", User.LocalUser.LosesAttacks },

            { "c_losses", User.LocalUser.Loses },

            { "c_trophies", User.LocalUser.Trophies },

            { "c_dragon", User.LocalUser.GetCurrentDragon().dragonCategory.ToString() },
            { "c_dragon_stage", User.LocalUser.GetCurrentDragon().stage },
            { "c_dragon_level", User.LocalUser.GetCurrentDragon().level},

            { "c_chests", chests.ToString() },

            {"social_group", User.LocalUser.Clan },

            {"c_balance_group", User.LocalUser.BalanceGroup},
            { "c_promotion_group", User.LocalUser.PromotionGroup},

            { "action", null },
            { "source", null },
            { "instance_id", "Snapshot_" + TimeManager.CurrentUTCTime.ToISOString() }
        });

        // The quality snapshot uses the persistent key, so it is sent once per install rather than
        // once per session.
        if (RegisterSavedOneTimeKey("QualitySnapshot"))
        {
            SendQualitySettingsChange((int)QualityManager.instance.GameQuality, 0);
        }

        // The remaining device facts use session keys, so each is sent once per application run.
        if (RegisterOneTimeKey("DBServerCode"))
        {
            SendServerCode(GameWebConfig.instance.Data.serverCode);
        }

        if (RegisterOneTimeKey("ConnectionType"))
        {
            SendConnectionType();
        }

        if (RegisterOneTimeKey("InstallMode"))
        {
            SendInstallMode();
        }

        if (RegisterOneTimeKey("IsTester"))
        {
            SendDeviceStats("IsTester", User.LocalUser.IsTester ? 1 : 0, User.LocalUser.IsTester.ToString());
        }

        // One key guards all five hardware stats, which are sent together the first time only.
        if (RegisterOneTimeKey("systemMemorySize"))
        {
            SendDeviceStats("SystemMemorySize", SystemInfo.systemMemorySize, SystemInfo.systemMemorySize.ToString());
            SendDeviceStats("GraphicsShaderLevel", SystemInfo.graphicsShaderLevel, SystemInfo.graphicsShaderLevel.ToString());
            SendDeviceStats("DeviceModel", 0, SystemInfo.deviceModel);
            SendDeviceStats("GraphicsDeviceName", 0, SystemInfo.graphicsDeviceName);
            SendDeviceStats("ProcessorCount", SystemInfo.processorCount, SystemInfo.processorCount.ToString());
        }
    }

    /// <summary>
    /// Every device stat is a DeviceStats event with a numeric value and an optional text context;
    /// action is set explicitly to null so a frame context cannot supply one.
    /// </summary>
    public static void SendDeviceStats(string statsType, float statsValue, string context = null)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            { "device_stats_type", statsType },
            { "device_stats_value", statsValue },
            { "action", null},
        };

        // Stats that are really text (device model, server code) pass 0 as the value and carry the
        // text here.
        if (context.IsNotNullOrEmpty())
        {
            eventParams["device_stats_context"] = context;
        }

        SendEvent(AnalyticsEventType.DeviceStats, eventParams, ignoreInstanceId: true);
    }

    public static void SendStealChest(string chestCodeName, bool fromRevenge)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>()
        {
            { "target", chestCodeName },
            { "action", "steal_chest" }
        };

        // A plain steal sends no c_tags; a revenge steal sends the single IsFromRevenge tag.
        if (fromRevenge)
        {
            parameters["c_tags"] = AnalyticsActionTag.IsFromRevenge.ToString();
        }

        SendEvent(AnalyticsEventType.Activity, parameters);
    }

    public static void SendRevenge(string instanceId)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            { "instance_id", instanceId },
            {"action", "revenge" }
        });
    }

    public static void SendGainInitialResourcesEvent(string uid)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            { "action", "gain_initial_resources" },
            { "target", uid },
        });
    }

    public static void SendLoginFail(LoginFailReason reason)
    {
        SendError("LoginFail", reason.ToString());
    }

    /// <summary>
    /// Failures are reported once per bundle name per session, whatever the URL or error text; the
    /// URL is not included in the message.
    /// </summary>
    public static void SendBundleDownloadFail(string bundleName, string url, string error)
    {
        string str = "BundleFail" + bundleName;
        if (oneTimeSendKeys.Contains(str))
            return;

        oneTimeSendKeys.Add(str);
        SendError("BundleFail", bundleName + ":" + error);
    }

    public static void SendBundleDownloadRetry(string bundleName)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            { "action", "bundle_download_retry" },
            { "target", bundleName }
        }, ignoreInstanceId: true);
    }

    public static void SendReportBugState(string ticketId, AnalyticsActionState state)
    {
        // Each state becomes its own funnel step, grouped under one instance id per ticket.
        SendFunnel("reportBug_" + state, "reportBugState_" + ticketId);
    }

    public static void SendTransactionState(string transactionId, string productId, ShopTransactionStatus state, string failureReason = null)
    {
        // The funnel step is always sent; an error event follows only when a failure reason is
        // given, including an empty one.
        SendFunnel("transaction_" + (state.ToString()), "transaction_" + transactionId);

        if (failureReason != null)
        {
            SendError("TransactionFail", failureReason);
        }
    }

    public static void SendPromotionState(PromotionData promotion, AnalyticsActionState state, Dictionary<string, string> additionalData = null)
    {
        SendFunnel("promotion_" + state, "promotion_" + promotion.promotionId);
    }

    public static void SendRemoveGrowable(string growable)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            { "target", growable },
        });
    }

    public static void SendDragonRespawn(UserDragon dragon)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            {"target", dragon.dragonCategory.ToString() }
        });
    }

    public static void SendDragonRename(UserDragon dragon)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            {"target", dragon.dragonCategory.ToString() }
        });
    }

    public static void SendDragonFeed(UserDragon dragon)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            {"target", dragon.dragonCategory.ToString() }
        });

        // The minor balance is the sum of the three point pools; example: 3 feed, 2 happiness and
        // 4 training points send balance 9 with advancement 1 at the dragon's level.
        SendProgress("guardian", 1, dragon.feedPoints + dragon.happinessPoints + dragon.trainingPoints, 0, dragon.level, dragon.dragonCategory.ToString());
    }

    public static void SendDragonTraining(UserDragon dragon)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            {"target", dragon.dragonCategory.ToString() }
        });

        SendProgress("guardian", 1, dragon.feedPoints + dragon.happinessPoints + dragon.trainingPoints, 0, dragon.level, dragon.dragonCategory.ToString());
    }

    public static void SendDragonHappiness(UserDragon dragon)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            {"target", dragon.dragonCategory.ToString() }
        });

        SendProgress("guardian", 1, dragon.feedPoints + dragon.happinessPoints + dragon.trainingPoints, 0, dragon.level, dragon.dragonCategory.ToString());
    }

    public static void SendDragonLevelUp(UserDragon dragon)
    {
        // A level-up reports no minor advancement and a major advancement of 1.
        SendProgress("guardian", 0, dragon.feedPoints + dragon.happinessPoints + dragon.trainingPoints, 1, dragon.level, dragon.dragonCategory.ToString());
    }

    public static void SendUserLevelChange(int level, int exp, int levelJump)
    {
        SendProgress("nx_core", 0, exp, levelJump, level);
    }

    public static void SendUserExpChange(int exp, int expAdded, int level)
    {
        SendProgress("nx_core", expAdded, exp, 0, level);
    }

    /// <summary>
    /// Persistent one-time: each checkpoint enters the funnel at most once per install, as long as
    /// the stored keys are kept.
    /// </summary>
    public static void SendCheckpoint(AnalyticsCheckpointType checkpoint)
    {
        if (AnalyticsManager.RegisterSavedOneTimeKey(checkpoint.ToString()) == false)
            return;

        SendFunnel(string.Format("checkpoint_{0}", checkpoint));
    }

    public static void SendNotificationReceived(string notificationType)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams["action"] = "notification";
        eventParams["target"] = notificationType.ToString();

        SendEvent(AnalyticsEventType.Activity, eventParams, ignoreInstanceId: true);
    }

    public static void SendFacebookData(string facebookId, string gender, string city, string country)
    {
        SendEvent(AnalyticsEventType.User, new Dictionary<string, object>
        {
            { "username", User.LocalUser.Name },
            {"action", "facebookId" },
            { "action_value", facebookId }
        });
    }

    public static void SendFacebookInvitationData(string facebookId, string gender, string city, string country)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams["action"] = "facebook_invitation";
        eventParams["target"] = facebookId;

        SendEvent(AnalyticsEventType.Activity, eventParams);
    }

    /// <summary>
    /// Creation sends three clan events in sequence, all with a member count of 0.
    /// </summary>
    public static void SendCreateClan(ClanData clanData)
    {
        SendClanEvent(clanData.clanId, 0, target: clanData.name, action: "clan_create");
        SendClanRecrutationChange(clanData.clanId, clanData.recrutationType, clanData.requiredMemberTrophies, 0);
        SendClanLocationChange(clanData.clanId, clanData.location, 0);
    }

    public static void SendRemoveClan(string clanId)
    {
        SendClanEvent(clanId, 0, action: "clan_remove");
    }

    public static void SendClanMemberInvitation(string clanId, int clanMembersCount, string targetUid)
    {
        SendClanEvent(clanId, clanMembersCount, targetUid, action: "clan_member_invitation");
    }

    public static void SendClanMemberAcceptInvitation(string clanId, int clanMembersCount)
    {
        SendClanEvent(clanId, clanMembersCount, action: "clan_accept_invitation");
    }

    public static void SendClanMemberRequest(string clanId)
    {
        SendClanEvent(clanId, action: "clan_member_request");
    }

    public static void SendClanMemberAcceptRequest(string clanId, int clanMembersCount, string targetUid)
    {
        SendClanEvent(clanId, clanMembersCount, targetUid, action: "clan_accept_request");
    }

    /// <summary>
    /// The required trophies are sent as target_value, so a value below 0 is left out.
    /// </summary>
    public static void SendClanRecrutationChange(string clanId, ClanRecrutationType recrutationType, int requiredTrophies, int clanMembersCount)
    {
        SendClanEvent(clanId, clanMembersCount, target: recrutationType.ToString(), targetValue: requiredTrophies, action: "clan_recrutation_change");
    }

    public static void SendClanLocationChange(string clanId, ClanLocationType location, int clanMembersCount)
    {
        SendClanEvent(clanId, clanMembersCount, target: location.ToString(), action: "clan_location_change");
    }

    public static void SendClanJoin(string clanId, string uid, int clanMembersCount)
    {
        SendClanEvent(clanId, clanMembersCount, uid, action: "clan_join");
    }

    public static void SendClanLeave(string clanId, string uid, int clanMembersCount)
    {
        SendClanEvent(clanId, clanMembersCount, uid, action: "clan_leave");
    }

    /// <summary>
    /// The major advancement is oldTierId minus the newly computed tier id, and the minor figures
    /// come from the experience difference.
    /// </summary>
    public static void SendTierSpendingProgressChange(TierSpendingData ts, int oldExp, int oldTierId)
    {
        int newTier = ts.CalcCurrentTierId();

        // An existing context from this frame is kept; only when none exists is one looked up for
        // the current round.
        if (EventInstanceData == null)
        {
            EventInstanceData = CyletixMAPEventInstanceData.GetInstanceData("TierSpendingProgressChange", ts.currentRoundId);
        }

        SendProgress("tieredSpending", ts.exp - oldExp, ts.exp, oldTierId - newTier, newTier, ts.currentRoundId);
    }

    public static void SendReceiveTriggeredReward(string rewardId)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            {"target", rewardId }
        });
    }

    public static void SendRedeemTierSpending(TierSpendingData ts, int tierId)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            {"target", tierId.ToString() }
        });
    }

    /// <summary>
    /// Only the first bundle disconnect of a session is reported; GeoIP retries below are reported
    /// every time.
    /// </summary>
    public static void SendBundleDisconnect()
    {
        if (RegisterOneTimeKey("SendBundleDisconnect"))
        {
            SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
            {
                {"target", "BundleDisconnect" },
                {"action", "disconnect" }
            }, ignoreInstanceId: true);
        }
    }

    public static void SendGeoIPDisconnect()
    {
        if (RegisterOneTimeKey("SendGeoIPDisconnect"))
        {
            SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
            {
                {"target", "GeoIPDisconnect" },
                {"action", "disconnect" }
            }, ignoreInstanceId: true);
        }
    }

    public static void SendGeoIPRetry()
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            {"target", "GeoIPRetry" },
            {"action", "disconnect" }
        }, ignoreInstanceId: true);
    }

    public static void SendDisconnectPopupReason(string reason)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            {"target", ("DisconnectPopup::" + reason).TrySubstring(0, 63) },
            {"action", "disconnect" }
        }, ignoreInstanceId: true);
    }

    public static void SendForceDBDisconnect(string reason)
    {
        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>()
        {
            {"target", ("ForceDBDisconnect::" + reason).TrySubstring(0, 63) },
            {"action", "disconnect" }
        }, ignoreInstanceId: true);
    }

    public static void SendRestartAppliaction(string reason)
    {
        // Returns silently when there is no instance, where SendEvent would log an error.
        if (instance == null)
        {
            return;
        }

        SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
        {
            { "target", ("RestartApplication::" + reason).TrySubstring(0, 63) },
            { "action", "disconnect" }
        }, ignoreInstanceId: true);
    }

    /// <summary>
    /// Only the first cheat report of a session is sent, whatever its reason or value.
    /// </summary>
    public static void SendBattleCheats(string reason, int value)
    {
        if (RegisterOneTimeKey("BattleCheat"))
        {
            SendEvent(AnalyticsEventType.Activity, new Dictionary<string, object>
            {
                { "target", (reason + " v:" + value).TrySubstring(0, 63) },
                {"action", "battle_cheat" }
            }, ignoreInstanceId: true);
        }
    }

    /// <summary>
    /// Clears the frame context so that context registered in one frame cannot reach events of
    /// later frames.
    /// </summary>
    protected void Update()
    {
        ClearAnalyticsEventInstance();
    }

    /// <summary>
    /// Central send path: all public helpers end here; the parameters dictionary is modified in
    /// place and then owned by the coroutine.
    /// </summary>
    private static void SendEvent(AnalyticsEventType eventType, Dictionary<string, object> eventParams = null, bool oneTimeEvent = false, bool ignoreInstanceId = false)
    {
        // Without the persistent instance there is nothing to run the coroutine on, so the event
        // is dropped.
        if (instance == null)
        {
            Debug.LogError("Missing AnalyticsManager instance");
            return;
        }

        // One-time events are keyed by event type name in the shared session set.
        if (oneTimeEvent)
        {
            if (!RegisterOneTimeKey(eventType.ToString()))
            {
                return;
            }
        }

        if (eventParams == null)
        {
            eventParams = new Dictionary<string, object>();
        }

        // With no context, a missing instance id is only warned about; explicit instance_id keys,
        // even null ones, and ignoreInstanceId suppress the warning.
        if (EventInstanceData == null)
        {
            if (!eventParams.ContainsKey("instance_id") && !ignoreInstanceId)
            {
                Debug.LogWarning("Missing EventInstanceData for event: " + JsonConvert.SerializeObject(eventParams));
            }
        }
        else
        {
            // Context values fill only missing keys; a key present with a null value counts as
            // present, which is how helpers block inheriting action or source.
            if (!eventParams.ContainsKey("instance_id"))
            {
                eventParams["instance_id"] = EventInstanceData.InstanceId;
            }

            if (!eventParams.ContainsKey("action"))
            {
                eventParams["action"] = EventInstanceData.Action;
            }

            if (!eventParams.ContainsKey("source"))
            {
                eventParams["source"] = EventInstanceData.Source;
            }

            // The forced target is applied only when the event has no target and the context
            // actually has one.
            if (!eventParams.ContainsKey("target") && EventInstanceData.ForceTarget.IsNotNullOrEmpty())
            {
                eventParams["target"] = EventInstanceData.ForceTarget;
            }
        }

        //MAP instance_id no longer int
        object instanceIdObj = null;
        // The outgoing field is string_instance_id, so instance_id is always removed; a null value
        // leaves no id at all.
        if (eventParams.TryGetValue("instance_id", out instanceIdObj))
        {
            if (instanceIdObj != null)
            {
                // Any instance_id value must be a string; another type would throw here.
                string str = (string)instanceIdObj;
                if (str.Length > 64)
                {
                    str = str.Substring(0, 64);
                }

                eventParams["string_instance_id"] = str;
            }

            // Example: a 70-character id is sent as its first 64 characters under
            // string_instance_id.
            eventParams.Remove("instance_id");
        }

        // The dictionary is then handed to a coroutine, so events raised before initialization are
        // held until CheckIfCanUse returns true.
        eventParams.ClearNullValues();

        //Cache until client is ready
        instance.StartCoroutine(SendEventCoroutine(eventType, eventParams));
    }

    /// <summary>
    /// All progress events share this layout: minor values are the small counter (stars, exp,
    /// points) and major values the larger one (stage, level, tier, rarity).
    /// </summary>
    private static void SendProgress(string progressType, int minorChange, int minorVal, int majorChange, int majorVal, string target = null)
    {
        SendEvent(AnalyticsEventType.Progress, new Dictionary<string, object>
            {
                { "prog_type", progressType },
                
                { "prog_minor_advancement", minorChange },
                { "prog_major_advancement", majorChange },
                
                { "prog_minor_balance", minorVal },
                { "prog_major_balance", majorVal },
            }.SetIfCondition("target", target, target.IsNotNullOrEmpty()));
    }

    /// <summary>
    /// Funnel steps null out action and source and skip the missing-id warning, so they never pick
    /// up the frame context except for an instance id.
    /// </summary>
    private static void SendFunnel(string step, string instanceId = null)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();
        eventParams["funnel_step"] = step;
        
        if (instanceId.IsNotNullOrEmpty())
        {
            eventParams["instance_id"] = instanceId;
        }

        // Set to null rather than omitted so SendEvent's ContainsKey checks skip the context
        // values.
        eventParams["action"] = null;
        eventParams["source"] = null;

        SendEvent(AnalyticsEventType.Funnel, eventParams, ignoreInstanceId: true);
    }

    /// <summary>
    /// Returns milliseconds since the Unix epoch, not seconds: a TimeSpan tick is 100 ns, so 10,000
    /// ticks make one millisecond.
    /// </summary>
    private static long DateTimeToUnixTimestamp(System.DateTime dateTime)
    {
        System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        long ticks = (dateTime.ToUniversalTime() - epoch).Ticks;

        // Example: one second after the epoch is 10,000,000 ticks, which returns 1000.
        return ticks / 10000L;
    }

    /// <summary>
    /// virtual_currency_amount is always non-negative. Direction is carried by the EconSource or
    /// EconSink event type.
    /// </summary>
    private static void SendResourceChangeEvent(bool isSpentResource, string virtualCurrency, int amountChange, int finalAmount)
    {
        // The absolute value is taken again here, so callers that pass a signed amount still send
        // a non-negative value.
        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            { "virtual_currency", virtualCurrency },
            { "virtual_currency_amount", Mathf.Abs(amountChange) },
            { "virtual_currency_balance", finalAmount },
        };

        if (CurrentEconTarget.IsNotNullOrEmpty())
        {
            eventParams["target"] = CurrentEconTarget;
        }

        // The flag alone picks the event type: true sends EconSink, false sends EconSource.
        SendEvent(isSpentResource ? Core.Enums.AnalyticsEventType.EconSink : Core.Enums.AnalyticsEventType.EconSource, eventParams);
    }

    /// <summary>
    /// Defaults mean "not given": -1 member count and -1 target value are omitted, as are an empty
    /// target and a missing player id; clanId is always sent.
    /// </summary>
    private static void SendClanEvent(string clanId, int clanMembersCount = -1, string targetPlayerId = null, string target = "", int targetValue = -1, string action = null)
    {
        Dictionary<string, object> eventParams = new Dictionary<string, object>();

        eventParams["social_group"] = clanId;

        // Zero members is still sent, which is how SendCreateClan reports an empty clan.
        if (clanMembersCount >= 0)
        {
            eventParams["social_group_membership"] = clanMembersCount;
        }

        if (action.IsNotNullOrEmpty())
        {
            eventParams["action"] = action;
        }

        if (target.IsNotNullOrEmpty())
        {
            eventParams["target"] = target;
        }

        if (targetValue >= 0)
        {
            eventParams["target_value"] = targetValue;
        }

        if (targetPlayerId.IsNotNullOrEmpty())
        {
            eventParams["target_developer_player_id"] = targetPlayerId;
        }

        SendEvent(AnalyticsEventType.ClanEvent, eventParams);
    }

    /// <summary>
    /// errorMessage must not be null, because its length is read before anything else.
    /// </summary>
    private static void SendError(string errorCategory, string errorMessage, string instanceId = null)
    {
        // Messages longer than 255 characters keep only their first 255.
        if (errorMessage.Length > 255)
        {
            errorMessage = errorMessage.Substring(0, 255);
        }

        Dictionary<string, object> eventParams = new Dictionary<string, object>
        {
            { "error_type", errorCategory },
            { "error", errorMessage },
        };

        if (instanceId.IsNotNullOrEmpty())
        {
            eventParams["instance_id"] = instanceId;
        }

        SendEvent(AnalyticsEventType.Error, eventParams, ignoreInstanceId: true);
    }

    /// <summary>
    /// Polls every 0.1 seconds until the manager is initialized; if it never is, the event waits
    /// forever, and destroying the instance stops the coroutine.
    /// </summary>
    private static IEnumerator SendEventCoroutine(AnalyticsEventType eventType, Dictionary<string, object> eventParams)
    {                
        // Because SendUserSnapshot runs before initialized is set, its events also wait here and
        // go out on a later poll.
        while (instance.CheckIfCanUse() == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Handing the event over is the only step that happens after initialization; all parameter
        // shaping was done at call time.
        CyletixMAPWrapper.instance.SendEvent(eventType, eventParams);
    }

    private static void SendUserParamEvent(string action, string actionValue)
    {
        SendEvent(AnalyticsEventType.User, new Dictionary<string, object>
        {
            { "action", action },
            { "action_value", actionValue }
        });
    }

    #region life cicle
    /// <summary>
    /// Subscribes to scene changes, starts initialization and logs the persistent data path on
    /// startup.
    /// </summary>
    private void Start()
    {
        // Unsubscribed in OnDestroy so the destroyed instance stops receiving scene changes.
        SceneManager.activeSceneChanged += OnLevelChange;

        base.StartCoroutine(Initialize());

        Debug.Log("PersistentDataPath: " + Application.persistentDataPath);
    }

    /// <summary>
    /// Mirrors Start's subscription before the base class runs its own teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        SceneManager.activeSceneChanged -= OnLevelChange;

        base.OnDestroy();
    }

    private void OnLevelChange(Scene arg0, Scene arg1)
    {
        EntityAndSpellAnalytics.Reset();
    }

    /// <summary>
    /// Order matters: stored keys are loaded and the player id set before the snapshot, and
    /// initialized is set last, which releases every queued event coroutine.
    /// </summary>
    private IEnumerator Initialize()
    {
        // Removing before adding keeps the log handler from being registered twice if
        // initialization runs again.
        Application.logMessageReceived -= OnHandleLog;
        Application.logMessageReceived += OnHandleLog;

        WaitForSeconds wait = new WaitForSeconds(0.1f);

        // Waits in 0.1-second steps until both the analytics wrapper and the local user exist,
        // since later steps read the user id and clan.
        while (CyletixMAPWrapper.IsInitialized == false || User.LocalUser == null) { yield return wait; }

        // The loaded list replaces the in-memory persistent set wholesale, so keys added before
        // this point are no longer in memory.
        LoadSavedOneTimeSendKeys();

        CyletixMAPWrapper.instance.SetPlayerId(User.LocalUser.UserId);

        if (User.LocalUser.Clan.IsNotNullOrEmpty())
        {
            CyletixMAPWrapper.instance.SetSocialGroup(User.LocalUser.Clan);
        }

        // Lets one frame pass before the login parameters and the snapshot are sent.
        yield return null;

        yield return base.StartCoroutine(ResetLoginParams());

        SendUserSnapshot();

        // From here on SendEventCoroutine stops waiting and events reach the wrapper.
        initialized = true;
    }

    private IEnumerator ResetLoginParams()
    {
        Debug.Log("Missing login params");
        
        yield break;
    }

    /// <summary>
    /// The only gate for queued events is the initialized flag set at the end of Initialize.
    /// </summary>
    private bool CheckIfCanUse()
    {
        return initialized;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
        }
        else
        {
            if (initialized)
            {                
                StartCoroutine(ResetLoginParams());
            }
        }
    }
    #endregion    

    #region Private methods
    /// <summary>
    /// The stored value is a JSON array of strings under the "analyticsOneTimeKeys" preference; an
    /// empty or missing value leaves the current set untouched.
    /// </summary>
    private void LoadSavedOneTimeSendKeys()
    {
        string keys = PlayerPrefsManager.GetString("analyticsOneTimeKeys");

        if (keys.IsNotNullOrEmpty())
        {
            List<string> keysList = JsonConvert.DeserializeObject<List<string>>(keys);

            savedOneTimeSendKeys = new HashSet<string>(keysList);
        }
    }

    /// <summary>
    /// Stores the whole set as a JSON string list and saves preferences right away, so a key counts
    /// as sent even if the app stops soon after.
    /// </summary>
    private void SaveSavedOneTimeSendKeys()
    {
        List<string> keysList = new List<string>(savedOneTimeSendKeys);

        string keys = JsonConvert.SerializeObject(keysList);

        PlayerPrefsManager.SetString("analyticsOneTimeKeys", keys);
        // Saving immediately is what makes persistent checkpoints reliable across a crash or kill.
        PlayerPrefsManager.Save();
    }

    /// <summary>
    /// Maps card categories to progress types: buildings and the main base count as defense cards,
    /// units and spells as attack cards.
    /// </summary>
    private static string CardCategoryToMAPType(CardCategory category)
    {
        switch (category)
        {
            case CardCategory.Building:
            case CardCategory.MainBase:
                return "defense_cards";
            case CardCategory.Unit:
            case CardCategory.Spell:
                return "attack_cards";
            case CardCategory.Hero:
                return "hero_cards";
            case CardCategory.InventoryItem:
                return "item_cards";
            default:
                Debug.LogError("Unsupported card category: " + category);
                break;
        }

        // Unknown categories log an error and fall back to the defense card type.
        return "defense_cards";
    }

    /// <summary>
    /// Messages already reported as errors; used to avoid sending the same error twice.
    /// </summary>
    private static HashSet<string> logsSet = new HashSet<string>();

    //MAP custom log hook
    private void OnHandleLog(string log, string stackTrace, LogType type)
    {
        // Only errors, exceptions and asserts become analytics errors; warnings and normal logs
        // are ignored.
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            if (logsSet.Contains(log))
            {
                return;
            }

            // The set is checked before adding, so it can reach 101 entries; the next new message
            // clears it and starts again at one entry.
            if (logsSet.Count > 100)
            {
                logsSet.Clear();
            }

            logsSet.Add(log);
            // The log type name becomes the error category and the message plus stack trace is cut
            // near 250 characters before SendError applies its own 255 limit.
            SendError(type.ToString(), (log + " [Stack]:" + stackTrace).TrySubstring(0, 250));
        }
    }

    #endregion

}
