/*
 * Rewards popup that turns the reward entries of a GUIBuildRewardsDataModel into a list of sprite
 * strings for the bound UI, and sets the title and subtitle. Each reward entry becomes a medal
 * sprite, one sprite string per premium, soft or energy amount, and a new-line marker. Dispose
 * clears the list so the next Prepare starts empty; the play button notifies GUIBuild and hides
 * the window.
 */
using Core;
using Core.Enums;
using Core.InitData;
using UIPro;
using UnityEngine;

using System.Collections.Generic;


public class GUIBuildRewardsWindow : GUIBasePopupWindow
{
    public RectTransform spinRouletteOffset;

    [Header("Multischot chest section")]
    public RectTransform multiSchotPanelRoot;

    //LEVEL COMPLETE
    private List<string> levelCompleteSoonerImages = new List<string>();

    private string title;
    private string subtitle;
    private bool hasPlayerLieen;
    private RouletteState state;
    private bool started;
    /// <summary>
    /// Write-only property: setting it only raises NotifyProperty with the given list and stores
    /// nothing.
    /// </summary>
    private List<string> LevelCompleteSoonerImages { set { NotifyProperty("LevelCompleteSoonerImages", value); } }

    private void Awake()
    {
        Debug.Log("GUIBuildRewardsWindow:Awake");
    }
    
    public override void Init(GUIViewModel parent)
    {
        if (isInited)
            return;

        isInited = true;
    }

    public override void Show()
    {
        base.Show();

        // The roulette state is reset to Waiting on every Show.
        state = RouletteState.Waiting;

        Debug.Log("GUIBuildRewardsWindow:Show");

        Debug.Log("GUIBuildRewardsWindow:Show:1");
    }

    public override void UpdateView()
    {
        Debug.Log("GUIBuildRewardsWindow:UpdateView");
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        Debug.Log("GUIBuildRewardsWindow:Prepare");
        base.Prepare(dataModel);
        Debug.Log("GUIBuildRewardsWindow:Prepare:2");

        GUIBuildRewardsDataModel data = dataModel as GUIBuildRewardsDataModel;

        int index = 0;
        // Entries are appended to the existing list, so it grows with each Prepare until Dispose
        // clears it.
        foreach (var reward in data.rewardsData)
        {
            levelCompleteSoonerImages.Add(TMProSprites.SprintelBuilder("groboldov_riffic_eu_ru_rewards_medal", ""));
            foreach (var rewardType in reward.rewards)
            {

                // Reward types other than these three add nothing to the line.
                switch (rewardType.Key)
                {
                    case ScoreRewardType.PremiumCurrency:
                        levelCompleteSoonerImages.Add(TMProSprites.SprintelBuilder("gems_currency_icon_1", "x" + rewardType.Value.ToString()));
                        break;
                    case ScoreRewardType.SoftCurrency:
                        levelCompleteSoonerImages.Add(TMProSprites.SprintelBuilder("gold_currency_icon_1", "x" + rewardType.Value.ToString()));
                        break;
                    case ScoreRewardType.Energy:
                        levelCompleteSoonerImages.Add(TMProSprites.SprintelBuilder("energy_currency_icon_1", "x" + rewardType.Value.ToString()));
                        break;
                }
            }

            levelCompleteSoonerImages.Add(TMProSprites.newLineMarker);

            index++;
        }

        // The same list instance is handed to the bindings.
        LevelCompleteSoonerImages = levelCompleteSoonerImages;

        Title = data.header;
        Subtitle = data.subtitle;
        hasPlayerLieen = data.hasPlayerLieen;
    }

    public override void Dispose()
    {
        base.Dispose();
        levelCompleteSoonerImages.Clear();
        started = false;
    }

    public string Title
    {
        get { return title; }
        set
        {
            title = value;
            NotifyProperty("Title", Title);
        }
    }
    
    public string Subtitle
    {
        get { return subtitle; }
        set
        {
            subtitle = value;
            NotifyProperty("Subtitle", Subtitle);
        }
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override void OnShown()
    {
        base.OnShown();
    }

	/// <summary>
	/// GUIBuild is notified before the window hides.
	/// </summary>
	public void OnPlayOnClicked()
	{
		Singleton<GUIBuild>.instance.NotifyPlayButtonClicked();
		Hide();
}
}
