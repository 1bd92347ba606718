/*
 * Popup shown when the player's arena changes. Prepare hands in a
 * GUIBuildArenaChagedPopupDataModel, and each Show then pushes four chest sprites, localized
 * header, arena and reward texts into bound properties through NotifyProperty. Prepare must run
 * before Show, because UpdateView returns early while the model is null. A chest click looks up
 * that chest's code name in the current arena data and opens GUIBuild's chest preview popup.
 * Claiming sends the reward id to the backend and keeps a loading throbber up until the success or
 * failure callback clears isRequestPending, and both callbacks then hide the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Foundation;
using UIPro;
using Core;
using Core.InitData;
using Core.Enums;

public class GUIBuildArenaChangedWindow : GUIBasePopupWindow
{
    /// <summary>
    /// Chest sprite names join this prefix, the first two underscore-separated parts of the arena
    /// code name and one of the rarity suffixes below; see GetArenaChestSprite.
    /// </summary>
    const string CHEST_NAME_BASE = "ShopChest";
    const string RARITY_COMMON = "_c";
    const string RARITY_NORMAL = "_n";
    const string RARITY_UNCOMMON = "_u";
    const string RARITY_RARE = "_r";

    const string ARENA_PROMOTED_KEY = "ARENA_PROMOTED";
    const string ARENA_DEMOTED_KEY = "ARENA_DEMOTED";
    const string ARENA_UNLOCKED_KEY = "ARENA_UNLOCKED";

    const string NEW_ARENA_KEY = "USER_ARENA_CHANGED";

    const string REWARD_CLAIM_FAIL_KEY = "FT_ARENA_REWARD_CLAIM_FAILED";

    /// <summary>
    /// Slot {0} gets the reward chest's gemsMax and slot {1} its goldMax in UpdateView.
    /// </summary>
    const string REWRDS_INFO_TEMPLATE = "<size=60><sprite name=premiumCurrencyIcon></size> x {0}   <size=60><sprite name=goldCurrencyIcon></size> x {1}";

    /// <summary>
    /// Material names passed to GUIManager.FormatWithMaterial to style the header, one per
    /// promotion type.
    /// </summary>
    const string promotedMaterialName = "Groboldov_riffic_eu_ru_rarity_rare";
    const string demotedMaterialName = "Groboldov_riffic_eu_ru_rarity_galmetec";
    const string unlockedMaterialName = "Groboldov_riffic_eu_ru_rarity_ancient";

    /// <summary>
    /// True while a claim request is in flight; the loading throbber started in OnClaimButtonClick
    /// waits until this is false again.
    /// </summary>
    bool isRequestPending = false;
    /// <summary>
    /// Set only when Prepare receives a model of this type; cleared in Dispose.
    /// </summary>
    GUIBuildArenaChagedPopupDataModel dataModel;

    //chest images

    [SerializeField]
    private ProImage chestImageC;
    [SerializeField]
    private ProImage chestImageN;
    [SerializeField]
    private ProImage chestImageU;
    [SerializeField]
    private ProImage chestImageR;

    private string header;

    private string arenaInfo;

    private string rewardInfo;

    private bool rewardGained;

    /// <summary>
    /// Only marks the window as inited on the first call; the parent is not stored.
    /// </summary>
    public override void Init(GUIViewModel parent)
    {
        if (isInited)
            return;

        isInited = true;
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        // A model of any other type leaves the previously held dataModel in place.
        if (dataModel is GUIBuildArenaChagedPopupDataModel)
            this.dataModel = dataModel as GUIBuildArenaChagedPopupDataModel;
    }

    public override void Show()
    {
        base.Show();
        // Runs after base.Show so the bound texts and sprites are rebuilt every time the window
        // opens.
        UpdateView();
    }

    public override void UpdateView()
    {
        if (dataModel == null)
        {
            return;
        }

        // All four slots use the current arena's code name with a different rarity suffix; a code
        // name with fewer than two parts gives null sprites.
        chestImageC.sprite = GetArenaChestSprite(dataModel.CurrArenaCodeName, RARITY_COMMON);
        chestImageN.sprite = GetArenaChestSprite(dataModel.CurrArenaCodeName, RARITY_NORMAL);
        chestImageU.sprite = GetArenaChestSprite(dataModel.CurrArenaCodeName, RARITY_UNCOMMON);
        chestImageR.sprite = GetArenaChestSprite(dataModel.CurrArenaCodeName, RARITY_RARE);

        string arenaTransTemplate = LocalizationService.Instance.Get(NEW_ARENA_KEY);
        // The arena code name, upper-cased, is used as its own localization key.
        string arenaName = LocalizationService.Instance.Get(dataModel.CurrArenaCodeName.ToUpper());

        ArenaInfo = string.Format(arenaTransTemplate, arenaName);

        // Only an Unlocked change counts as a reward; Promoted and Demoted set this to false.
        RewardGained = dataModel.PromotionType == ArenaPromotionType.Unlocked;

        // RewardInfo is left untouched when there is no reward or no chest data, so it can still
        // hold text from an earlier showing.
        if (RewardGained && dataModel.rewardChestData != null)
        {
            string gems = dataModel.rewardChestData.gemsMax.ToString();
            string gold = dataModel.rewardChestData.goldMax.ToString();

            RewardInfo = string.Format(REWRDS_INFO_TEMPLATE, gems, gold);
        }

        string key = string.Empty;

        // A promotion type not listed here leaves Header as it was.
        switch (dataModel.PromotionType)
        {
            case Core.Enums.ArenaPromotionType.Unlocked:
                key = LocalizationService.Instance.Get(ARENA_UNLOCKED_KEY);
                Header = GUIManager.FormatWithMaterial(unlockedMaterialName, key);

                break;
            case Core.Enums.ArenaPromotionType.Promoted:
                key = LocalizationService.Instance.Get(ARENA_PROMOTED_KEY);
                Header = GUIManager.FormatWithMaterial(promotedMaterialName, key);

                break;
            case Core.Enums.ArenaPromotionType.Demoted:
                key = LocalizationService.Instance.Get(ARENA_DEMOTED_KEY);
                Header = GUIManager.FormatWithMaterial(demotedMaterialName, key);

                break;
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        // Without a model, a later UpdateView returns early until Prepare supplies a new one.
        dataModel = null;
    }

    /// <summary>
    /// An index past the end of the arena's chest list is ignored.
    /// </summary>
    public void OnChsetClicked(int idx)
    {
        if (idx < dataModel.currArenaData.chestCodeNames.Count)
        {
            string chestCodeName = dataModel.currArenaData.chestCodeNames[idx];
            DisplayChestPreviewPopup(chestCodeName);
        }
    }

    public void OnOKButtonClick()
    {
        Hide();
    }

    /// <summary>
    /// Needs rewardData in the model; without it only an error is logged and no request is sent.
    /// </summary>
    public void OnClaimButtonClick()
    {
        if (dataModel == null || dataModel.rewardData == null)
        {
            Debug.LogError("[ArenaChangedWindow] - Failed to claim reward. Reward Data is NULL!");
            return;
        }

        TriggeredRewardData updRewData = dataModel.rewardData;

        isRequestPending = true;

        // The throbber polls this lambda and closes once either callback resets isRequestPending,
        // so the flag must be set before the request starts.
        LoadingThrobber.instance.WaitFor(() => { return !isRequestPending; }, null, true);

        PersistentSingleton<BackendServices>.instance.TriggerReceiveReward(updRewData.rewardId, OnClaimRewardSuccess, OnClaimRewardFail);
    }

    /// <summary>
    /// Gets the arena chest sprite.
    /// </summary>
    /// <returns>The arena chest sprite.</returns>
    /// <param name="arenaCodeName">Arena code name, e.g. SRC_3</param>
    public static Sprite GetArenaChestSprite(string arenaCodeName, string rarity)
    {
        // Example from the doc comment: "SRC_3" splits into "SRC" and "3", giving "ShopChestSRC3"
        // plus the rarity, e.g. "ShopChestSRC3_r". Empty parts are dropped, so "SRC__3" gives the
        // same name; a name with no underscore returns null.
        char[] splitSeparator = { '_' };

        string[] splittedName = arenaCodeName.Split(splitSeparator, StringSplitOptions.RemoveEmptyEntries);

        if (splittedName == null || splittedName.Length < 2)
        {
            return null;
        }

        string substring = splittedName[0] + splittedName[1];
        string chestName = CHEST_NAME_BASE + substring + rarity;

        return Singleton<GUIBuild>.instance.AssetList.GetSprite(chestName);
    }

    void OnClaimRewardSuccess()
    {
        isRequestPending = false;
        Hide();
    }

    /// <summary>
    /// On failure a red floating text is shown and the window still closes.
    /// </summary>
    void OnClaimRewardFail()
    {
        isRequestPending = false;

        string failText = LocalizationService.Instance.Get(REWARD_CLAIM_FAIL_KEY);
        FloatingText.instance.Show(failText, Color.red);
        Hide();
    }

    private void DisplayChestPreviewPopup(string chestCodeName)
    {
        ChestInitData chestData = null;

        if (PersistentSingleton<InitDataManager>.instance.ChestsDict.TryGetValue(chestCodeName, out chestData))
        {
            // Code names missing from ChestsDict open nothing.
            Singleton<GUIBuild>.instance.chestPreviewPopup.ShowPreview(chestData);
        }
    }

    /// <summary>
    /// Each property setter stores the value and then raises NotifyProperty so the bound UI picks
    /// up the change.
    /// </summary>
    public string Header
    {
        get { return header; }
        set
        {
            header = value;
            NotifyProperty("Header", Header);
        }
    }

    public string ArenaInfo
    {
        get { return arenaInfo; }
        set
        {
            arenaInfo = value;
            NotifyProperty("ArenaInfo", ArenaInfo);
        }
    }

    public string RewardInfo
    {
        get { return rewardInfo; }
        set
        {
            rewardInfo = value;
            NotifyProperty("RewardInfo", RewardInfo);
        }
    }

    public bool RewardGained
    {
        get { return rewardGained; }
        set
        {
            rewardGained = value;
            NotifyProperty("RewardGained", RewardGained);
        }
    }
}
