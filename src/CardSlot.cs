/*
 * Places a reward card on an ellipse defined by its CardSet controller and dresses it for its slot
 * type and rarity. Initialize fills in the border mesh, the texts, the textures and the particle
 * colour, subscribes to the chest's state changes, and then positions the card through MoveTo.
 * When the chest goes from Closed to Opening while this slot is the controller's current
 * selection, a pooled rarity effect is spawned and played after a delay by a coroutine running on
 * the chest. Skip and OnDestroy halt that coroutine and stop the particles. MoveTo and MoveBy read
 * RealTransform and controller, so Initialize must run before them.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;
using Core;

public class CardSlot : MonoBehaviour
{
    [Header("Renderer")]
    [SerializeField] private MeshRenderer borderMeshRenderer;
    [SerializeField] private MeshFilter borderMeshFilter;

    [Header("Game card mesh border")]
    [SerializeField] private MeshFilter gameCardBorderWithMana;
    [SerializeField] private MeshFilter gameCardBorderWithoutMana;
    [SerializeField] private MeshFilter gameCardBorderWithoutManaAndRarity;

    [Header("Item mesh border")]
    [SerializeField] private MeshFilter itemBorder;

    [Header("Gold/Gem/Exp mesh border")]
    [SerializeField] private MeshFilter currencyAndExpBorder;

    public List<CardVfxInfo> cardVfx;
    public ParticleSystemStopBehavior particleSystemStopBehavior;
    public ParticleSystem TrailParticleSystem;
    public ParticleSystem CardParticleSystem;

    public TMPro.TextMeshPro manaText;
    public TMPro.TextMeshPro amountText;

    public GameObject newCardIndicator;

    private ChestUI3D chest;
    private CardVfxInfo currentEffect;
    private Coroutine playEffectAfterDelayCoroutine;
    public event System.Action<CardSlot> onCardToDeckDone;
    public event System.Action<CardSlot> onCardToDeckStart;

    private CardSet controller;
    private Animator animator;
    private MeshRenderer meshRenderer;

    public Transform RealTransform { get; private set; }

    public string CardName { get; private set; }
    /// <summary>
    /// Built as the card name, an underscore, the letter that ToLetter returns for the rarity, and
    /// then "Card".
    /// </summary>
    public string CardCodeName => $"{CardName}_{CardRarity.ToLetter()}Card";
    public Rarity CardRarity { get; private set; }
    public CardSlotParams.SlotType SlotType { get; private set; }
    public bool ToDeckStarted { get; private set; }
    public bool ShowCardStarted { get; private set; }

    public Animator Animator { get => animator; }

    string[] particlesColors = new string[]
    {
        "826B53DB",
        "474747DB",
        "8D8D8DDB",
        "459910DB",
        "31A7BADB",
        "B26827DB",
        "8146DDDB",
        "B3A51EDB",

    };

    private float _angleInDeg;
    public float AngleInDeg
    {
        get => _angleInDeg;
        // Wraps the angle into [0, 360): 370 becomes 10, and -30 stays -30 after % (C# keeps the
        // dividend's sign), then becomes 330.
        set
        {
            value %= 360;
            if (value < 0)
            {
                value = 360 + value;
            }
            _angleInDeg = value;
        }
    }

    private bool _isAnimated = false;
    public bool IsAnimated
    {
        get => _isAnimated;
        // The trail is played together with its children when the card is animated and stopped
        // otherwise, but only if a trail system is assigned.
        set
        {
            _isAnimated = value;

            if (TrailParticleSystem != null)
            {
                if (value)
                {
                    TrailParticleSystem.Play(true);
                }
                else
                {
                    TrailParticleSystem.Stop();
                }
            }
        }
    }

    public bool IsEnabled
    {
        get => gameObject.activeSelf;
        set
        {
            gameObject.SetActive(value);
            if (value)
            {
                // The delay runs on GameManager's instance, so it keeps running even if this slot
                // is deactivated again before the half second passes.
                GameManager.instance.StartCoroutine(WaitToEnableTrailPArticles());
            }
        }
    }
    
    /// <summary>
    /// Can be called again on a reused slot, so every field it sets is overwritten rather than
    /// assumed fresh.
    /// </summary>
    public void Initialize(ChestUI3D chest, CardSlotParams param, float angle, CardSet controller)
    {
        this.chest = chest;
        if (chest)
        {
            // Removing the handler before adding it keeps exactly one subscription when Initialize
            // is called repeatedly on the same chest.
            chest.onStateChanged -= OnChestStageChanged;
            chest.onStateChanged += OnChestStageChanged;
        }

        // Drops listeners left from a previous use so that they do not receive this card's done
        // event.
        onCardToDeckDone = null;

        if (meshRenderer == null)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        if (transform.parent == null)
        {
            Debug.LogError("Cardslot must have parent");
        }
        // Set only once, to the parent; position and scale changes are applied to the parent, not
        // to this object.
        if (RealTransform == null)
        {
            RealTransform = transform.parent;
        }

        CardName = param.CardName;
        CardRarity = param.Rarity;
        SlotType = param.CardType;

        // For a game card, a negative ManaValue selects the border without mana and leaves the
        // mana text empty, and a negative AmountValue leaves the amount text empty. For example,
        // ManaValue 3 and AmountValue 2 show "3" and "x 2". The other types show AmountValue as a
        // plain number. The default case leaves the border and the texts as they were.
        switch (param.CardType)
        {
            case CardSlotParams.SlotType.CurrencyAndExp:
                borderMeshFilter.sharedMesh = currencyAndExpBorder.sharedMesh;
                SetText(null, param.AmountValue.ToString());
                break;
            case CardSlotParams.SlotType.GameCard:
                borderMeshFilter.sharedMesh = param.ManaValue >= 0 ?
                    gameCardBorderWithMana.sharedMesh : gameCardBorderWithoutMana.sharedMesh;
                SetText(param.ManaValue >= 0 ? param.ManaValue.ToString() : null,
                    param.AmountValue >= 0 ? $"x {param.AmountValue}" : null);
                break;
            case CardSlotParams.SlotType.Item:
                borderMeshFilter.sharedMesh = itemBorder.sharedMesh;
                SetText(null, param.AmountValue.ToString());
                break;
            default:
                Debug.LogError("Undefined card type = " + param.CardType);
                break;
        }

        // The asset key is the rarity's name in lower case followed by "Border".
        var borderTexture = AssetPool.Load<Texture>(param.Rarity.ToString().ToLower() + "Border", AssetType.BorderTexture);
        if (borderMeshRenderer != null)
        {
            borderMeshRenderer.material.mainTexture = borderTexture;
        }
        else
        {
            Debug.LogError("borderMeshRender in CardSlot is null!", this);
        }


        CardParticleSystem.startColor = param.Rarity.ConvertForParticles();

        // Falls back to the "EmptyCard" image when no image is found under the card name.
        var image = AssetPool.Load<Texture>(param.CardName, AssetType.CardImage) ??
                    AssetPool.Load<Texture>("EmptyCard", AssetType.CardImage);

        if (meshRenderer != null)
        {
            meshRenderer.material.mainTexture = image;
        }
        else
        {
            Debug.LogError("meshRenderer in CardSlot is null!", this);
        }

        this.controller = controller;

        // Needs controller assigned above, because MoveTo reads its axes and scale factors.
        MoveTo(angle);

        // Preloads the rarity's effect so that it is ready for the spawn in OnChestStageChanged.
        var _effect = cardVfx.Find(x => x.rarity == param.Rarity);
        if (_effect != null)
        {
            FXPoolController.PreloadEffect(_effect.transform);
        }
        newCardIndicator.SetActive(false);

        ToDeckStarted = false;
    }

    /// <summary>
    /// If an effect was spawned, the pending delayed play is stopped through the chest that started
    /// it, and all of the effect's particles are cleared.
    /// </summary>
    private void OnDestroy()
    {
        if (chest)
        {
            chest.onStateChanged -= OnChestStageChanged;
        }
        if (currentEffect != null)
        {
            if (playEffectAfterDelayCoroutine != null)
            {
                chest.StopCoroutine(playEffectAfterDelayCoroutine);
                playEffectAfterDelayCoroutine = null;
            }
            if (currentEffect.cardAnim)
            {
                currentEffect.cardAnim.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
            for (int i = 0; i < currentEffect.otherEffects.Length; i++)
            {
                if (currentEffect.otherEffects[i])
                {
                    currentEffect.otherEffects[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                }
            }
        }
    }

    /// <summary>
    /// Reacts only when this slot is the controller's current selection and only to the Closed to
    /// Opening transition.
    /// </summary>
    private void OnChestStageChanged (ChestState previous, ChestState current)
    {
        if (controller.CurrentSelected != this)
        {
            return;
        }

        if (previous == ChestState.Closed && current == ChestState.Opening)
        {
            ShowCardStarted = true;
            var _effect = cardVfx.Find(x => x.rarity == CardRarity);
            if (_effect != null)
            {
                // The effect is parented under the VFX root of the chest skin held by the
                // ChestAndHeroHall singleton, and its scale is reset to one.
                var parent = DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.chest.Skin.rendererSettings.cardVFXRoot;
                currentEffect = FXPoolController.CreateFxEffect(_effect, parent, parent.position, parent.rotation);

                currentEffect.transform.localScale = Vector3.one;

                // Started on the chest so that Skip and OnDestroy can stop it through
                // chest.StopCoroutine.
                playEffectAfterDelayCoroutine = chest.StartCoroutine(PlayAfterDelay(currentEffect));
            }
        }
    }

    /// <summary>
    /// Cancels a pending delayed play, starts the other effects at once and clears the card
    /// animation.
    /// </summary>
    internal void Skip()
    {
        if (playEffectAfterDelayCoroutine != null)
        {
            chest.StopCoroutine(playEffectAfterDelayCoroutine);
            playEffectAfterDelayCoroutine = null;
        }
        if (currentEffect != null)
        {
            for (int i = 0; i < currentEffect.otherEffects.Length; i++)
            {
                if (currentEffect.otherEffects[i])
                {
                    currentEffect.otherEffects[i].Play(false);
                }
            }
            if (currentEffect.cardAnim)
            {
                currentEffect.cardAnim.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
    }

    /// <summary>
    /// Stops and clears everything first so that a pooled effect restarts from an empty state,
    /// waits only when the delay is positive, and then plays the card animation and the other
    /// effects.
    /// </summary>
    IEnumerator PlayAfterDelay(CardVfxInfo effect)
    {
        if (effect.cardAnim)
        {
            effect.cardAnim.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        for (int i = 0; i < effect.otherEffects.Length; i++)
        {
            if (effect.otherEffects[i])
            {
                effect.otherEffects[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        if (effect.delayAfterOpenning > 0)
        {
            yield return new WaitForSeconds(effect.delayAfterOpenning);
        }

        if (effect.cardAnim)
        {
            effect.cardAnim.Play(false);
        }

        for (int i = 0; i < effect.otherEffects.Length; i++)
        {
            if (effect.otherEffects[i])
            {
                effect.otherEffects[i].Play(false);
            }
        }
    }

    /// <summary>
    /// The sum goes through MoveTo, so the result wraps as well; for example, 350 plus 20 gives 10.
    /// </summary>
    public void MoveBy(float angleInDeg)
    {
        MoveTo(AngleInDeg + angleInDeg);
    }

    /// <summary>
    /// The card is placed on an ellipse, with x set to semiMinorAxis times cos and z set to
    /// semiMajorAxis times sin. The scale uses t = |angle - 180| / 180, which lies in [0, 1], so
    /// 180 gives minScaleFactor and 0 gives maxScaleFactor. For example, with a minimum of 0.5 and
    /// a maximum of 1, an angle of 90 gives t = 0.5 and a scale of 0.75.
    /// </summary>
    public void MoveTo(float angleInDeg)
    {
        AngleInDeg = angleInDeg;

        RealTransform.localPosition = new Vector3(
            controller.semiMinorAxis * Mathf.Cos(AngleInDeg * Mathf.Deg2Rad),
            0,
            controller.semiMajorAxis * Mathf.Sin(AngleInDeg * Mathf.Deg2Rad)
        );

        var scaleFactor = Mathf.Lerp(controller.minScaleFactor, controller.maxScaleFactor,
            Mathf.Abs(AngleInDeg - 180) / 180);

        RealTransform.localScale = Vector3.one * scaleFactor;
    }

    /// <summary>
    /// Sets the flag, plays the sling sound, starts the "ToDeck" animator state and raises the
    /// start event.
    /// </summary>
    public void ToDeck()
    {
        ToDeckStarted = true;
        GlobalAudioContainer.instance.PlaySlingCard();
        animator.Play("ToDeck");

        onCardToDeckStart?.Invoke(this);
    }

    /// <summary>
    /// Plays a separate animator state and does not set ToDeckStarted or raise any event.
    /// </summary>
    public void ToDeckNoEvent()
    {
        animator.Play("ToDeck_NoEvent");
    }

    public void ToDeckDone()
    {
        onCardToDeckDone?.Invoke(this);
    }

    public void SetNumbersVisibility(bool value)
    {
        manaText.gameObject.SetActive(value);
        amountText.gameObject.SetActive(value);
    }

    /// <summary>
    /// A null argument becomes empty text, so a value left from earlier use is cleared.
    /// </summary>
    private void SetText(string mana = null, string amount = null)
    {
        manaText.SetText(mana == null ? string.Empty : mana);
        amountText.SetText(amount == null ? string.Empty : amount);
    }

    /// <summary>
    /// After half a second, activates the trail's GameObject if a trail is assigned.
    /// </summary>
    IEnumerator WaitToEnableTrailPArticles()
    {
        yield return new WaitForSeconds(.5f);
        if (TrailParticleSystem)
        {
            TrailParticleSystem.gameObject.SetActive(true);
        }
    }
}
