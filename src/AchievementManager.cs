/*
 * Tracks the local user's achievement progress and unlocks achievement tiers through the backend.
 * On Start it waits for login, downloads the user's achievement records into UserAchievements, and
 * retries every second on failure; checks do nothing useful until that download has succeeded. A
 * check reads an achievement's static tier data, picks the next locked tier with GetTierIdToCheck,
 * and runs that type's predicate from achievementChecks. A true result asks the backend to set the
 * stage, and the success callback updates the cache, raises onAchievementUnlocked and reports
 * score and analytics. Claim requests also go through the backend before cached tiers are marked
 * claimed, and a second table supplies current and required counts plus localized text for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Core.Enums;
using Core.InitData;
using UnityEngine;

[DefaultValueOnAppResetClass]
public class AchievementManager : PersistentSingleton<AchievementManager>
{
    /// <summary>
    /// Raised from OnUnlockedAchievement only after the cached record has been updated, so
    /// subscribers see the new tierStage and tiers list. It is checked for null first, so having no
    /// subscribers is fine.
    /// </summary>
    public static Action<AchievementUserData> onAchievementUnlocked;

    #region Data
    /// <summary>
    /// Stays false until the first successful GetUserAchievements response. Before then,
    /// CheckAchievement returns at once and CheckAchievementsCoroutine keeps waiting.
    /// </summary>
    public bool DownloadedUserAchievements { get; private set; }
    /// <summary>
    /// Holds null until the download succeeds, and the response then replaces it as a whole. Code
    /// that indexes it, such as UpdateSocialAchievements and the claim handlers, therefore needs
    /// the download to have finished. OnUnlockedAchievement adds an entry for any id that is not
    /// present yet.
    /// </summary>
    public Dictionary<string/*achievement id*/, AchievementUserData> UserAchievements { get; private set; }
    #endregion

    #region Control buttons
    /// <summary>
    /// Stopping a pass that is still running before starting a new one keeps at most one full check
    /// pending. A call made before the download finishes is not lost, because the new coroutine
    /// waits for the data.
    /// </summary>
    public void CheckAchievements()
    {
        if (checkAchievementCoroutine != null)
        {
            this.StopCoroutine(checkAchievementCoroutine);
        }
        checkAchievementCoroutine = StartCoroutine(CheckAchievementsCoroutine());
    }
    /// <summary>
    /// tierStage is 1-based. The local cache is marked claimed only inside the backend success
    /// callback. On failure only onFail runs, so the cached tier stays unclaimed and can be claimed
    /// again.
    /// </summary>
    public void ClaimAchievementReward(string achievementId, int tierStage, Action onSuccess, Action onFail)
    {
        PersistentSingleton<BackendServices>.instance.ClaimAchievementReward(achievementId, tierStage, () =>
        {
            OnClaimedAchievementReward(achievementId, tierStage);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }, onFail);
    }
    /// <summary>
    /// On backend success, every unlocked tier whose claimedReward is still empty is marked as
    /// claimed in the cache. Tiers already claimed are left as they are.
    /// </summary>
    public void ClaimAllAchievementAvailableRewards(string achievementId, Action onSuccess, Action onFail)
    {
        PersistentSingleton<BackendServices>.instance.ClaimAllAchievementRewards(achievementId, () =>
        {
            OnClaimedAllAchievementRewards(achievementId);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }, onFail);
    }
    /// <summary>
    /// Unlike CheckAchievements, this returns at once, without waiting, when the records are not
    /// downloaded or the user is not logged in. An event that fires in that window is only picked
    /// up by a later full pass. Each matching static achievement goes through the private
    /// per-achievement overload.
    /// </summary>
    public void CheckAchievement(Core.Enums.AchievementType achievementType)
    {
        if (!this.DownloadedUserAchievements || !PersistentSingleton<BackendServices>.instance.IsLoggedIn)
        {
            return;
        }
        var achievements = PersistentSingleton<InitDataManager>.instance.Achievements.Where(a => a.achievementType == achievementType);
        foreach (var achievement in achievements)
        {
            CheckAchievement(achievement);
        }
    }
    #endregion
    #region Backend response
    /// <summary>
    /// Success handler for SetAchievementStage, where stage is the 1-based count of tiers now
    /// unlocked. The tiers list only grows, up to stage entries. For example, stage 3 with two
    /// existing entries adds one empty AchievementTierUserData.
    /// </summary>
    public void OnUnlockedAchievement(string achievementId, int stage)
    {
        // Update client cached data
        if (!this.UserAchievements.ContainsKey(achievementId))
        {
            this.UserAchievements[achievementId] = new AchievementUserData
            {
                achievementId = achievementId
            };
        }

        var userAchievement = this.UserAchievements[achievementId];
        // Captured before the overwrite so analytics gets the size of the jump. Going from stage 1
        // to stage 3 reports 2.
        var oldStage = userAchievement.tierStage;

        userAchievement.tierStage = stage;
        for (int i = 0; i < stage; i++)
        {
            if (userAchievement.tiers.Count <= i)
            {
                userAchievement.tiers.Add(new AchievementTierUserData());
            }
        }

        Debug.Log("Unlocked achievement: {0} stage {1}".SetArgs(achievementId, stage));

        if (onAchievementUnlocked != null)
        {
            onAchievementUnlocked(userAchievement);
        }

        var achiData = userAchievement.GetInitData();
        // stage - 1 turns the stage into an index into the static tiers. The cached value was
        // written by the predicate that just passed for this tier, and 0 is used if nothing was
        // ever cached.
        var representativeValue = achiData.tiers[stage - 1].RepresentativeUserIntValueCache.HasValue ? achiData.tiers[stage - 1].RepresentativeUserIntValueCache.Value : 0;
        PersistentSingleton<SocialManager>.instance.IncreaseAchievementScore(achiData, stage - 1);
        AnalyticsManager.SendAchievementProgressChange(representativeValue, 0, stage, stage - oldStage, achievementId);
    }

    private void OnUnlockedAchievementFail(string achievementId, int stage)
    {
        Debug.LogError("DB unlock achievement fail, id:{0} stage:{1}".SetArgs(achievementId, stage));
    }

    /// <summary>
    /// Re-reports every cached achievement to SocialManager using its current stage minus one. It
    /// needs UserAchievements to be downloaded, and a record with tierStage 0 passes -1.
    /// </summary>
    public void UpdateSocialAchievements()
    {
        Debug.Log("[AchievementManager] UpdateSocialAchievements");
        foreach (var userAchievement in this.UserAchievements.Values)
        {
            var initData = userAchievement.GetInitData();
            PersistentSingleton<SocialManager>.instance.IncreaseAchievementScore(initData, userAchievement.tierStage - 1);
        }
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException if the id is not cached. The claimed
    /// reward is copied from the static tier data and also serves as the claimed marker that
    /// OnClaimedAllAchievementRewards tests. The claim time is stored as an ISO string of the
    /// current UTC time.
    /// </summary>
    public void OnClaimedAchievementReward(string achievementId, int tierStage)
    {
        // Update client cached data
        var ret = this.UserAchievements[achievementId];
        var initData = PersistentSingleton<InitDataManager>.instance.GetAchievementData(achievementId);
        ret.tiers[tierStage - 1].claimedReward = initData.tiers[tierStage - 1].chestReward;
        ret.tiers[tierStage - 1].claimDate = TimeManager.CurrentUTCTime.ToISOString();
        Debug.Log("Claimed achievement reward: {0} stage {1}, reward: {2}".SetArgs(achievementId, tierStage, initData.tiers[tierStage - 1].chestReward));
    }

    /// <summary>
    /// Walks the first tierStage entries and treats an empty claimedReward as unclaimed; i + 1
    /// turns the index back into a 1-based stage. For example, with tierStage 3 and only tier 2
    /// already claimed, tiers 1 and 3 get marked.
    /// </summary>
    public void OnClaimedAllAchievementRewards(string achievementId)
    {
        var ret = this.UserAchievements[achievementId];

        for (int i = 0; i < ret.tierStage; i++)
        {
            if (ret.tiers[i].claimedReward.IsNullOrEmpty())
            {
                OnClaimedAchievementReward(achievementId, i + 1);
            }
        }
    }
    #endregion

    #region Monobehaviour messages
    /// <summary>
    /// Subscribes to dragon level-ups first, then polls at the end of every frame until the user is
    /// logged in and not disconnected. After that it requests the achievement records once.
    /// </summary>
    protected IEnumerator Start()
    {
        GlobalResponse.onUserDragonLevelUp += OnDragonLevelChanged;

        var wait = new WaitForEndOfFrame();
        while (!PersistentSingleton<BackendServices>.instance.IsLoggedIn || PersistentSingleton<BackendServices>.instance.IsDisconnected)
        {
            yield return wait;
        }
        PersistentSingleton<BackendServices>.instance.GetUserAchievements(OnGetUserAchievement, OnGetUserAchievementsFail);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the handler added in Start, so a destroyed manager no longer receives level-up
        // events.
        GlobalResponse.onUserDragonLevelUp -= OnDragonLevelChanged;
    }
    #endregion

    #region Events
    /// <summary>
    /// A level-up re-checks only the LevelUpDragon achievements, through the public overload that
    /// skips the check when data is not ready.
    /// </summary>
    private void OnDragonLevelChanged(UserDragon dragon)
    {
        CheckAchievement(Core.Enums.AchievementType.LevelUpDragon);
    }
    private void OnGetUserAchievement(Dictionary<string, AchievementUserData> data)
    {
        UserAchievements = data;
        DownloadedUserAchievements = true;
    }
    /// <summary>
    /// Each failure schedules another request one second later, with no retry limit. The loop
    /// therefore runs until a request succeeds.
    /// </summary>
    private void OnGetUserAchievementsFail()
    {
        StartCoroutine(GetUserAchievementAfterTime());
    }
    #endregion

    /// <summary>
    /// Localization keys are built as ACHI_ plus the upper-cased achievement id for the name. The
    /// description key adds _DESC at the end.
    /// </summary>
    private const string ACHI_KEY_PREFIX = "ACHI_";
    private const string ACHI_KEY_SUFFIX = "_DESC";

    #region Check Achievement
    /// <summary>
    /// Set by CheckAchievements and cleared when the pass finishes, so a later CheckAchievements
    /// only stops a coroutine that is still running.
    /// </summary>
    private Coroutine checkAchievementCoroutine;
    private IEnumerator GetUserAchievementAfterTime()
    {
        yield return new WaitForSeconds(1.0f);
        PersistentSingleton<BackendServices>.instance.GetUserAchievements(OnGetUserAchievement, OnGetUserAchievementsFail);
    }
    /// <summary>
    /// Waits one frame at a time until the data is downloaded, the user is logged in and the
    /// connection is up. It then checks every static achievement in list order. Each check can
    /// request at most one tier, so an achievement that is several tiers ahead moves up one stage
    /// per pass.
    /// </summary>
    private IEnumerator CheckAchievementsCoroutine()
    {
        while (!this.DownloadedUserAchievements || !PersistentSingleton<BackendServices>.instance.IsLoggedIn || PersistentSingleton<BackendServices>.instance.IsDisconnected)
        {
            yield return null;
        }
        for (int i = 0; i < PersistentSingleton<InitDataManager>.instance.Achievements.Count; i++)
        {
            this.CheckAchievement(PersistentSingleton<InitDataManager>.instance.Achievements[i]);
        }
        checkAchievementCoroutine = null;
    }
    /// <summary>
    /// Wraps the backend stage update. On success the cache is updated through
    /// OnUnlockedAchievement, and on failure the error is only logged, so the cached stage stays as
    /// it was.
    /// </summary>
    private void UnlockAchievement(string achievementId, int stage, Action onSuccess, Action onFail)
    {
        PersistentSingleton<BackendServices>.instance.SetAchievementStage(achievementId, stage, () =>
        {
            OnUnlockedAchievement(achievementId, stage);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }, () =>
        {
            OnUnlockedAchievementFail(achievementId, stage);
            if (onFail != null)
            {
                onFail();
            }
        });
    }
    /// <summary>
    /// A missing user record means no tier is unlocked yet: null reaches GetTierIdToCheck and gives
    /// index 0. Achievements whose records report AllStagesUnlocked are skipped. Types without a
    /// predicate are logged and ignored.
    /// </summary>
    private void CheckAchievement(AchievementInitData achievementInitData)
    {
        if (!this.DownloadedUserAchievements)
        {
            // we don't know what is user's progress in achievements yet, so return
            return;
        }
        AchievementUserData userAchievement = null;
        this.UserAchievements.TryGetValue(achievementInitData.achievementId, out userAchievement);
        if (userAchievement != null && userAchievement.AllStagesUnlocked)
        {
            // Achievement finished, no need to check. Return.
            return;
        }

        if (!achievementChecks.ContainsKey(achievementInitData.achievementType))
        {
            Debug.LogError("Unsupported chievement type: " + achievementInitData.achievementType);
            return;
        }

        // The result is the 0-based index of the next locked tier, and the unlock request uses
        // tierIdToCheck + 1 as the 1-based stage. For example, with tierStage 2, index 2 (the
        // third tier) is tested and stage 3 is requested.
        int tierIdToCheck = GetTierIdToCheck(userAchievement);
        var tierToCheck = achievementInitData.tiers[tierIdToCheck];
        if (achievementChecks[achievementInitData.achievementType](tierToCheck))
        {
            PersistentSingleton<AchievementManager>.instance.UnlockAchievement(achievementInitData.achievementId, tierIdToCheck + 1, null, null);
        }
    }

    #region Achievement Check funcitons
    /// <summary>
    /// The faction name from the condition parameter is parsed into EntityFraction, and only attack
    /// setting 0 is examined. The count starts at 1 for the hero and adds one for each deck card
    /// until a card has no data or a different faction. A full match caches the count and returns
    /// true; otherwise the highest partial count is cached. For example, a matching hero with a
    /// fully matching 8-card deck gives 9.
    /// </summary>
    public static bool CheckAchievementFactionMaster(AchievementTier tierToCheck)
    {
        int maxFactionCardNumber = 0;
        try
        {
            AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Fraction, true/*used in check*/);
            Core.Enums.EntityFraction fraction;
            fraction = (Core.Enums.EntityFraction)System.Enum.Parse(typeof(Core.Enums.EntityFraction), conditionParam.value);
            for (int i = 0; i < 1; i++)
            {
                var atkSetting = User.LocalUser.AttackSettings[i];

                if (atkSetting.HeroId.IsNullOrEmpty())
                {// the attack team is not set yet
                    continue;
                }
                if (PersistentSingleton<InitDataManager>.instance.GetUnitData(atkSetting.HeroId).fraction != fraction)
                {
                    continue;
                }

                // If the third card mismatches, the count is 3 (the hero plus two cards). If the
                // hero is missing or belongs to another faction, the count stays 0.
                bool factionMatches = true;
                int factionCardNumBuffer = 1;
                for (int c = 0; c < atkSetting.Deck.Count; c++)
                {
                    string cardId = Card.CardToSimpleCodeName(atkSetting.Deck[c]);
                    var cardData = PersistentSingleton<InitDataManager>.instance.GetUnitData(cardId, false);
                    if (cardData == null || cardData.fraction != fraction)
                    {
                        factionMatches = false;
                        break;
                    }
                    else
                    {
                        factionCardNumBuffer++;
                    }
                }

                if (factionMatches)
                {
                    tierToCheck.RepresentativeUserIntValueCache = factionCardNumBuffer;
                    return true;
                }

                if (factionCardNumBuffer > maxFactionCardNumber)
                {
                    maxFactionCardNumber = factionCardNumBuffer;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        tierToCheck.RepresentativeUserIntValueCache = maxFactionCardNumber;
        return false;
    }
    /// <summary>
    /// Defence wins are worked out as total Wins minus WinsAttacks, and the tier is met when that
    /// is at least the Defences parameter.
    /// </summary>
    public static bool CheckAchievementBaseDefended(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Defences, true);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.Wins - User.LocalUser.WinsAttacks;
        if (User.LocalUser.Wins - User.LocalUser.WinsAttacks >= conditionParam.IntValue)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// The arena level is reduced by one before the comparison. An arena at level 3 therefore meets
    /// any ArenaId parameter up to 2.
    /// </summary>
    public static bool CheckAchievementReachArena(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.ArenaId, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.GetCurrentArena().level - 1;
        if ((User.LocalUser.GetCurrentArena().level - 1) >= conditionParam.IntValue)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// If the user does not own the card, it returns false and leaves the cache untouched.
    /// Otherwise the owned card's rarity is compared, as an int, with the rarity parsed from the
    /// lower-cased condition string.
    /// </summary>
    public static bool CheckAchievementSpecifiedCardOnSpecifiedLevel(AchievementTier tierToCheck)
    {
        AchievementConditionParam cardCondParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.CardPackageName, true/*used in check*/);
        AchievementConditionParam levelCondParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.CardRaritySign, true/*used in check*/);
        if (User.LocalUser.Cards.ContainsKey(cardCondParam.value))
        {
            tierToCheck.RepresentativeUserIntValueCache = (int)User.LocalUser.Cards[cardCondParam.value].GetGameCard().rarity;
            if ((int)User.LocalUser.Cards[cardCondParam.value].GetGameCard().rarity >= (int)levelCondParam.value.ToLower().ToRarity())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Met once CardEvolutionsCount reaches the Cards parameter, which is written here as less-than
    /// returning false.
    /// </summary>
    public static bool CheckAchievementEvolveNumberOfCards(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Cards, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.CardEvolutionsCount;
        if (User.LocalUser.CardEvolutionsCount < conditionParam.IntValue)
        {
            return false;
        }
        return true;
    }
    public static bool CheckAchievementNumberOfChestsStolen(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Chests, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.StealChestCount;
        if (User.LocalUser.StealChestCount >= conditionParam.IntValue)
        {
            return true;
        }
        return false;
    }
    public static bool CheckAchievementNumberOfMultiplayerBattles(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Battles, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.Wins + User.LocalUser.Loses;
        if (User.LocalUser.WinsAttacks < conditionParam.IntValue)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// CampaignStage must reach MissionId + 1. For example, a MissionId of 4 needs CampaignStage 5.
    /// </summary>
    public static bool CheckAchievementCampaignMission(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.MissionId, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.CampaignStage;
        if (User.LocalUser.CampaignStage < conditionParam.IntValue + 1)
        {
            return false;
        }
        return true;
    }
    public static bool CheckAchievementLevelUpDragon(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.DragonLevel, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.GetCurrentDragon().level;
        if (User.LocalUser.GetCurrentDragon().level >= conditionParam.IntValue)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares the stored login-day count against the Days parameter, and caches the count for
    /// analytics.
    /// </summary>
    public static bool CheckAchievementLoginDaysNumber(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Days, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.LoginDaysCount;
        if (User.LocalUser.LoginDaysCount >= conditionParam.IntValue)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Uses CardsDonatedCount for both the cached value and the threshold test.
    /// </summary>
    public static bool CheckAchievementDonateCards(AchievementTier tierToCheck)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Cards, true/*used in check*/);
        tierToCheck.RepresentativeUserIntValueCache = User.LocalUser.CardsDonatedCount;
        if (User.LocalUser.CardsDonatedCount >= conditionParam.IntValue)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Maps each type to its predicate, and CheckAchievement logs and skips any type that is
    /// missing here. Each predicate also writes RepresentativeUserIntValueCache on the tier, which
    /// OnUnlockedAchievement later reads for analytics.
    /// </summary>
    private static Dictionary<Core.Enums.AchievementType, Core.Delegates.CheckAchievement> achievementChecks = new Dictionary<Core.Enums.AchievementType, Core.Delegates.CheckAchievement>()
    {
        {Core.Enums.AchievementType.CampaignMission, CheckAchievementCampaignMission},
        {Core.Enums.AchievementType.NumberOfMultiplayerBattles, CheckAchievementNumberOfMultiplayerBattles},
        {Core.Enums.AchievementType.NumberOfChestsStolen, CheckAchievementNumberOfChestsStolen},
        {Core.Enums.AchievementType.EvolveNumberOfCards, CheckAchievementEvolveNumberOfCards},
        {Core.Enums.AchievementType.SpecifiedCardOnSpecifiedLevel, CheckAchievementSpecifiedCardOnSpecifiedLevel},
        {Core.Enums.AchievementType.ReachArena, CheckAchievementReachArena},
        {Core.Enums.AchievementType.BaseDefended, CheckAchievementBaseDefended},
        {Core.Enums.AchievementType.FactionMaster, CheckAchievementFactionMaster},
        {Core.Enums.AchievementType.LevelUpDragon, CheckAchievementLevelUpDragon},
        {Core.Enums.AchievementType.LoginDaysNumber, CheckAchievementLoginDaysNumber},
        {Core.Enums.AchievementType.DonateCards, CheckAchievementDonateCards},
    };

    /// <summary>
    /// Returns the number of stages already unlocked, or 0 for a null record. tierIdNext - 1 equals
    /// stageUnlocked, so both branches give the same value. For example, tierStage 2 returns 2, the
    /// index of the third tier.
    /// </summary>
    public static int GetTierIdToCheck(AchievementUserData userAchievement)
    {
        int stageUnlocked = userAchievement != null ? userAchievement.tierStage : 0;
        int tierIdNext = stageUnlocked + 1;

        int tierIdToCheck = (tierIdNext - 1) >= 0 ? (tierIdNext - 1) : stageUnlocked;

        return tierIdToCheck;
    }
    #endregion

    #region Achievement Progress Checking
    /// <summary>
    /// Returns null for a type with no entry in achievementProgresCheckers, so the caller has to
    /// check the result before invoking it.
    /// </summary>
    public static Core.Delegates.CheckAchievementProgress GetProgressChecker(Core.Enums.AchievementType achievementType)
    {
        Core.Delegates.CheckAchievementProgress ret = null;
        if (achievementProgresCheckers.TryGetValue(achievementType, out ret))
        {
            return ret;
        }
        return null;
    }
    /// <summary>
    /// Progress functions fill the ref outputs for display. Here required is MissionId + 1, the
    /// same threshold the campaign check uses, and it is passed as the first format argument of the
    /// description.
    /// </summary>
    private static void CheckAchievementProgressCampaignMission(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.MissionId, true/*used in check*/);
        current = User.LocalUser.CampaignStage;
        required = conditionParam.IntValue + 1;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }
    /// <summary>
    /// current here is WinsAttacks, which is the value the battles predicate compares against the
    /// Battles parameter.
    /// </summary>
    private static void CheckAchievementProgressNumberOfMultiplayerBattles(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Battles, true/*used in check*/);
        current = User.LocalUser.WinsAttacks;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }
    private static void CheckAchievementProgressNumberOfChestsStolen(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Chests, true/*used in check*/);
        current = User.LocalUser.StealChestCount;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }
    private static void CheckAchievementProgressEvolveNumberOfCards(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Cards, true/*used in check*/);
        current = User.LocalUser.CardEvolutionsCount;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }
    /// <summary>
    /// If the card is not owned, current and required keep whatever values the caller passed in.
    /// The description is formatted with required cast back to Rarity and with the localized card
    /// name.
    /// </summary>
    private static void CheckAchievementProgressSpecifiedCardOnSpecifiedLevel(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam cardCondParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.CardPackageName, true/*used in check*/);
        AchievementConditionParam levelCondParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.CardRaritySign, true/*used in check*/);
        if (User.LocalUser.Cards.ContainsKey(cardCondParam.value))
        {
            UserGameCard userGameCard;
            if (User.LocalUser.Cards.TryGetValue(cardCondParam.value, out userGameCard))
            {
                current = (int)userGameCard.GetGameCard().rarity;
            }
            else
            {
                current = 0;
            }
            required = (int)levelCondParam.value.ToLower().ToRarity();
        }

        LinkedCard userCard = PersistentSingleton<BackendServices>.instance.LinkedCards[cardCondParam.value];
        var cardIdLocalized = Foundation.LocalizationService.Instance.Get(Card.AnyToLocalizationKey(cardCondParam.value));
        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), (Core.Enums.Rarity)required, cardIdLocalized);
    }
    /// <summary>
    /// required is ArenaId + 1 and is compared with the raw arena level, which is the same
    /// threshold as the predicate, where one is subtracted on the other side. For example, ArenaId
    /// 2 gives required 3 and the name of Arenas[2]. If required is beyond the arena list, the bare
    /// number is shown instead.
    /// </summary>
    private static void CheckAchievementProgressReachArena(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.ArenaId, true/*used in check*/);
        required = conditionParam.IntValue + 1;
        current = User.LocalUser.GetCurrentArena().level;
        string arenaName = required.ToString();
        if (required <= PersistentSingleton<InitDataManager>.instance.Arenas.Count)
        {
            arenaName = Foundation.LocalizationService.Instance.Get(PersistentSingleton<InitDataManager>.instance.Arenas[required - 1].arenaCodeName.ToUpper());
        }
        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), arenaName);
    }
    private static void CheckAchievementProgressBaseDefended(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Defences, true/*used in check*/);
        current = User.LocalUser.Wins - User.LocalUser.WinsAttacks;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }
    /// <summary>
    /// Progress is shown as either 0 or 1 against a required value of 1. Calling the predicate also
    /// refreshes the tier's cached card count. The faction is localized through the key FACTION_
    /// plus the upper-cased parameter value.
    /// </summary>
    private static void CheckAchievementProgressFactionMaster(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        current = CheckAchievementFactionMaster(tierToCheck) ? 1 : 0;
        required = 1;
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Fraction, true/*used in check*/);
        var factionName = Foundation.LocalizationService.Instance.Get("FACTION_" + conditionParam.value.ToUpper());

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), factionName);
    }
    private static void CheckAchievementProgressLevelUpDragon(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.DragonLevel, true/*used in check*/);
        current = User.LocalUser.GetCurrentDragon().level;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }

    private static void CheckAchievementProgressLoginDaysNumber(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Days, true/*used in check*/);
        current = User.LocalUser.LoginDaysCount;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }

    /// <summary>
    /// current comes from the user's clan member data, and falls back to 0 when the user has no
    /// clan member data.
    /// </summary>
    private static void CheckAchievementProgressDonateCards(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc)
    {
        AchievementConditionParam conditionParam = tierToCheck.GetConditionParam(Core.Enums.AchievementCondType.Cards, true/*used in check*/);
        var memberData = User.LocalUser.GetCurrentClanMemberData();
        current = memberData != null ? memberData.givenCards : 0;
        required = conditionParam.IntValue;

        name = Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper());
        desc = string.Format(Foundation.LocalizationService.Instance.Get(ACHI_KEY_PREFIX + achiId.ToUpper() + ACHI_KEY_SUFFIX), required);
    }

    /// <summary>
    /// Holds the same eleven types as achievementChecks, so a new achievement type needs an entry
    /// in both tables before it can be checked and shown.
    /// </summary>
    private static Dictionary<Core.Enums.AchievementType, Core.Delegates.CheckAchievementProgress> achievementProgresCheckers = new Dictionary<Core.Enums.AchievementType, Core.Delegates.CheckAchievementProgress>()
    {
        {Core.Enums.AchievementType.CampaignMission, CheckAchievementProgressCampaignMission},
        {Core.Enums.AchievementType.NumberOfMultiplayerBattles, CheckAchievementProgressNumberOfMultiplayerBattles},
        {Core.Enums.AchievementType.NumberOfChestsStolen, CheckAchievementProgressNumberOfChestsStolen},
        {Core.Enums.AchievementType.EvolveNumberOfCards, CheckAchievementProgressEvolveNumberOfCards},
        {Core.Enums.AchievementType.SpecifiedCardOnSpecifiedLevel, CheckAchievementProgressSpecifiedCardOnSpecifiedLevel},
        {Core.Enums.AchievementType.ReachArena, CheckAchievementProgressReachArena},
        {Core.Enums.AchievementType.BaseDefended, CheckAchievementProgressBaseDefended},
        {Core.Enums.AchievementType.FactionMaster, CheckAchievementProgressFactionMaster},
        {Core.Enums.AchievementType.LevelUpDragon, CheckAchievementProgressLevelUpDragon},
        {Core.Enums.AchievementType.LoginDaysNumber, CheckAchievementProgressLoginDaysNumber},
        {Core.Enums.AchievementType.DonateCards, CheckAchievementProgressDonateCards},
    };
    #endregion
    #endregion
}
