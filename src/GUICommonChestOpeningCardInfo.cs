/*
 * Shows the info panel for one card revealed while a chest opens: its name, rarity, description
 * and an animated card experience bar. Prepare must come before UpdateView, because PrepareCards
 * reads the card's state before and after the chest from LinkedCardsCache and picks Normal,
 * NewCard or AutoEvolve. UpdateView fills the labels, starts the fade-in and starts the bar,
 * player-experience and evolve coroutines for that state. Those coroutines poll currentWindowState
 * and start only once the fade-in sets Shown. OnCardHide fades the panel out, then stops the bar
 * and resets the evolve preview.
 */
using System;
using System.Collections;
using System.Linq;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUICommonChestOpeningCardInfo : GUIViewModel 
{
    [Header("Main content")]
    public GameObject contentGameObject = null;
    public TextMeshProUGUI cardNameLabel = null;
    public TextMeshProUGUI cardRarityLabel = null;
    public TextMeshProUGUI cardDescriptionLabel = null;
    public GUICardBaseExpProgressBar expProgressBar = null;
    public CanvasRendererGroup canvasRendererGroup = null;
    public TextMeshProUGUI evolveLabel = null;
    public RectTransform playerExpNewCardAnimStartPosition = null;
    public RectTransform playerExpAutoEvolveAnimStartPosition = null;
    public GUIRPS rps;

    [Header("CardFromCollection")]
    public Animator cardFromCollectionAnimator;
    public GUICardBase cardBase = null;
    public EvolveEffectController cardEEC = null;
    public GameObject cardEvolveText = null;

    /// <summary>
    /// These names are turned into strings for Animator.Play and IsName, so each must match an
    /// animator state name.
    /// </summary>
    private enum CardFromCollectionAnimations
    {
        Hide,
        HideIdle,
        Show,
        ShowIdle
    }
    /// <summary>
    /// Set by PrepareCards. None lasts only between the reset in Prepare and that call, so the
    /// switch in UpdateCardExpInfo has no None case.
    /// </summary>
    private enum InfoState
    {
        None,
        Normal,
        NewCard,
        AutoEvolve
    }
    /// <summary>
    /// Changed only by the show and hide coroutines. The bar, evolve and player-experience
    /// coroutines wait for Shown.
    /// </summary>
    private enum WindowState
    {
        Hidden,
        Showing,
        Shown,
        Hiding
    }

    private GUICommonChestOpeningCardInfoDataModel dataModel = null;
    public GUICommonChestOpeningCardInfoDataModel DataModel => dataModel;
   
    /// <summary>
    /// Both come from the same cache entry at the target rarity. The false argument marks fromCard,
    /// whose Exp is where the bar starts and which picks the state.
    /// </summary>
    private LinkedCardSimplified fromCard;
    private LinkedCardSimplified toCard;
    private string toCardBaseCodeName;
    private Rarity toCardRarity;
    /// <summary>
    /// Stays zero in the Normal state, and then no HUD reward animation is created.
    /// </summary>
    private int playerExpReward;
    private bool isRPSAvailable;
    
    #region Coroutines
    /// <summary>
    /// Kept as IEnumerator references so StopCoroutines can stop a running show or hide before the
    /// other starts.
    /// </summary>
    private IEnumerator showInfoCoroutine = null;
    private IEnumerator hideInfoCoroutine = null;
    #endregion

    private Coroutine cardExpProgressAnimation;
    private Coroutine autoEvolveCardAnimation;
    private Coroutine playerExpAnimation;

    /// <summary>
    /// Created only when playerExpReward is positive, which is why PlayerExpAnimation and
    /// HideCardInfoAnimation use null checks on it.
    /// </summary>
    private PlayerHUD.RGRAnimation rgrAnimation;
    
    private WindowState currentWindowState = WindowState.Hidden;
    private InfoState currentInfoState = InfoState.None;

    #region CustomFields
    /// <summary>
    /// Durations in seconds for the fade-in, the fade-out and the experience bar fill.
    /// </summary>
    private const float showInfoAnimationTime = 0.35f;
    private const float hideInfoAnimationTime = 0.40f;
    private const float animateCardExpProgressTime = 1.5f;
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Content stays inactive until ShowCardInfoAnimation turns it on.
        contentGameObject.SetActive(false);
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        
        // The cast throws if a different data model type is passed.
        this.dataModel = (GUICommonChestOpeningCardInfoDataModel)dataModel;
        // Reset so that PrepareCards always chooses the state anew for this card.
        currentInfoState = InfoState.None;

        PrepareCards();
    }

    public override void UpdateView()
    {
        base.UpdateView();

        cardNameLabel.text = LocalizationService.Instance.Get(Card.AnyToLocalizationKey(toCard.GameCard.PackageName));
        cardRarityLabel.text = toCardRarity.ToString();
        // A new Material is made from the rarity material on each UpdateView and assigned only to
        // this label's font.
        cardRarityLabel.fontMaterial = new Material(GUIManager.GetRarityMaterial(toCardRarity));
        cardRarityLabel.SetMaterialDirty();
        cardDescriptionLabel.
            text = toCard.GameCard.GetStatistic(Core.Enums.CardStatisticType.Description).GetValue<string>();
        
        // StartCoroutine runs the show coroutine up to its first yield, so the state is already
        // Showing when UpdateCardExpInfo starts its waiting coroutines.
        TryShowCardInfo();
        UpdateCardExpInfo();

        dataModel.CardSlot.newCardIndicator.SetActive(currentInfoState == InfoState.NewCard);
    }

    public void OnCardHide()
    {
        TryHideCardInfo();
        // The bar coroutine is stopped only after the fade-out ends, so the gain sound is stopped
        // here at once.
        PersistentSingleton<GlobalAudioContainer>.instance.StopCardExpGain();
    }

    private void PrepareCards()
    {
        toCardBaseCodeName = Card.CardToBaseCodeName(dataModel.CardCodeName);
        // The target rarity is parsed from the last element of the card's simple code name.
        toCardRarity = Card.CardToSimpleCodeName(dataModel.CardCodeName).Last().ToRarity();
        toCard = LinkedCardsCache.GetFromLastUpdateCache(toCardBaseCodeName).GetChangelogSum(toCardRarity);
        fromCard = LinkedCardsCache.GetFromLastUpdateCache(toCardBaseCodeName).GetChangelogSum(toCardRarity, false);
        playerExpReward = 0;

        // Exp under 0.1 in either sign means no earlier copy, so it is a NewCard. For example,
        // fromCard.Exp 50 with a higher toCard rarity gives AutoEvolve, and the same Exp with
        // equal rarity gives Normal.
        if (Math.Abs(fromCard.Exp) < 0.1)
        {
            currentInfoState = InfoState.NewCard;
            // A new card's reward is counted from Common, with no earlier copy.
            playerExpReward = RarityExtension.CalculatePlayerExpReward(Rarity.Common, true,
                toCard.GameCard.rarity, true);
        }
        else if (fromCard.Exp > 0 && toCard.GameCard.rarity > fromCard.GameCard.rarity)
        {
            currentInfoState = InfoState.AutoEvolve;
            playerExpReward = RarityExtension.CalculatePlayerExpReward(fromCard.GameCard.rarity, false,
                toCard.GameCard.rarity, true);
        }
        else currentInfoState = InfoState.Normal;

        if (playerExpReward > 0)
        {
            // The reward starts at the anchor for its state. The plain RectTransform position is
            // used for any other state.
            PlayerHUD.GlobalResponseAnimDetails animDetails = new PlayerHUD.GlobalResponseAnimDetails(
                Core.Enums.GlobalResponseType.UserExp,
                new HUDBarsAnimate.AnimDetails()
                {
                    newAnimStartPos = currentInfoState == InfoState.NewCard
                        ? playerExpNewCardAnimStartPosition.position
                        : currentInfoState == InfoState.AutoEvolve
                            ? playerExpAutoEvolveAnimStartPosition.position
                            : RectTransform.position
                });
            // The first pending global response of the fake player-exp request type is handed to
            // the HUD. The returned animation is played by PlayerExpAnimation and finished on
            // hide.
            rgrAnimation = SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(
                PersistentSingleton<RequestsAndGlobalResponsesManager>.
                    instance.GetFirstRGROfRequestType(Core.Enums.RequestType.FakePlayerExpOnly),
                new System.Collections.Generic.List<PlayerHUD.GlobalResponseAnimDetails>() {animDetails});
        }

        // The faction indicator is set and later shown only for cards that have entity data and
        // are not buildings.
        isRPSAvailable = (toCard.GameCard.EntityInitData != null) && (toCard.GameCard.category != Core.Enums.CardCategory.Building);
        if (isRPSAvailable)
        {
            rps.SetFaction(toCard.GameCard.EntityInitData.fraction);
        }
    }

    private void UpdateCardExpInfo()
    {
        // Clear any evolve label and preview left from an earlier card before the branch for this
        // state runs.
        evolveLabel.gameObject.SetActive(false);
        AutoEvolveCardAnimationToHide(true);

        switch (currentInfoState)
        {
            case InfoState.Normal:
            {
                // If the current rarity is below the last Rarity enum index, the bar runs to the
                // next rarity's xpEvolveCost. For example, with five rarities, index 4 shows a
                // full bar with the MAX text instead.
                if ((int) fromCard.GameCard.rarity < System.Enum.GetNames(typeof(Rarity)).Length - 1)
                {
                    int animMax = PersistentSingleton<InitDataManager>
                            .instance.XpCardCosts[(int) fromCard.GameCard.rarity + 1].xpEvolveCost;
                    // Stop any running fill first so that two coroutines never write to the bar.
                    this.StopCoroutineAndClear(ref cardExpProgressAnimation);
                    cardExpProgressAnimation =
                        StartCoroutine(UpdateCardExpInfoAnimation((float) fromCard.Exp, (float) toCard.Exp, animMax));
                }
                else
                {
                    expProgressBar.SetProgressProgress(1f);
                    expProgressBar.SetProgressText(LocalizationService.Instance.Get("OTHER_MAX").ToUpper());
                }

                break;
            }
            case InfoState.NewCard:
            {
                if ((int) toCard.GameCard.rarity < System.Enum.GetNames(typeof(Rarity)).Length - 1)
                {
                    int animMax = PersistentSingleton<InitDataManager>
                            .instance.XpCardCosts[(int) toCard.GameCard.rarity + 1].xpEvolveCost;
                    this.StopCoroutineAndClear(ref cardExpProgressAnimation);
                    // A new card fills from 0 rather than from fromCard.Exp.
                    cardExpProgressAnimation =
                        StartCoroutine(UpdateCardExpInfoAnimation(0, (float) toCard.Exp, animMax));
                    
                    this.StopCoroutineAndClear(ref playerExpAnimation);
                    // The reward flight starts only in this branch; at top rarity the bar is set
                    // full and no reward animation plays.
                    playerExpAnimation = StartCoroutine(PlayerExpAnimation());
                }
                else
                {
                    expProgressBar.SetProgressProgress(1f);
                    expProgressBar.SetProgressText(LocalizationService.Instance.Get("OTHER_MAX").ToUpper());
                }

                break;
            }
            case InfoState.AutoEvolve:
            {
                if ((int) toCard.GameCard.rarity < System.Enum.GetNames(typeof(Rarity)).Length - 1)
                {
                    // The bar is measured against the evolved rarity's next cost, but it still
                    // starts from the pre-evolve Exp.
                    int animMax = PersistentSingleton<InitDataManager>
                            .instance.XpCardCosts[(int) toCard.GameCard.rarity + 1].xpEvolveCost;
                    this.StopCoroutineAndClear(ref cardExpProgressAnimation);
                    cardExpProgressAnimation =
                        StartCoroutine(UpdateCardExpInfoAnimation((float) fromCard.Exp, (float) toCard.Exp, animMax));
                    
                    this.StopCoroutineAndClear(ref playerExpAnimation);
                    playerExpAnimation = StartCoroutine(PlayerExpAnimation());
                }
                else
                {
                    expProgressBar.SetProgressProgress(1f);
                    expProgressBar.SetProgressText(LocalizationService.Instance.Get("OTHER_MAX").ToUpper());
                }
                
                // The preview shows the pre-evolve card until the flash callback in
                // AutoEvolveCardAnimation swaps in the evolved one.
                UpdateCardBase(fromCard.GameCard);
                this.StopCoroutineAndClear(ref autoEvolveCardAnimation);
                autoEvolveCardAnimation = StartCoroutine(AutoEvolveCardAnimation());

                break;
            }
        }
    }

    /// <summary>
    /// Makes the evolve sound play at most once per bar run.
    /// </summary>
    private bool evolveCardSoundPlayed = false;
    
    /// <summary>
    /// Draws the start value at once, waits for Shown, then lerps over 1.5 s. For example, from 20
    /// to 80 the bar reads 50 after 0.75 s. Lerp clamps its t, so the last frames hold at the end
    /// value, and the final set after the loop makes it exact.
    /// </summary>
    private IEnumerator UpdateCardExpInfoAnimation(float from, float to, float max)
    {
        float currentExp = from;
        // If the bar already starts at max, the sound is marked as played, so it sounds only when
        // the bar crosses max during the fill.
        evolveCardSoundPlayed = currentExp >= max;
        
        UpdateCardExpProgressBar(currentExp, max);
        
        while (currentWindowState != WindowState.Shown)
        {
            yield return null;
        }

        float startTime = Time.time;
        PersistentSingleton<GlobalAudioContainer>.instance.PlayCardExpGain();

        do
        {
            currentExp = Mathf.Lerp(from, to, (Time.time - startTime) / animateCardExpProgressTime);
            UpdateCardExpProgressBar(currentExp, max);
            yield return null;
        } while (Time.time <= startTime + animateCardExpProgressTime);
        
        PersistentSingleton<GlobalAudioContainer>.instance.StopCardExpGain();

        currentExp = to;
        UpdateCardExpProgressBar(currentExp, max);
    }

    private void UpdateCardExpProgressBar(float currentExp, float max)
    {
        // The ratio can go above 1 when the experience is more than the cost.
        expProgressBar.SetProgressProgress(currentExp / max);
        expProgressBar.SetProgressText($"{GameMath.ExperienceDisplayed(currentExp)}/{GameMath.ExperienceDisplayed(max)}");

        // The check uses the displayed values, so the evolve label appears just when the text
        // reads max/max or more.
        bool state = (float) GameMath.ExperienceDisplayed(currentExp) / GameMath.ExperienceDisplayed(max) >= 1f;
        if (state != evolveLabel.gameObject.activeSelf)
        {
            evolveLabel.gameObject.SetActive(state);
        }
        if (state && !evolveCardSoundPlayed)
        {
            evolveCardSoundPlayed = true;
            PersistentSingleton<GlobalAudioContainer>.instance.PlayCardEvolve();
        }
    }

    /// <summary>
    /// Waits for Shown, plays Show and waits for ShowIdle, pauses 0.5 s, then flashes. The flash
    /// callback swaps the preview to the evolved card, and the evolve text appears 1 s later.
    /// </summary>
    private IEnumerator AutoEvolveCardAnimation()
    {
        while (currentWindowState != WindowState.Shown)
        {
            yield return null;
        }
        
        cardFromCollectionAnimator.Play(CardFromCollectionAnimations.Show.ToString());
        while (!cardFromCollectionAnimator
            .GetCurrentAnimatorStateInfo(0).IsName(CardFromCollectionAnimations.ShowIdle.ToString()))
        {
            yield return null;
        }
        
        yield return new WaitForSeconds(0.5f);;

        bool canProgress = false;
        cardEEC.PlayFlash(() =>
        {
            cardEEC.EmitParticles(fromCard.GameCard.category);
            UpdateCardBase(toCard.GameCard);
            canProgress = true;
        });

        // Waits for the flash callback, which is the signal that the card was swapped.
        while (!canProgress)
        {
            yield return null;
        }
        
        yield return new WaitForSeconds(1f);
        
        cardEvolveText.SetActive(true);
    }

    /// <summary>
    /// With isHideIdle true the preview jumps to HideIdle and the flash, effect state and particles
    /// are reset. With false, only the Hide transition plays.
    /// </summary>
    private void AutoEvolveCardAnimationToHide(bool isHideIdle = false)
    {
        this.StopCoroutineAndClear(ref autoEvolveCardAnimation);
        cardFromCollectionAnimator.Play(isHideIdle
            ? CardFromCollectionAnimations.HideIdle.ToString()
            : CardFromCollectionAnimations.Hide.ToString());
        if (isHideIdle)
        {
            cardEEC.StopFlash(false);
            cardEEC.Reset();
            cardEEC.StopParticles();
        }
        
        cardEvolveText.SetActive(false);
    }

    private void UpdateCardBase(GameCard gameCard)
    {
        cardBase.UpdateWithGameCard(gameCard, false, true);
        cardBase.SetManaVisiblity(true);
        cardBase.SetExpProgressVisibility(false);
        cardBase.SetNameVisibility(false);
    }
    
    /// <summary>
    /// Waits for Shown and for at least one frame. In AutoEvolve it also waits for the preview to
    /// reach ShowIdle, so the reward flies only after the preview appears.
    /// </summary>
    private IEnumerator PlayerExpAnimation()
    {
        bool wasMinimumOneFrameWait = false;
        while (currentWindowState != WindowState.Shown)
        {
            yield return null;
            wasMinimumOneFrameWait = true;
        }

        if (!wasMinimumOneFrameWait)
        {
            yield return null;
        }
        
        while (currentInfoState == InfoState.AutoEvolve &&
               !cardFromCollectionAnimator
                   .GetCurrentAnimatorStateInfo(0).IsName(CardFromCollectionAnimations.ShowIdle.ToString()))
        {
            yield return null;
        }
        
        rgrAnimation?.PlayAnim(Core.Enums.GlobalResponseType.UserExp);
    }

    private void TryShowCardInfo()
    {
        // A hide cut short is replaced by a fade-in that restarts from alpha 0, not from the
        // current alpha.
        if (currentWindowState == WindowState.Hidden || currentWindowState == WindowState.Hiding)
        {
            StopCoroutines();
            StartCoroutine(showInfoCoroutine = ShowCardInfoAnimation());
        }
    }

    private void TryHideCardInfo()
    {
        if (currentWindowState == WindowState.Shown || currentWindowState == WindowState.Showing)
        {
            StopCoroutines();
            StartCoroutine(hideInfoCoroutine = HideCardInfoAnimation());
        }
    }

    private void StopCoroutines()
    {
        if (showInfoCoroutine != null)
        {
            StopCoroutine(showInfoCoroutine);
            showInfoCoroutine = null;
        }

        if (hideInfoCoroutine != null)
        {
            StopCoroutine(hideInfoCoroutine);
            hideInfoCoroutine = null;
        }
    }

    /// <summary>
    /// Alpha goes from 0 to 1 over 0.35 s. The last loop pass can have t of 1 or more, which Lerp
    /// clamps, so alpha ends at exactly 1 before Shown is set.
    /// </summary>
    private IEnumerator ShowCardInfoAnimation()
    {
        currentWindowState = WindowState.Showing;
        contentGameObject.SetActive(true);
        if (isRPSAvailable)
        {
            rps.Show();
        }

        float fadingTime = showInfoAnimationTime;
        float startTime = Time.time;
        float elapsedTime = Time.time;

        do
        {
            elapsedTime = Time.time;
            canvasRendererGroup.Alpha = Mathf.Lerp(0, 1, (elapsedTime - startTime) / fadingTime);
            yield return null;
        } while ((elapsedTime - startTime) < fadingTime);

        currentWindowState = WindowState.Shown;
    }

    private IEnumerator HideCardInfoAnimation()
    {
        currentWindowState = WindowState.Hiding;
        // Content is reactivated in case the hide starts before any show has activated it.
        contentGameObject.SetActive(true);
        // The Hide transition plays only if the preview is showing. Otherwise it is left for the
        // HideIdle reset at the end.
        if (cardFromCollectionAnimator
                .GetCurrentAnimatorStateInfo(0).IsName(CardFromCollectionAnimations.ShowIdle.ToString()) ||
             cardFromCollectionAnimator
                 .GetCurrentAnimatorStateInfo(0).IsName(CardFromCollectionAnimations.Show.ToString()) )
        {
            AutoEvolveCardAnimationToHide();
        }
        
        // Completes any pending reward animation at once.
        rgrAnimation?.Finish();
        
        float fadingTime = hideInfoAnimationTime;
        float startTime = Time.time;
        float elapsedTime = Time.time;

        do
        {
            elapsedTime = Time.time;
            canvasRendererGroup.Alpha = Mathf.Lerp(1, 0, (elapsedTime - startTime) / fadingTime);
            yield return null;
        } while ((elapsedTime - startTime) < fadingTime);

        if (rps.IsVisible)
        {
            rps.Hide();
        }
        
        // Cleanup runs only after the fade reaches alpha 0, so the bar and preview reset out of
        // view.
        this.StopCoroutineAndClear(ref cardExpProgressAnimation);
        evolveLabel.gameObject.SetActive(false);
        AutoEvolveCardAnimationToHide(true);
        
        contentGameObject.SetActive(false);
        currentWindowState = WindowState.Hidden;
    }
}
