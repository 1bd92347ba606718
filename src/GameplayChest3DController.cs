/*
 * Runs a 3D chest that hands out card rewards, one per pointer release. Initialize stacks the card
 * names. On each release while the chest is enabled, a card still in the slot is first sent to the
 * deck; if the slot is then free, the next card is popped, the open animation is triggered, its
 * texture is loaded into the slot, and an open effect flashes. OnCardOutOfChest ends the opening
 * state and lights the counter object matching the number of cards left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameplayChest3DController : MonoBehaviour {
    [SerializeField] private GameplayCardSlot cardSlot;
    [SerializeField] private GameObject[] counters;

    [SerializeField] private GameObject ChestOpenEffect;

    private Animator animator;

    /// <summary>
    /// A stack, so cards come out in the reverse of the order given to Initialize: rewards A, B, C
    /// show C first.
    /// </summary>
    private Stack<string> cards;
    private bool isOpenAniamtionDone;


    public bool IsEnabled
    {
        get { return gameObject.activeInHierarchy; }
        set { gameObject.SetActive(value); }
    }
    public bool IsShowingCard { get; private set; }
    public bool IsAnimatingOpenChest { get; private set; }

    public void Initialize(IEnumerable<string> cardRewards) {
        cards = new Stack<string>();
        foreach (var cr in cardRewards) {
            cards.Push(cr);
        }
    }

    void OnCardOutOfChest() {
        IsShowingCard = true;
        IsAnimatingOpenChest = false;

        SetCounterRealNumber(cards.Count);
    }

    void Awake() {
        animator = GetComponent<Animator>();
    }

    void Start() {
        Singleton<PointerController>.instance.eventMainPointerUp += OnPointerUp;
    }

    void OnDestroy() {
        if (Singleton<PointerController>.instance)
            Singleton<PointerController>.instance.eventMainPointerUp -= OnPointerUp;
    }

    void SetCounterRealNumber(int counter) {
        foreach (var g in counters) {
            g.SetActive(false);
        }

        // counters[n-1] stands for n cards left, so 3 lights counters[2]; a value of 0 or one
        // above counters.Length leaves all of them off.
        if (counter - 1 < 0 || counter - 1 >= counters.Length)
            return;

        counters[counter - 1].SetActive(true);
    }

    void TryOpen() {
        if (IsAnimatingOpenChest)
            return;

        Debug.Log("TryOpen");

        IsShowingCard = false;

        if (cards.Count > 0) {
            IsAnimatingOpenChest = true;

            animator.SetTrigger("IsOpen");
            string card = cards.Pop();
            Debug.Log("Try load card=" + card);
            Texture cardTexture = AssetPool.Load<Texture>(card, AssetType.CardImage);
            // A name with no texture falls back to the EmptyCard image so the slot still shows
            // something.
            if (cardTexture == null) {
                cardTexture = AssetPool.Load<Texture>("EmptyCard", AssetType.CardImage);
            }

            cardSlot.ShowUp(cardTexture);

            StartCoroutine(PlayDelayedOpenEffect());
        }
    }

    private IEnumerator PlayDelayedOpenEffect()
    {
        yield return new WaitForSeconds(0.2f * Time.timeScale);
        ChestOpenEffect.SetActive(true);
        yield return new WaitForSeconds(2 * Time.timeScale);
        ChestOpenEffect.SetActive(false);
    }

    private void OnPointerUp(int pointerId, Vector2 screenPos) {
        // Releases are ignored until Initialize has run and while the chest is inactive.
        if (!IsEnabled || cards == null)
            return;

        if (!IsAnimatingOpenChest && cardSlot.InUse) {
            Debug.Log("!cardSlot.IsAvailable");
            cardSlot.ToDeck();
        }
            

        if (!cardSlot.InUse)
            TryOpen();
    }
}
