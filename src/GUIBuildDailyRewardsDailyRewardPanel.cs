/*
 * List row for one day of the daily rewards calendar. Init stores the reward entry and the owning
 * menu and starts the row greyed out. UpdateView fills the day label, amount and icon, then
 * enables the row once the parent's reward state has reached this day. Enabling sets a grayscale
 * shader value on this row's own copy of the icon material, and the glow is a separate toggle.
 */
using Core;
using Core.InitData;
using Foundation;
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBuildDailyRewardsDailyRewardPanel : ProListElement
{
    public TextMeshProUGUI dayText;
    public TextMeshProUGUI rewardsCountText;
    public ProImage rewardImage;

    public ProImage glowImage;

    private DailyRewardsData model;
    private GUIBuildDailyRewardsMenu parent;
    private bool isEnabled;
    private bool isGlowOn;

    public DailyRewardsData Model
    {
        get { return model; }
    }

    public bool IsGlowOn
    {
        get { return isGlowOn; }
        set
        {
            isGlowOn = value;
            glowImage.gameObject.SetActive(IsGlowOn);
        }
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
        private set
        {
            isEnabled = value;
            // 1 renders the icon fully grey and 0 renders it in colour.
            rewardImage.material.SetFloat("_GrayscaleProgress", IsEnabled ? 0f : 1f);
        }
    }

    void Awake()
    {
        // Copies the material so the grayscale value set on this row does not change other images
        // that use the original.
        rewardImage.material = new Material(rewardImage.material);
    }

    public void Init(DailyRewardsData newModel, GUIBuildDailyRewardsMenu newParent)
    {
        model = newModel;

        parent = newParent;

        IsEnabled = false;
    }

    public override void UpdateView()
    {
        // The localized text is a format string whose {0} receives the day number.
        dayText.text = string.Format(LocalizationService.Instance.Get("DAILY_REWARDS_DAY"), model.dayNumber);

        // Packs and chests show the entry's own amount. Gold, gems and tickets show the maximum of
        // the chest that chestId points to in the init data.
        switch (model.rewardCategory)
        {
            case RewardCategory.CardPack:
            case RewardCategory.Chest:
                rewardsCountText.text = model.rewardAmount.ToString();
                break;
            case RewardCategory.Gold:
                rewardsCountText.text = PersistentSingleton<InitDataManager>.instance.ChestsDict[model.chestId].goldMax.ToString();
                break;
            case RewardCategory.Gems:
                rewardsCountText.text = PersistentSingleton<InitDataManager>.instance.ChestsDict[model.chestId].gemsMax.ToString();
                break;
            case RewardCategory.Tickets:
                rewardsCountText.text = PersistentSingleton<InitDataManager>.instance.ChestsDict[model.chestId].ticketsMax.ToString();
                break;
            default:
                // An unhandled category logs an error and shows placeholder text instead of
                // throwing.
                Debug.LogError("Unknown RewardCategory: " + model.rewardCategory);
                rewardsCountText.text = "???";
                break;
        }

        rewardImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(model.iconName);

        // Days compare inclusively, so with state day 3, days 1 to 3 are coloured and day 4 onward
        // stays grey. A null state keeps every row grey.
        IsEnabled = parent.DailyRewardState != null && parent.DailyRewardState.day >= model.dayNumber;
    }

    public override void Dispose()
    {
        base.Dispose();

        model = null;

        parent = null;
    }

    public override void Recycle()
    {
        base.Recycle();

        // Blanks the texts and sprite so a reused row shows nothing from its previous entry before
        // its next UpdateView.
        dayText.text = string.Empty;
        rewardsCountText.text = string.Empty;
        rewardImage.sprite = null;
    }
}
