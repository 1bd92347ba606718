/*
 * Shows a 3D chest being opened and steps the player through its cards by screen clicks and drags.
 * Initialize takes the pending server response record for the chest, reconciles its gold, exp and
 * gem amounts with the ChestParameters, and hands it to PlayerHUD for currency animations played
 * as matching cards reach the deck. Show activates the view and subscribes to chest and card set
 * events. Hide undoes that and, when a parameters array was given, shows the next chest instead of
 * raising onHide. Opening ends when the card set empties, via EndOpening and the summary screen.
 */
using UnityEngine;
using System.Collections;
using Core.Enums;
using System;
using System.Collections.Generic;
using Core.InitData;

public class ChestGroup : MonoBehaviour
{
    /// <summary>
    /// Raised from the chest's initialization callback once the card set sits under the chest skin;
    /// Initialized is already true then.
    /// </summary>
    public Action onChestScreenControllerIntialized;
    public Action<string> onCardSelected;

    public ChestUI3D chest;
    public CardSet cardSet;
    public ChestCamera chestCamera;
    public Transform chestSkinRoot;

    [HideInInspector]
    public bool isFakeChest;

    /// <summary>
    /// Index of the shown chest in ParametersArray; -1 means a single chest, so Hide raises onHide
    /// instead of advancing.
    /// </summary>
    private int currentParametersArrayIx = -1;

    public ChestParameters CurrentParameters { get; private set; }

    public ChestParameters[] ParametersArray { get; private set; }

    /// <summary>
    /// Set by callers; OnEnable clears it, so it only covers the time before the view becomes
    /// active.
    /// </summary>
    public bool IsWaitingToOpenChest { get; set; }
    public bool Initialized { get; private set; }
    public bool IsVisible { get; private set; }

    public bool IsVisibleOrWaitngToOpenChest
    {
        get
        {
            return IsVisible || IsWaitingToOpenChest;
        }
    }

    /// <summary>
    /// Needs a non-empty array; starts at element 0, and each Hide moves on to the next element.
    /// </summary>
    public void Initialize(ChestParameters[] parametersArray)
    {
        this.ParametersArray = parametersArray;
        Initialize(ParametersArray[0], false, 0);
    }

    public void Initialize(ChestParameters parameters, bool isFakeChest = false, int parametersArrayIx = -1)
    {
        this.isFakeChest = isFakeChest;

        CurrentParameters = parameters;

        currentParametersArrayIx = parametersArrayIx;

        // A negative index means single-chest mode, so an array from an earlier Initialize is
        // dropped and Hide won't walk it.
        if(currentParametersArrayIx < 0)
        {
            this.ParametersArray = null;
        }

        rgrAnimation = null;

        // fake chest
        int fakedGems = 0;
        // Each lookup removes the record it returns, so only the first kind found is consumed and
        // the rest stay queued.
        RequestAndGlobalResponse rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.OpenChest, removeFromList: true);
        if (rgr != null)
        {
            // Example: a fake record gems diff of -30 gives fakedGems 30; an OpenChest gems diff
            // of 10 becomes 40, and parameters show 40 gems.
            RequestAndGlobalResponse fakeGemsRgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.FakeForceOpenChest, true);
            if (fakeGemsRgr != null)
            {
                fakedGems = Math.Abs(fakeGemsRgr.globalResponses.Find(grv => grv.globalResponseType == GlobalResponseType.UserGems).valueDiff);
                SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(fakeGemsRgr);

                RequestAndGlobalResponse.GlobalResponseAndValue gems = rgr.globalResponses.Find(grv => grv.globalResponseType == GlobalResponseType.UserGems);
                if (gems != null)
                {
                    gems.valueDiff += fakedGems;
                }
                else
                {
                    gems = rgr.AddGlobalResponse(GlobalResponseType.UserGems, fakedGems);
                }

                parameters.Set(gem: gems.valueDiff);
            }
        }
        else
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.OpenStarChest, removeFromList: true);
        }

        // When neither OpenChest nor OpenStarChest gave a record, the fallbacks are tried in
        // order: EndBattle, BuyShopItemChest, FakeTicketChest, RedeemTier.
        if (rgr == null)
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.EndBattle, removeFromList: true);
        }
        if (rgr == null)
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.BuyShopItemChest, removeFromList: true);
        }
        if (rgr == null)
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.FakeTicketChest, removeFromList: true);
        }
        if (rgr == null)
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.RedeemTier, removeFromList: true);
        }

        if (rgr != null)
        {
            RequestAndGlobalResponse.GlobalResponseAndValue exp = null, gold = null, gems = null;
            // If a type appears more than once, the last entry wins.
            for (int i = 0; i < rgr.globalResponses.Count; i++)
            {
                switch (rgr.globalResponses[i].globalResponseType)
                {
                    case GlobalResponseType.UserExp:
                        exp = rgr.globalResponses[i];
                        break;
                    case GlobalResponseType.UserGold:
                        gold = rgr.globalResponses[i];
                        break;
                    case GlobalResponseType.UserGems:
                        gems = rgr.globalResponses[i];
                        break;
                }
            }

            // Types missing from the record keep the amounts already in parameters.
            parameters.Set(gold: gold != null ? gold.valueDiff : parameters.GoldAmountToDisplay, exp: exp != null ? exp.valueDiff : parameters.ExpAmountToDisplay, gem: gems != null ? gems.valueDiff : parameters.GemAmountToDisplay);

            // exp from cards (entities) can be gained directly, in case of Tutorial battle,
            // and possibly also in some other cases. It is not sent to server in the same request
            // as chest, thus, it must be removed from the total amount
            int expGainedFromCards = LinkedCardsCache.CountPlayerExpInLastUpdateCache(true);

            // Example: record exp 50 with 20 exp already gained from cards leaves 30 to display
            // and ExpAmountFromCards 20, so TotalExpAmount is 50 again. A negative result is
            // logged and clamped to 0.
            int playerExpDiff = parameters.ExpAmountToDisplay - expGainedFromCards;
            if (playerExpDiff < 0)
            {
                Debug.LogError(string.Format("Player exp gained from cards is higher by {0}, from total exp gained from chest. This should not happen!", Mathf.Abs(playerExpDiff)));
                playerExpDiff = 0;
            }
            // This Set also recounts TotalCardAmount, so exp cut to 0 no longer counts as a card.
            parameters.Set(exp: playerExpDiff);
            parameters.ExpAmountFromCards = expGainedFromCards;

            if (exp != null)
            {
                // The record carries the reduced exp too, since it is what PlayerHUD receives
                // below.
                exp.valueDiff = playerExpDiff;
                if (exp.valueDiff == 0)
                {
                    rgr.globalResponses.Remove(exp);
                    exp = null;
                }
            }

            if (exp != null && exp.valueDiff == 0)
            {
                rgr.globalResponses.Remove(exp);
                exp = null;
            }
            // Zero-valued gold and gem entries are dropped before the record reaches PlayerHUD.
            if (gold != null && gold.valueDiff == 0)
            {
                rgr.globalResponses.Remove(gold);
                gold = null;
            }
            if (gems != null && gems.valueDiff == 0)
            {
                rgr.globalResponses.Remove(gems);
                gems = null;
            }

            if (SingletonObservableBehaviour<PlayerHUD>.instance != null)
            {
                // The returned handle is kept: OnAnyCardToDeckDone plays each currency as its card
                // reaches the deck, and Hide or the end of opening calls Finish.
                rgrAnimation = SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(rgr, isManualMode: true);
            }
            else
            {
                Debug.LogError("Chest is initialized while PlayerHUD.instance is null! It's forbidden! Unexpected behaviour incomming.");
            }

            // Gems bought in the shop are animated immediately rather than on a gem card.
            if(rgr.Request == RequestType.BuyShopItemChest)
            {
                if(rgrAnimation != null)
                {
                    rgrAnimation.PlayAnim(GlobalResponseType.UserGems);
                }
            }
            
        }
        else
        {
            string str = string.Format("IsTutorialFinished: {0}, TutorialStage: {1}", User.LocalUser.TutorialFinished, User.LocalUser.TutorialStage);
            Debug.LogError("There is no RGR, but chest is initialized! " + str);
        }

        // Lets OnScreenClicked catch a chest with no cards on the first click only.
        isFirstOnScreenClick = true;
        // When the skin is ready, the card set moves under its card root with reset locals and the
        // counter takes the card count; only then is Initialized set and the event raised.
        chest.Initialize(chestSkinRoot, parameters.ChestInitData, () =>
        {
            cardSet.transform.SetParent(chest.Skin.rendererSettings.cardSetRoot);
            cardSet.transform.ResetLocals();
            chest.SetCounterRealNumber(cardSet.Count);

            Initialized = true;
            if(onChestScreenControllerIntialized != null) onChestScreenControllerIntialized();
        });

        cardSet.Initialize(parameters, chest);
    }

    public event Action onHide;
    private Action onHideCallback;

    public void Hide()
    {
        if (rgrAnimation != null)
        {
            rgrAnimation.Finish();
            rgrAnimation = null;
        }

        // SetActive(false) also runs OnDisable, which clears leftover cards and drops its own
        // subscriptions.
        PersistentSingleton<GUICommon>.instance.fullScreenButton.gameObject.SetActive(false);
        gameObject.SetActive(false);
        chest.Hide();
        chestCamera.Enabled = false;
        chestCamera.ResetPositionAndRotationToDefault();

        if (SingletonObservableBehaviour<PlayerHUD>.instance)
        {
            SingletonObservableBehaviour<PlayerHUD>.instance.AreButtonsEnabled = true;
        }

        if (onHideCallback != null)
        {
            onHideCallback();
            onHideCallback = null;
        }

        chest.onStateChanged -= OnChestStateChanged;
        cardSet.onAnyCardToDeckStart -= OnCardToDeckStart;
        cardSet.onAnyCardToDeckDone -= OnCardToDeckDone;

        // The card set goes back under this object before the chest whose skin held it is
        // uninitialized.
        cardSet.transform.SetParent(transform);
        chest.Uninitialize();

        Initialized = false;
        
        bool callOnHideEvent = true;

        // Example with three chests: closing index 0 shows 1, closing 1 shows 2, closing 2 reaches
        // Length 3 and raises onHide once. Show gets no callback here, so the one passed to the
        // first Show fires on the first Hide.
        if(currentParametersArrayIx >= 0)
        {
            currentParametersArrayIx++;
            if(currentParametersArrayIx < ParametersArray.Length)
            {
                callOnHideEvent = false;
                ChestParameters newParams = ParametersArray[currentParametersArrayIx];
                int newArrayIx = currentParametersArrayIx;
                Initialize(newParams, false, newArrayIx);
                Show();
            } 
        }        

        if (callOnHideEvent)
        {
            if (onHide != null)
            {
                onHide();
            }
        }
    }

    public void Show(Action onHideWindowCallback = null)
    {
        // Payment popups are removed even when the chest is already showing.
        PersistentSingleton<PopupManager>.instance.RemoveAllPaymentPopups();

        // A repeated Show while active keeps the original callback and doesn't subscribe twice.
        if (gameObject.activeSelf) return;
        this.onHideCallback = onHideWindowCallback;

        PersistentSingleton<GUICommon>.instance.fullScreenButton.gameObject.SetActive(true);
        gameObject.SetActive(true);
        chestCamera.Enabled = true;
        chestCamera.ResetPositionAndRotationToDefault();
        chest.Show();

        chest.onStateChanged += OnChestStateChanged;

        cardSet.Show(true);
        cardSet.onAnyCardToDeckStart += OnCardToDeckStart;
        cardSet.onAnyCardToDeckDone += OnCardToDeckDone;

        if (SingletonObservableBehaviour<PlayerHUD>.instance)
        {
            SingletonObservableBehaviour<PlayerHUD>.instance.AreButtonsEnabled = false;
        }

        // The analytics source is Battle only when a gameplay setup exists outside build mode;
        // otherwise Base.
        if(DestroyableSingleton<Core.GameplayManager>.instance != null && DestroyableSingleton<Core.GameplayManager>.instance.GameSetup != null && DestroyableSingleton<Core.GameplayManager>.instance.GameSetup.isBuildMode == false)
        {
            AnalyticsManager.SendScreen(global::Core.Enums.AnalyticsScreen.Chests, global::Core.Enums.AnalyticsSource.Battle);
        }

        else
        {
            AnalyticsManager.SendScreen(global::Core.Enums.AnalyticsScreen.Chests, global::Core.Enums.AnalyticsSource.Base);
        }
    }

    public void OnScreenClicked()
    {
        // Separate ifs let one click pass through states: in Opened with cards left, the shown
        // card goes to the deck, the state becomes Closed and the next opening starts.
        if (!chest.IsVisible) return;
        if (chest.State == ChestState.Opening)
        {
            chest.SkipOpeningAnimation();
            cardSet.CurrentSelected.Skip();
        }
        if (chest.State == ChestState.Opened)
        {
            if(cardSet.CurrentSelected != null)
                cardSet.CurrentSelected.ToDeck();

            chest.OnCardDeck();

            if (cardSet.Count > 0)
            {
                chest.State = ChestState.Closed;
            }
        }
        if (chest.State == ChestState.Closed && cardSet.Count > 0)
        {
            if(cardSet.CurrentSelected != null)
                cardSet.CurrentSelected.IsEnabled = true;

            chest.OnCardDeck();
            chest.TryOpen();
        }

        // A chest with no cards at the first click jumps to the end sequence and finishes the HUD
        // animation.
        if(isFirstOnScreenClick && cardSet.Count == 0)
        {
            Debug.LogError("There is a chest without cards!");
            StartCoroutine(EndOpening());
            if (rgrAnimation != null)
            {
                rgrAnimation.Finish();
                rgrAnimation = null;
            }
        }
        isFirstOnScreenClick = false;
    }

    public void SetCurrentCardNumbersVisiblity(bool value)
    {
        cardSet.CurrentSelected.SetNumbersVisibility(value);
    }

    /// <summary>
    /// Currency slots get no info panel. While the current card is already flying to the deck, the
    /// next card is shown instead.
    /// </summary>
    public void OnCardHalfRotation()
    {
        if(cardSet.CurrentSelected.SlotType != CardSlotParams.SlotType.CurrencyAndExp)
        {
            GUICommonChestOpeningCardInfo info = PersistentSingleton<GUICommon>.instance.chestOpeningCardInfo;
            CardSlot cardSlotToDisplay = cardSet.CurrentSelected.ToDeckStarted ? cardSet.NextSelected : cardSet.CurrentSelected;

            if(cardSlotToDisplay != null)
            {
                // Rebuilt only when the card changes; the entry is matched by package name against
                // the slot's card name.
                if (info.DataModel == null || info.DataModel.CardCodeName != cardSlotToDisplay.CardCodeName)
                {
                    info.Prepare(new GUICommonChestOpeningCardInfoDataModel(
                        CurrentParameters.CardsToDisplay.Find(card => card.GameCardFromChest.PackageName == cardSlotToDisplay.CardName).GameCardFromChest.codeName, cardSlotToDisplay));

                    info.UpdateView();
                }
            }            
        }        
    }

    private void OnEnable()
    {
        IsWaitingToOpenChest = false;
        cardSet.onAnyCardToDeckDone -= OnAnyCardToDeckDone;
        cardSet.onAnyCardToDeckDone += OnAnyCardToDeckDone;
        IsVisible = true;
    }

    private void OnDisable()
    {
        cardSet.onAnyCardToDeckDone -= OnAnyCardToDeckDone;
        cardSet.ClearRemainsCards();
        chest.onStateChanged -= OnChestStateChanged;
        cardSet.onAnyCardToDeckDone -= OnCardToDeckDone;
        IsVisible = false;
    }

    /// <summary>
    /// Gold, Gem and Exp play the matching HUD currency animation, other cards none. An empty set
    /// ends opening and finishes the animation.
    /// </summary>
    private void OnAnyCardToDeckDone(string card)
    {
        if (rgrAnimation != null)
        {
            switch (card)
            {
                case "Gold":
                    rgrAnimation.PlayAnim(GlobalResponseType.UserGold);
                    break;
                case "Gem":
                    rgrAnimation.PlayAnim(GlobalResponseType.UserGems);
                    break;
                case "Exp":
                    rgrAnimation.PlayAnim(GlobalResponseType.UserExp);
                    break;
                default:
                    break;
            } 
        }

        if (cardSet.Count == 0)
        {
            StartCoroutine(EndOpening());
            if (rgrAnimation != null)
            {
                rgrAnimation.Finish();
                rgrAnimation = null;
            }
        }
    }

    /// <summary>
    /// Closes the chest, hides cards and card info, waits for Closed, then shows the summary with
    /// Hide as its callback.
    /// </summary>
    IEnumerator EndOpening()
    {
        chest.Close(cardSet.Count);
        cardSet.Show(false);
        PersistentSingleton<GUICommon>.instance.chestOpeningCardInfo.OnCardHide();

        yield return new WaitUntil(() => chest.State == ChestState.Closed);

        PersistentSingleton<GUICommon>.instance.chestOpeningSummary.Prepare(new GUICommonChestOpeningSummaryDataModel(CurrentParameters, Hide));
        PersistentSingleton<GUICommon>.instance.chestOpeningSummary.UpdateView();
        PersistentSingleton<GUICommon>.instance.chestOpeningSummary.Show();

    }

    /// <summary>
    /// The counter is refreshed from the card count as a card starts toward the deck.
    /// </summary>
    private void OnCardToDeckStart(string card)
    {
        if (cardSet.CurrentSelected.SlotType != CardSlotParams.SlotType.CurrencyAndExp)
        {
            PersistentSingleton<GUICommon>.instance.chestOpeningCardInfo.OnCardHide();
        }        
        chest.SetCounterRealNumber(cardSet.Count);
    }

    private void OnCardToDeckDone(string card)
    {
        
    }

    /// <summary>
    /// Ignored while the chest is hidden. Closed to Opening hides the current card's numbers;
    /// Opening to Opened stops the particle trail.
    /// </summary>
    private void OnChestStateChanged(ChestState old, ChestState current)
    {
        if (!chest.IsVisible) return;

        if (old == ChestState.Closed && current == ChestState.Opening)
        {
            SetCurrentCardNumbersVisiblity(false);
        }

        if (old == ChestState.Opening && current == ChestState.Opened)
        {
            cardSet.StopInitialParticleTrail();
        }
    }

    /// <summary>
    /// Only the sign of the drag counts: start x 400, stop 250 gives -150 and rotates by -1; no
    /// movement rotates by 0. The flag is cleared even when rotation is skipped.
    /// </summary>
    private void OnDragStop(int pointerId, Vector2 screenPos)
    {
        if (dragStart)
        {
            dragStart = false;
            if (!chest.IsVisible)
            {
                return;
            }
            if (cardSet.IsAnimating)
            {
                return;
            }
            int dir = 0;
            float dragDiff = screenPos.x - startDragScreenPosX;
            if (dragDiff > 0f)
            {
                dir = 1;
            }
            if (dragDiff < 0f)
            {
                dir = -1;
            }
            cardSet.Rotate(dir);
        }
    }

    private bool dragStart;
    private float startDragScreenPosX;

    private PlayerHUD.RGRAnimation rgrAnimation;

    private void OnDragStart(int pointerId, Vector2 screenPos)
    {
        if (!chest.IsVisible)
        {
            return;
        }
        dragStart = true;
        startDragScreenPosX = screenPos.x;
    }

    /// <summary>
    /// Waits while the current card is in ToDeck_NoEvent, then 1.1 times the next state's length,
    /// e.g. 2 s becomes 2.2 s, before reporting the hero.
    /// </summary>
    IEnumerator ShowSelectedHero(string heroName)
    {
        PersistentSingleton<GlobalAudioContainer>.instance.PlaySlingCard();

        cardSet.PlayToDeckNoEventOnAll();
        yield return new WaitWhile(() => cardSet.CurrentSelected.Animator.GetCurrentAnimatorStateInfo(0).IsName("ToDeck_NoEvent"));

        float animationLength = cardSet.CurrentSelected.Animator.GetCurrentAnimatorStateInfo(0).length * 1.1f;

        yield return new WaitForSeconds(animationLength);

        // Here you proceed with confirming your selection of hero
        onCardSelected(heroName);
        yield return null;
    }

    private bool isFirstOnScreenClick = false;
}
