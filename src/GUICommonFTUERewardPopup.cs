/*
 * Popup for claiming an FTUE event's reward. Init builds the three card lists once. Prepare stores
 * the data model, and PrepareMode maps the event type to a ModeType, activates only that mode's
 * content root and fills its cards from the reward chest's card weights. Show refreshes visuals
 * through UpdateView. OnClaimClick finishes the event behind a loading throbber and hides the
 * popup on success or failure.
 */
using UnityEngine;
using Core.InitData;
using Core.Enums;
using UIPro;

public class GUICommonFTUERewardPopup : GUIBasePopupWindow
{
    /// <summary>
    /// None is only reached for an FTUEEventType of None and is logged as an error wherever it is
    /// handled.
    /// </summary>
    private enum ModeType
    {
        None,
        Default,
        PVPReward,
        PVPRewardNoDragon,
        FirstLevelUp
    }

    #region Header Attribute

    [Header("Default")]
    public GameObject defaultContent;

    [Header("PVP Reward")]
    public GameObject pvpRewardContent;
    public ProListHelper pvpRewardCardsPLH;
    public ProImage dragonImage;

    [Header("PVP Reward No Dragon")]
    public GameObject pvpRewardNoDragonContent;
    public ProListHelper pvpRewardNoDragonCardsPLH;

    [Header("First Level Up")]
    public GameObject firstLevelUpContent;
    public ProListHelper firstLevelUpCardsPLH;

    #endregion

    private GUICommonFTUERewardPopupDataModel dataModel;

    /// <summary>
    /// Chosen in PrepareMode and read by UpdateView and the claim callbacks, so Prepare must run
    /// before Show.
    /// </summary>
    private ModeType modeType = ModeType.None;

    private ProList<GUICommonFTUERewardPopupCardPanel> pvpRewardCards;
    private ProList<GUICommonFTUERewardPopupCardPanel> pvpRewardNoDragonCards;
    private ProList<GUICommonFTUERewardPopupCardPanel> firstLevelUpCards;

    private Sprite rewardImage;
    private string rewardCount;

    /// <summary>
    /// Guarded by isInited, so the ProList wrappers are created once. LoadCardPanels relies on
    /// them, so Init has to run before Prepare.
    /// </summary>
    public override void Init(GUIViewModel parent)
    {
        if (isInited)
        {
            return;
        }

        isInited = true;

        pvpRewardCards = new ProList<GUICommonFTUERewardPopupCardPanel>(pvpRewardCardsPLH);
        pvpRewardNoDragonCards = new ProList<GUICommonFTUERewardPopupCardPanel>(pvpRewardNoDragonCardsPLH);
        firstLevelUpCards = new ProList<GUICommonFTUERewardPopupCardPanel>(firstLevelUpCardsPLH);
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        // This cast fails for any other data model type.
        this.dataModel = (GUICommonFTUERewardPopupDataModel)dataModel;

        PrepareMode();
    }

    public override void UpdateView()
    {
        switch (modeType)
        {
            case ModeType.None:
                Debug.LogError("ModeType is None!");
                break;
            case ModeType.Default:
                // Default mode always asks for the Gems sprite variant and shows the reward
                // chest's gemsMax as the count.
                RewardImage = GetBigSprite(dataModel.FtueEvent.InitData.iconName, RewardCategory.Gems);
                RewardCount = PersistentSingleton<InitDataManager>.instance.ChestsDict[dataModel.FtueEvent.InitData.chestReward].gemsMax.ToString();
                break;
            case ModeType.PVPReward:
                // Only the dragon mode sets the dragon image; every card mode also refreshes its
                // card panels.
                dragonImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("BabyDragon");
                foreach (GUICommonFTUERewardPopupCardPanel card in pvpRewardCards)
                {
                    card.UpdateView();
                }
                break;
            case ModeType.PVPRewardNoDragon:
                foreach (GUICommonFTUERewardPopupCardPanel card in pvpRewardNoDragonCards)
                {
                    card.UpdateView();
                }
                break;
            case ModeType.FirstLevelUp:
                foreach (GUICommonFTUERewardPopupCardPanel card in firstLevelUpCards)
                {
                    card.UpdateView();
                }
                break;
            default:
                Debug.LogError("Unknown ModeType: " + modeType);
                break;
        }
    }

    public override void Show()
    {
        base.Show();

        UpdateView();
    }

    /// <summary>
    /// The throbber polls doRemoveThrobber, which is captured by both callbacks. Each outcome sets
    /// it, hides the popup and, in PVPReward mode, opens the dragon rename popup. Failure also
    /// shows a red floating message.
    /// </summary>
    public void OnClaimClick()
    {
        var doRemoveThrobber = false;

        LoadingThrobber.instance.WaitFor(
            () => doRemoveThrobber
        );

        dataModel.FtueEvent.Finish(dataModel.WaitForMilestoneAchieveAtDb, () =>
        {
            doRemoveThrobber = true;
            Hide();

            if (modeType == ModeType.PVPReward && Singleton<GUIBuild>.instance != null)
            {
                Singleton<GUIBuild>.instance.changeDragonNamePopup.Show();
            }
        }, () =>
        {
            doRemoveThrobber = true;
            FloatingText.instance.Show("Reward claim fail", Color.red);
            Hide();

            if (modeType == ModeType.PVPReward && Singleton<GUIBuild>.instance != null)
            {
                Singleton<GUIBuild>.instance.changeDragonNamePopup.Show();
            }
        });
    }

    public override void Dispose()
    {
        base.Dispose();

        dataModel = null;
    }

    /// <summary>
    /// Builds sprite names per category. Card packs and tickets append "_Big". Chests use "Shop" +
    /// name + "_Big" from the GUIBuild asset list. Gold and gems lower-case the first letter, so
    /// "Gems" becomes "gems_Big" as a shop resource image.
    /// </summary>
    private Sprite GetBigSprite(string spriteName, RewardCategory rewardCategory)
    {
        switch (rewardCategory)
        {
            case RewardCategory.CardPack:
            case RewardCategory.Tickets:
                return PersistentSingleton<GUICommon>.instance.AssetList.GetSprite(spriteName + "_Big");
            case RewardCategory.Chest:
                return Singleton<GUIBuild>.instance.AssetList.GetSprite("Shop" + spriteName + "_Big");
            case RewardCategory.Gold:
            case RewardCategory.Gems:
                return PersistentSingleton<GUICommon>.instance.AssetList.GetSprite(spriteName[0].ToString().ToLower() + spriteName.Substring(1) + "_Big", AssetType.ShopResourceImage);
            default:
                Debug.LogError("Unknown RewardCategory: " + rewardCategory);
                return null;
        }
    }

    /// <summary>
    /// Maps the event type to a mode, then enables only that mode's content and loads its cards.
    /// </summary>
    private void PrepareMode()
    {
        switch (dataModel.FtueEvent.InitData.eventType)
        {
            case FTUEEventType.None:
                Debug.LogError("FTUEEventType is None!");
                modeType = ModeType.None;
                break;
            case FTUEEventType.PVPUnlockReward:
                var wasForcedDragonEvolve = ((FTUEEventPVPUnlockReward)dataModel.FtueEvent).WasForcedDragonEvolve;

                // When the event does not know whether the dragon was force-evolved, the player
                // pref is used, where any non-zero value means true.
                if (!wasForcedDragonEvolve.HasValue && PlayerPrefsManager.HasKey("wasForcedDragonEvolvePrefsKey"))
                {
                    wasForcedDragonEvolve = PlayerPrefsManager.GetInt("wasForcedDragonEvolvePrefsKey") == 0 ? false : true;
                }

                // The dragon variant is used only when the answer is known to be true; false or
                // still unknown both select the no-dragon variant.
                if (wasForcedDragonEvolve.HasValue && wasForcedDragonEvolve.Value)
                {
                    modeType = ModeType.PVPReward;
                }
                else
                {
                    modeType = ModeType.PVPRewardNoDragon;
                }
                break;
            case FTUEEventType.FirstLevelUp:
                modeType = ModeType.FirstLevelUp;
                break;
            default:
                modeType = ModeType.Default;
                break;
        }

        // All roots are disabled first so exactly one stays active, or none in None mode.
        defaultContent.SetActive(false);
        pvpRewardContent.SetActive(false);
        pvpRewardNoDragonContent.SetActive(false);
        firstLevelUpContent.SetActive(false);

        switch (modeType)
        {
            case ModeType.None:
                Debug.LogError("ModeType is None!");
                break;
            case ModeType.Default:
                defaultContent.SetActive(true);
                break;
            case ModeType.PVPReward:
                pvpRewardContent.SetActive(true);
                LoadCardPanels(pvpRewardCards);
                break;
            case ModeType.PVPRewardNoDragon:
                pvpRewardNoDragonContent.SetActive(true);
                LoadCardPanels(pvpRewardNoDragonCards);
                break;
            case ModeType.FirstLevelUp:
                firstLevelUpContent.SetActive(true);
                LoadCardPanels(firstLevelUpCards);
                break;
            default:
                Debug.LogError("Unknown ModeType: " + modeType);
                break;
        }
    }

    /// <summary>
    /// Recycles the panels from any earlier Prepare, then adds one panel per card weight of the
    /// event's reward chest, passing the card code name and the weight cast to int.
    /// </summary>
    private void LoadCardPanels(ProList<GUICommonFTUERewardPopupCardPanel> cardsList)
    {
        cardsList.RecycleAll();

        foreach (var cardWeight in PersistentSingleton<InitDataManager>.instance.ChestsDict[dataModel.FtueEvent.InitData.chestReward].cardWeights)
        {
            var cardPanel = cardsList.AddNew();
            cardPanel.Init(this);
            cardPanel.Prepare(new GUICommonFTUERewardPopupCardPanelDataModel(cardWeight.cardCodeName, (int)cardWeight.weight));
        }
    }

    /// <summary>
    /// Notifies bindings on every assignment, even when the sprite is unchanged.
    /// </summary>
    public Sprite RewardImage
    {
        get
        {
            return rewardImage;
        }
        set
        {
            rewardImage = value;
            NotifyProperty("RewardImage", RewardImage);
        }
    }

    /// <summary>
    /// Set from UpdateView as the chest's gemsMax text; notifies on every assignment.
    /// </summary>
    public string RewardCount
    {
        get
        {
            return rewardCount;
        }
        set
        {
            rewardCount = value;
            NotifyProperty("RewardCount", RewardCount);
        }
    }
}
