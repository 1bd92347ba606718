/*
 * Animates a HUD bar gain or loss. StartAnim writes a signed label with a sprite into
 * addedValueText, then either flies iconToAnim toward animDestination in Update or goes straight
 * to the "IconHit" animation. When the icon lands, FinishIconAnimation starts UpdateValue, which
 * counts the PlayerHUD value up from its displayed amount and then runs the stored callback.
 * valueToAdd and onAnimDone are single shared fields, so a later StartAnim replaces what an
 * earlier, still-running sequence will read. Awake must run first, because it caches the Animator
 * and both transforms.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class HUDBarsAnimate : MonoBehaviour
{
    /// <summary>
    /// Only Exp, Trophies, Gems and Gold are handled; None, Shield and CrownChest make StartAnim
    /// and UpdateValue throw ArgumentOutOfRangeException.
    /// </summary>
    public enum BarType
    {
        None,
        Exp,
        Trophies,
        Gems,
        Gold,
        Shield,
        CrownChest
    }

    /// <summary>
    /// Passing one to StartAnim chooses the flying-icon path, which starts at newAnimStartPos.
    /// </summary>
    public class AnimDetails
    {
        public Vector3 newAnimStartPos;
        public RectTransform hierarchyToAnimateOn;

        public override string ToString()
        {
            return string.Format("HUDBarsAnimate.AnimDetails - newAnimStartPos: {0}, hierarchyToAnimateOn: {1}", this.newAnimStartPos, this.hierarchyToAnimateOn);
        }

    }

    public HUDBarsAnimate.BarType barType;
    public GameObject iconToAnim;
    public GameObject animDestination;
    public TextMeshProUGUI addedValueText;

    private Animator animator;
    private RectTransform iconToAnimTrans;
    private RectTransform animDestinationTrans;
    private bool doAnim;
    private float animTime;
    private float valueToAdd;

    public float iconAnimLength = 1f;

    private System.Action onAnimDone;
    private RectTransform rectTransform;

    /// <summary>
    /// A magnitude of 15 or more uses the full textUpdateAnimLength; smaller values shorten it
    /// linearly.
    /// </summary>
    private const float minValueForFullAnimDuration = 15f;

    private float textUpdateAnimLength = 2f;

    private Color valueToAddPositiveColor = new Color(30f / 255f, 1f, 0f, 1f);
    private Color valueToAddNegativeColor = new Color(249f / 255f, 33f / 255f, 33f / 255f, 1f);

    /// <summary>
    /// This is set only on the animDetails path, which is also the only path that sets doAnim, so
    /// Update can safely read .Value.
    /// </summary>
    private Vector3? animStartPos = null;

    public void StartAnim(float newValueToAdd, AnimDetails animDetails = null, System.Action onAnimDone = null)
    {
        this.valueToAdd = newValueToAdd;
        this.onAnimDone = onAnimDone;

        var sprite = string.Empty;

        switch (barType)
        {
            case BarType.Exp:
                sprite = TMProSprites.IconEXP;
                break;
            case BarType.Trophies:
                sprite = TMProSprites.Trophy;
                break;
            case BarType.Gems:
                sprite = TMProSprites.Gem;
                break;
            case BarType.Gold:
                sprite = TMProSprites.Gold;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Zero and negative values get no plus sign and take the red colour. For example, 5 shows
        // "+5", -3 shows "-3" and 0 shows "0" in red.
        if (valueToAdd > 0)
        {
            this.addedValueText.text = "+" + valueToAdd + TMProSprites.GetSpriteString(sprite);
            this.addedValueText.color = valueToAddPositiveColor;
        }
        else
        {
            this.addedValueText.text = valueToAdd + TMProSprites.GetSpriteString(sprite);
            this.addedValueText.color = valueToAddNegativeColor;
        }

        if (animDetails != null)
        {
            animStartPos = animDetails.newAnimStartPos;
            // Unity's object truth test falls back to this bar's own RectTransform when
            // hierarchyToAnimateOn is null or destroyed.
            this.iconToAnimTrans.SetParent(animDetails.hierarchyToAnimateOn ? animDetails.hierarchyToAnimateOn : rectTransform);
            this.animTime = 0f;
            this.iconToAnim.SetActive(true);
            this.doAnim = true;
        }
        else
        {
            this.animator.Play("IconHit");
            StartCoroutine(this.UpdateValue());
        }
    }

    public void FinishIconAnimation()
    {
        // This guard makes repeat calls a no-op, so the landing steps run at most once per flight.
        if (!this.doAnim)
        {
            return;
        }

        this.doAnim = false;
        this.iconToAnimTrans.SetParent(this.rectTransform);
        this.iconToAnim.SetActive(false);
        this.animator.Play("IconHit");
        StartCoroutine(this.UpdateValue());
    }

    private void Awake()
    {
        this.animator = GetComponent<Animator>();
        this.rectTransform = GetComponent<RectTransform>();

        this.iconToAnimTrans = this.iconToAnim.GetComponent<RectTransform>();
        this.animDestinationTrans = this.animDestination.GetComponent<RectTransform>();

        this.iconToAnim.SetActive(false);
        this.doAnim = false;
    }

    private void Update()
    {
        if (!this.doAnim)
        {
            return;
        }

        // If either transform has been destroyed, the flight ends at once and the count-up still
        // runs.
        if (this.iconToAnimTrans == null || this.animDestinationTrans == null)
        {
            FinishIconAnimation();
            return;
        }

        // The destination is read on every frame, so the icon follows a moving target. Lerp clamps
        // t to the range 0..1.
        this.iconToAnimTrans.position = Vector3.Lerp(animStartPos.Value, this.animDestinationTrans.position, this.animTime / iconAnimLength);

        // Exact equality is reachable because the clamp below sets animTime to iconAnimLength. For
        // example, with a length of 1 and 0.4 s frames, t goes 0, 0.4, 0.8, then 1.2 clamps to 1.
        // The next frame draws the icon at the destination and then finishes.
        if (this.animTime == iconAnimLength)
        {
            FinishIconAnimation();
            return;
        }

        this.animTime += Time.deltaTime;
        if (this.animTime > iconAnimLength)
        {
            this.animTime = iconAnimLength;
        }
    }

    private IEnumerator UpdateValue()
    {
        // For example, a value of 6 gives 2 × 6/15 = 0.8 s, while 30 clamps to the full 2 s.
        float properTextUpdateAnimLength = this.textUpdateAnimLength * Mathf.Clamp01(Mathf.Abs(this.valueToAdd) / minValueForFullAnimDuration);

        var startAnimTime = Time.time;
        // The start value is read from PlayerHUD through GameMath when the count begins, not when
        // StartAnim ran.
        int startValue = 0;
        Core.InitData.ArenaInitData[] arenas = null;

        switch (barType)
        {
            case BarType.Exp:
                startValue = GameMath.ExperienceDisplayed(PlayerHUD.instance.Experience);
                break;
            case BarType.Trophies:
                startValue = GameMath.TrophiesDisplayed(PlayerHUD.instance.Trophies);
                // The code below reads minTrophies from entries 0 and 1, so this array needs at
                // least two entries.
                arenas = User.LocalUser.GetCurrentAndNextArenas();
                break;
            case BarType.Gems:
                startValue = GameMath.GemsDisplayed(PlayerHUD.instance.Gems);
                break;
            case BarType.Gold:
                startValue = GameMath.GoldDisplayed(PlayerHUD.instance.Gold);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Each frame shows startValue + valueToAdd × fraction. For example, with a start of 100,
        // an addition of 6 and a duration of 0.8 s, the bar shows 103 at 0.4 s.
        while (startAnimTime + properTextUpdateAnimLength >= Time.time)
        {
            var fraction = Mathf.Clamp01((Time.time - startAnimTime) / properTextUpdateAnimLength);

            switch (barType)
            {
                case BarType.Exp:
                    PlayerHUD.instance.UpdateExp(startValue + (valueToAdd * fraction));
                    break;
                case BarType.Trophies:
                    PlayerHUD.instance.UpdateTrophies(startValue + (valueToAdd * fraction), arenas[0].minTrophies, arenas[1].minTrophies);
                    break;
                case BarType.Gems:
                    PlayerHUD.instance.UpdateGems(startValue + (valueToAdd * fraction));
                    break;
                case BarType.Gold:
                    PlayerHUD.instance.UpdateGold(startValue + (valueToAdd * fraction));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            yield return null;
        }

        yield return new WaitForEndOfFrame();

        // The exact end value is written last, so the final amount is startValue + valueToAdd (106
        // in the example), whatever the last fraction was.
        switch (barType)
        {
            case BarType.Exp:
                PlayerHUD.instance.UpdateExp(startValue + valueToAdd);
                break;
            case BarType.Trophies:
                PlayerHUD.instance.UpdateTrophies(startValue + valueToAdd, arenas[0].minTrophies, arenas[1].minTrophies);
                break;
            case BarType.Gems:
                PlayerHUD.instance.UpdateGems(startValue + valueToAdd);
                break;
            case BarType.Gold:
                PlayerHUD.instance.UpdateGold(startValue + valueToAdd);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // The callback is cleared after it runs, so a later count-up does not run it again unless
        // StartAnim stores a new one.
        if (onAnimDone != null)
        {
            onAnimDone();
        }
        onAnimDone = null;
    }

    private void OnDestroy()
    {
        onAnimDone = null;
    }
}
