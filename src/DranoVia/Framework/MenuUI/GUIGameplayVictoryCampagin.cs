/*
 * Runs the campaign victory panel: crowns earned, the chest reward and a list of claimed cards.
 * Init has to come before Show, because it stores the parameters, picks the claim or no-loot
 * state, and sets the crown count that Show's animation and card list read. When nothing new was
 * earned, the card list is rebuilt from the stored campaign score instead. OnClaimButtonClick
 * hides the panel and runs the callback from Init. It then either opens the chest hall, which
 * exits the scene when done, or exits at once.
 */
using System;
using Core;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using ZenleRix;
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using Core.InGameModels;

namespace DranoVia.Framework.MenuUI
{
  public class GUIGameplayVictoryCampagin : GUIViewModel
  {
    private static Color darkGrey = new Color(41 / 255f, 41 / 255f, 41 / 255f, 1);

    [SerializeField] private ProImage chestUiImage;

    [Header("Chest Image Render Setting")]
    public RenderTexture chestRenderTexture;

    /// <summary>
    /// Bound card list, cleared in Init and filled by InitClaimedCards during Show.
    /// </summary>
    public ObservableCollection<GUIGameplayVictoryCard> cardsClaimed =
      new ObservableCollection<GUIGameplayVictoryCard>();

    public GameObject[] crownsFull;
    public GameObject[] crownsEmpty;

    private Animator animator;

    private GUIGameplayVictoryCampaignParameters chestParameters =
      new GUIGameplayVictoryCampaignParameters();

    private UserChestBaseView chestBaseView;
    /// <summary>
    /// Stays -1 until Init copies the star count; at -1 every crown slot shows as empty.
    /// </summary>
    private int crownsGained = -1;

    private Action onChestClaimCallback = null;
    private string buttonText;

    private string noLootText;
    /// <summary>
    /// Filled in Init from the OTHER_NO_LOOT localization key.
    /// </summary>
    private string noLootProperText = string.Empty;

    public string ButtonText
    {
      get { return buttonText; }
      private set
      {
        buttonText = value;
        NotifyProperty("ButtonText", ButtonText);
      }
    }

    public string NoLootText
    {
      get { return noLootText; }
      // An empty value means loot exists, so the button reads CLAIM and the chest image keeps its
      // colour. Any text switches the button to RETURN and the chest to full grayscale.
      private set
      {
        noLootText = value;
        ButtonText = value.IsEmptyOrNull() ? "CLAIM" : "RETURN";
        chestUiImage.material.SetFloat("_GrayscaleProgress", value.IsEmptyOrNull() ? 0 : 1);
        NotifyProperty("HideNoLootText", noLootText);
      }
    }

    private bool isPlayersInfoVisible;

    public bool IsPlayersInfoVisible
    {
      get { return isPlayersInfoVisible; }
      private set
      {
        isPlayersInfoVisible = value;
        NotifyProperty("IsPlayerInfoVisible", IsPlayersInfoVisible);
      }
    }

    public void Init(GUIGameplayVictoryCampaignParameters parameters,
      Action onChestClaimCallback)
    {
      chestParameters = parameters;
      this.onChestClaimCallback = onChestClaimCallback;

      noLootProperText = LocalizationService.Instance.Get("OTHER_NO_LOOT");
      // Halts anything still running from a previous showing before the new state is set.
      StopAllCoroutines();

      // Loot is checked before the chest data is added, so the decision rests on cards and amounts
      // only.
      NoLootText = parameters.IsAnyLootAvailable() ? string.Empty : noLootProperText;

      parameters.Set(
        UserChestBaseView.GetCampaignChestInitData(DestroyableSingleton<GameplayManager>.instance.DefendSettings
          .playerName));

      DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Initialize(parameters);

      crownsGained = parameters.Stars;

      cardsClaimed.Clear();
    }

    public void OnClaimButtonClick()
    {
      Hide();
      PersistentSingleton<GUICommon>.instance.RevertChestToVictoryScreenTexture();
      onChestClaimCallback?.Invoke();

      GUIGameplay.ExitScene.exitType = GUIGameplay.ExitScene.ExitType.Build;
      Singleton<GUIGameplay>.instance.bossSpotlight.gameObject.SetActive(false);

      // The chest hall opens only when the chest group's current parameters hold cards. In that
      // case the chest goes back to Idle, the fog of war is hidden, the background is turned on,
      // and the HUD switches to the chest view with its buttons disabled. Exit runs when the chest
      // sequence ends; otherwise the scene exits immediately.
      if (DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.CurrentParameters.TotalCardAmount > 0)
      {
        if (chestBaseView.FakeCampainChestView)
        {
          chestBaseView.FakeCampainChestView.Skin.animator.Play("Idle");
        }

        Singleton<GUIGameplay>.instance.fogOfWar.SetActive(false);
        DestroyableSingleton<ChestAndHeroHall>.instance.backgroundEnvironment.SetActive(true);
        DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Show(GUIGameplay.ExitScene.Exit);
        DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.chest.TryAttachNumber();
        PlayerHUD.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Chest);
        PlayerHUD.instance.Show();
        PlayerHUD.instance.AreButtonsEnabled = false;
      }
      else
      {
        GUIGameplay.ExitScene.Exit();
      }
    }

    public override void Show()
    {
      base.Show();
      
      // The show animation starts with CrownsCount set to crownsGained, so Init must already have
      // copied the stars.
      Singleton<GUIGameplay>.instance.HUD.Hide();
      StartShowAnim();

      // chestBaseView is read here and used again in OnClaimButtonClick, so Show has to run before
      // a claim. The fake chest plays Shake until the claim sets it back to Idle.
      chestBaseView = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView;

      if (chestBaseView.FakeCampainChestView)
        chestBaseView.FakeCampainChestView.Skin.animator.Play("Shake");

      InitClaimedCards();
    }

    public void OnShieldShow()
    {
      DestroyableSingleton<CameraController>.instance.FadeInLookAtBase(() =>
      {
        Player.LocalPlayer.gameObject.SetActive(false);
      });
    }

    public void OnShowTrophies()
    {
      UpdateCrownsVisibility(3);
    }

    public void OnShowCrown2Empty()
    {
      UpdateCrownsVisibility(1);
    }

    public void OnShowCrown3Empty()
    {
      UpdateCrownsVisibility(2);
    }

    private void StartShowAnim()
    {
      Animator.SetInteger("CrownsCount", crownsGained);
      Animator.Play("Show");
    }

    /// <summary>
    /// For the first crownsNumber slots, a crown is full when its index is below crownsGained. With
    /// 2 crowns gained and crownsNumber 3, slots 0 and 1 are full and slot 2 is empty.
    /// OnShowCrown2Empty and OnShowCrown3Empty update only the first one or two slots.
    /// </summary>
    private void UpdateCrownsVisibility(int crownsNumber = 3)
    {
      for (int i = 0; i < crownsNumber; i++)
      {
        var visibility = i < crownsGained;
        crownsFull[i].SetActive(visibility);
        crownsEmpty[i].SetActive(!visibility);
      }
    }

    private void InitClaimedCards()
    {
      // Only a run with no new loot fills the list, using the stored score at the index given by
      // chestParameters.Stage.
      if (!chestParameters.IsAnyLootAvailable())
      {
        CampaignScore campaignScore =
          PersistentSingleton<BackendServices>.instance.CampaignScores[chestParameters.Stage];
        CampaignInitData campaignData = null;
        for (int i = 0; i < PersistentSingleton<InitDataManager>.instance.CampaignSettings.Count; i++)
        {
          if (PersistentSingleton<InitDataManager>.instance.CampaignSettings[i].levelCodeName ==
              campaignScore.campaignId)
          {
            campaignData = PersistentSingleton<InitDataManager>.instance.CampaignSettings[i];
            break;
          }
        }

        // Gold, gems and exp each get a card when positive, in that order. These are followed by
        // one card per earned card id that passes the same filter as the victory screen: an id is
        // skipped when a cardsToEarn entry matches it and its count is zero or less.
        GUIGameplayVictoryCard card = new GUIGameplayVictoryCard();
        if (campaignScore.earnedGold > 0)
        {
          cardsClaimed.Add(card);
          card.Initialize(GameCard.GoldGameCard, campaignScore.earnedGold, true, true);
        }

        if (campaignScore.earnedGems > 0)
        {
          card = new GUIGameplayVictoryCard();
          cardsClaimed.Add(card);
          card.Initialize(GameCard.GemsGameCard, campaignScore.earnedGems, true, true);
        }

        if (campaignScore.earnedExp > 0)
        {
          card = new GUIGameplayVictoryCard();
          cardsClaimed.Add(card);
          card.Initialize(GameCard.ExpGameCard, campaignScore.earnedExp, true, true);
        }

        foreach (string item in campaignScore.earnedCards)
        {
          bool isMaxCardCountExceeded = false;

          for (int i = 0; i < campaignData.cardsToEarn.Count; i++)
          {
            if (campaignData.cardsToEarn[i] != item ||
                campaignData.cardsToEarnCounts[i] > 0)
              continue;

            isMaxCardCountExceeded = true;
            break;
          }

          if (isMaxCardCountExceeded)
            continue;

          card = new GUIGameplayVictoryCard();
          cardsClaimed.Add(card);
          GameCard gameCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(item);
          card.Initialize(gameCard, 1, true, false);
        }
      }
    }

    private void StarHitInAnimationSound()
    {
      PersistentSingleton<GlobalAudioContainer>.instance.PlayStarGain();
    }
  }
}
