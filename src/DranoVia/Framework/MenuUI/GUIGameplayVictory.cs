/*
 * Shows the post-battle victory screen and fills it once the server's score arrives. ManagerEvent
 * subscribes to the campaign and PvP score events and clears both parameter objects. Show hides
 * both panels and starts WaitForScore, which polls until either parameter object is set and then
 * opens the PvP or campaign panel. OnCampaignScoreReceived compares the incoming campaign score
 * with the cached one, so the panel shows only what this run added, and it updates the cached
 * score and the user's star total. Both panel callbacks unsubscribe the events, and the PvP path
 * also leaves the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using UnityEngine;
using Core.InGameModels;

namespace DranoVia.Framework.MenuUI
{
  public class GUIGameplayVictory : GUIViewModel
  {
    /// <summary>
    /// Held so that a second Show can stop the previous wait before it starts a new one.
    /// </summary>
    private Coroutine waitForScoreCoroutine;

    private GUIGameplayVictoryCampaignParameters victoryCampaignParameters =
      new GUIGameplayVictoryCampaignParameters();

    private GUIGameplayVictoryPvpParameters victoryPvpParameters =
      new GUIGameplayVictoryPvpParameters();

    public GUIGameplayVictoryCampagin campaignPanel;
    public GUIGameplayVictoryPvp pvpPanel;

    public GUIGameplayVictoryCampaignParameters VictoryCampaignParameters
    {
      get { return victoryCampaignParameters; }
    }


    public void ManagerEvent(bool register)
    {
      // Unsubscribing first means repeated register calls never attach a handler twice, and
      // passing false just leaves both handlers detached.
      GlobalResponse.onPvpBattleScoreReceived -= OnPvpBattleScoreReceived;
      GlobalResponse.onCampaignScoreReceived -= OnCampaignScoreReceived;

      if (register)
      {
        GlobalResponse.onPvpBattleScoreReceived += OnPvpBattleScoreReceived;
        GlobalResponse.onCampaignScoreReceived += OnCampaignScoreReceived;

        // Clearing both makes IsSet false again, so WaitForScore waits for a score that arrives
        // after this registration instead of reusing the last battle's values.
        victoryPvpParameters.UnSet();
        victoryCampaignParameters.UnSet();
      }
    }

    public override void Show()
    {
      campaignPanel.Hide();
      pvpPanel.Hide();
      base.Show();

      // Stops an earlier wait so that two coroutines never open panels for the same screen.
      if (waitForScoreCoroutine != null)
        StopCoroutine(waitForScoreCoroutine);

      waitForScoreCoroutine = StartCoroutine(WaitForScore(
        DestroyableSingleton<GameplayManager>.instance.GameSetup.enemyMode == EnemyMode.PvP));
    }

    public override void Hide()
    {
      base.Hide();
      ManagerEvent(false);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      ManagerEvent(false);
    }

    private IEnumerator WaitForScore(bool isPvp)
    {
      float start = Time.time;
      WaitForSeconds w = new WaitForSeconds(0.1f);
      // Polls every 0.1 s, and whichever score event fires first ends the loop, even if it is not
      // the mode being shown.
      while (!victoryCampaignParameters.IsSet & !victoryPvpParameters.IsSet)
      {
        // After 5 s without a score, the loading throbber is shown and waits on the same
        // condition; the IsVisible check keeps it from being requested again on every tick.
        if (start + 5f < Time.time && !LoadingThrobber.instance.IsVisible)
        {
          LoadingThrobber.instance.WaitFor(
            () => victoryCampaignParameters.IsSet || victoryPvpParameters.IsSet, null);
        }

        yield return w;
      }

      if (isPvp)
      {
        // If only the campaign score arrived, the PvP panel still opens, with empty names and zero
        // stars and trophies.
        if (!victoryPvpParameters.IsSet)
          victoryPvpParameters.Set(string.Empty, string.Empty, 0, 0);
        pvpPanel.Init(
          DestroyableSingleton<GameplayManager>.instance.DefendSettings.GetUser().Chests,
          OnChestStealDone);
        pvpPanel.ShowWithParams(victoryPvpParameters);
      }
      else
      {
        waitForScoreCoroutine = null;
        // Without a score, the campaign panel opens with the defaults of Set: zero stars and stage
        // 0. Its Init then turns that into the no-loot state.
        if (!victoryCampaignParameters.IsSet)
          victoryCampaignParameters.Set();
        // The claim callback detaches the score handlers once the player leaves the panel.
        campaignPanel.Init(victoryCampaignParameters, delegate { ManagerEvent(false); });
        campaignPanel.Show();
      }

      waitForScoreCoroutine = null;
    }

    private void OnCampaignScoreReceived(CampaignScore campaignScore)
    {
      List<CampaignScore> existingCampaignScoreList = PersistentSingleton<BackendServices>.instance.CampaignScores;
      int currentCampaignStage = 0;
      CampaignInitData campaignData = null;
      // Linear search for the settings entry whose levelCodeName matches the score;
      // currentCampaignStage keeps that entry's index.
      for (int i = 0; i < PersistentSingleton<InitDataManager>.instance.CampaignSettings.Count; i++)
      {
        if (PersistentSingleton<InitDataManager>.instance.CampaignSettings[i].levelCodeName ==
            campaignScore.campaignId)
        {
          currentCampaignStage = i;
          campaignData = PersistentSingleton<InitDataManager>.instance.CampaignSettings[i];
          break;
        }
      }

      // Even with no cached list, the screen still gets default parameters, so the wait loop can
      // finish.
      if (existingCampaignScoreList == null)
      {
        Debug.LogError("CampaignScores NULL");
        victoryCampaignParameters.Set();
        PersistentSingleton<BackendServices>.instance.CacheCampaignScores(null);
      }
      else
      {
        var index =
          existingCampaignScoreList.Find(x => x.campaignId.Equals(campaignScore.campaignId));
        // A cached score for this campaign exists, so the panel shows only the difference. For
        // example, a cached 50 gold and 1 star against a new 120 gold and 3 stars shows 70 gold,
        // and CampaignStars grows by 2.
        if (index != null)
        {
          List<ChestParameters.CardsToDisplayInfo> cardsReward =
            new List<ChestParameters.CardsToDisplayInfo>();
          // Only cards missing from the cached score are considered. A card is then left out when
          // some cardsToEarn entry equals it and that entry's cardsToEarnCounts value is zero or
          // less.
          List<string> newCards = campaignScore.earnedCards.Except(index.earnedCards).ToList();
          for (int i = 0; i < newCards.Count; i++)
          {
            bool isMaxCardCountExceeded = false;

            for (int j = 0; j < campaignData.cardsToEarn.Count; j++)
            {
              if (campaignData.cardsToEarn[j] != newCards[i] ||
                  campaignData.cardsToEarnCounts[j] > 0)
                continue;

              isMaxCardCountExceeded = true;
              break;
            }

            if (isMaxCardCountExceeded)
              continue;

            cardsReward.Add(new ChestParameters.CardsToDisplayInfo(newCards[i], 1));
          }

          victoryCampaignParameters.Set(campaignScore.stars,
            cardsReward,
            campaignScore.earnedGold - index.earnedGold,
            campaignScore.earnedExp - index.earnedExp,
            0,
            campaignScore.CampaignStage);
          // The cached entry is overwritten only when the star count improves. A replay with equal
          // or fewer stars keeps the old gold, exp and cards as the baseline for the next
          // comparison.
          if (campaignScore.stars > index.stars)
          {
            int s = campaignScore.stars - index.stars;
            if (s > 0)
            {
              User.LocalUser.CampaignStars += s;
            }
            
            index.earnedExp = campaignScore.earnedExp;
            index.earnedGold = campaignScore.earnedGold;
            index.earnedCards = campaignScore.earnedCards;
            index.stars = campaignScore.stars;
          }
        }
        else
        {
          // First completion of this campaign: every earned card goes through the same count
          // filter, and amounts are shown in full. The score is then appended to the cached list,
          // and all its stars are added to the user.
          List<ChestParameters.CardsToDisplayInfo> cardsReward =
            new List<ChestParameters.CardsToDisplayInfo>();
          for (int i = 0; i < campaignScore.earnedCards.Count; i++)
          {
            bool isMaxCardCountExceeded = false;

            for (int j = 0; j < campaignData.cardsToEarn.Count; j++)
            {
              if (campaignData.cardsToEarn[j] != campaignScore.earnedCards[i] ||
                  campaignData.cardsToEarnCounts[j] > 0)
                continue;

              isMaxCardCountExceeded = true;
              break;
            }

            if (isMaxCardCountExceeded)
              continue;

            cardsReward.Add(new ChestParameters.CardsToDisplayInfo(campaignScore.earnedCards[i], 1));
          }

          victoryCampaignParameters.Set(campaignScore.stars, cardsReward, campaignScore.earnedGold,
            campaignScore.earnedExp, 0, campaignScore.CampaignStage);
          existingCampaignScoreList.Add(campaignScore);
          User.LocalUser.CampaignStars += campaignScore.stars;
        }
      }

      // Runs on every path, after the amounts are set, to attach campaign chest data for the
      // defending player's name.
      victoryCampaignParameters.Set(UserChestBaseView.GetCampaignChestInitData(DestroyableSingleton<GameplayManager>
        .instance.DefendSettings.playerName));
    }

    private void OnPvpBattleScoreReceived(PvpBattleScore score)
    {
      Debug.Log("OnPvpBattleScoreReceived");
      // Names come from the local and enemy players; stars and trophies come from the server
      // score.
      victoryPvpParameters.Set(Player.LocalPlayer.PlayerName, Player.EnemyPlayer.PlayerName,
        score.stars, score.trophies);
    }

    /// <summary>
    /// Detaching here stops a disabled screen from receiving score events.
    /// </summary>
    private void OnDisable()
    {
      ManagerEvent(false);
    }

    /// <summary>
    /// Called by the PvP panel when the chest steal finishes. The exit type is set to Build before
    /// Exit is called.
    /// </summary>
    private void OnChestStealDone(int selectedIndex)
    {
      pvpPanel.Hide();

      ManagerEvent(false);

      GUIGameplay.ExitScene.exitType = GUIGameplay.ExitScene.ExitType.Build;
      Singleton<GUIGameplay>.instance.bossSpotlight.gameObject.SetActive(false);
      GUIGameplay.ExitScene.Exit();
    }
  }
}
