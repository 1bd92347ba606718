/*
 * Drives one popup that shows cards in four modes handled here: a single card's details (Info),
 * the same details as a shop purchase confirmation, a side-by-side comparison of two cards
 * (Compare), and a preview of what evolving a card to its next rarity changes (Evolve). Each
 * public Show method sets windowType first. Show() then lays out the window for that mode, after
 * which ShowInfo, ShowCompare or RefreshEvolve read the cards' statistics and write formatted text
 * into bindable properties that raise NotifyProperty. Evolving calls the backend, waits for the
 * reply behind a throbber, then runs an animator and effect chain whose callbacks refresh the
 * preview and unlock the button. Hide clears the state for the current mode and re-registers the
 * ESC action for whichever window the popup returns to.
 */
using System.Collections;
using System.Linq;
using System.Text;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using UnityEngine;

public class GUIBuildCardInfoEvolveCompareCardPurchase : GUIBasePopupWindow
{
    #region PROPERTIES

    /// <summary>
    /// Each property in this region pairs a private backing field with a setter that stores the
    /// value and then calls NotifyProperty with the property's own name and new value. The setters
    /// have no equality check, so assigning an unchanged value still notifies. The string passed
    /// must match the property name, so renaming a property also means editing the string in its
    /// setter.
    /// </summary>
    private bool isCardImageLoaded;

    public bool IsCardImageLoaded
    {
        get { return isCardImageLoaded; }
        set
        {
            isCardImageLoaded = value;
            NotifyProperty("IsCardImageLoaded", IsCardImageLoaded);
        }
    }

    private bool isNewCardImageLoaded;

    public bool IsNewCardImageLoaded
    {
        get { return isNewCardImageLoaded; }
        set
        {
            isNewCardImageLoaded = value;
            NotifyProperty("IsNewCardImageLoaded", IsNewCardImageLoaded);
        }
    }

    /// <summary>
    /// Holds the localized name of the only card in Info, Evolve and shop modes, or of the left
    /// card in Compare mode. It is looked up from the card's code name through
    /// Card.AnyToLocalizationKey.
    /// </summary>
    private string cardName;

    public string CardName
    {
        get { return cardName; }
        set
        {
            cardName = value;
            NotifyProperty("CardName", CardName);
        }
    }

    /// <summary>
    /// Holds the localized name of the right card. Only ShowCompare writes it, so in other modes it
    /// keeps whatever the last comparison left.
    /// </summary>
    private string newCardName;

    public string NewCardName
    {
        get { return newCardName; }
        set
        {
            newCardName = value;
            NotifyProperty("NewCardName", NewCardName);
        }
    }

    /// <summary>
    /// In Info mode this holds the plain value, in Compare mode an arrow comparison, and in Evolve
    /// mode the old value followed by a green difference. Most of the numeric stat strings below
    /// use the same three formats.
    /// </summary>
    private string statHP;

    public string StatHP
    {
        get { return statHP; }
        set
        {
            statHP = value;
            NotifyProperty("StatHP", StatHP);
        }
    }

    /// <summary>
    /// Each visibility flag is written before its text, and text is only written when the flag is
    /// true. When a flag turns false the text is not cleared, so the field still holds the previous
    /// card's value.
    /// </summary>
    private bool isHPVisible;

    public bool IsHPVisible
    {
        get { return isHPVisible; }
        set
        {
            isHPVisible = value;
            NotifyProperty("IsHPVisible", IsHPVisible);
        }
    }

    /// <summary>
    /// Count is read as an int and converted implicitly to float for the shared formatters, so 3
    /// prints as 3.
    /// </summary>
    private string statCount;

    public string StatCount
    {
        get { return statCount; }
        set
        {
            statCount = value;
            NotifyProperty("StatCount", StatCount);
        }
    }

    private bool isCountVisible;

    public bool IsCountVisible
    {
        get { return isCountVisible; }
        set
        {
            isCountVisible = value;
            NotifyProperty("IsCountVisible", IsCountVisible);
        }
    }

    /// <summary>
    /// Range arrives as a string rather than a number because it can hold the word Melee, which the
    /// range formatters treat as non-numeric and never parse.
    /// </summary>
    private string statRange;

    public string StatRange
    {
        get { return statRange; }
        set
        {
            statRange = value;
            NotifyProperty("StatRange", StatRange);
        }
    }

    /// <summary>
    /// In Compare and Evolve modes this follows only the left or old card's Range statistic, so a
    /// range present only on the other card does not turn the row on.
    /// </summary>
    private bool isRangeVisible;

    public bool IsRangeVisible
    {
        get { return isRangeVisible; }
        set
        {
            isRangeVisible = value;
            NotifyProperty("IsRangeVisible", IsRangeVisible);
        }
    }

    private string statDamage;

    public string StatDamage
    {
        get { return statDamage; }
        set
        {
            statDamage = value;
            NotifyProperty("StatDamage", StatDamage);
        }
    }

    private bool isDamageVisible;

    public bool IsDamageVisible
    {
        get { return isDamageVisible; }
        set
        {
            isDamageVisible = value;
            NotifyProperty("IsDamageVisible", IsDamageVisible);
        }
    }

    /// <summary>
    /// Preferred-target text is shown as given. In Compare and Evolve modes a null value is
    /// replaced by a single dash.
    /// </summary>
    private string statPrefferedTarget;

    public string StatPrefferedTarget
    {
        get { return statPrefferedTarget; }
        set
        {
            statPrefferedTarget = value;
            NotifyProperty("StatPrefferedTarget", StatPrefferedTarget);
        }
    }

    /// <summary>
    /// Holds the right card's preferred target and is written only by ShowCompare.
    /// </summary>
    private string newStatPrefferedTarget;

    public string NewStatPrefferedTarget
    {
        get { return newStatPrefferedTarget; }
        set
        {
            newStatPrefferedTarget = value;
            NotifyProperty("NewStatPrefferedTarget", NewStatPrefferedTarget);
        }
    }

    private bool isPrefferedTargetVisible;

    public bool IsPrefferedTargetVisible
    {
        get { return isPrefferedTargetVisible; }
        set
        {
            isPrefferedTargetVisible = value;
            NotifyProperty("IsPrefferedTargetVisible", IsPrefferedTargetVisible);
        }
    }

    private string statAOE;

    public string StatAOE
    {
        get { return statAOE; }
        set
        {
            statAOE = value;
            NotifyProperty("StatAOE", StatAOE);
        }
    }

    private bool isAOEVisible;

    public bool IsAOEVisible
    {
        get { return isAOEVisible; }
        set
        {
            isAOEVisible = value;
            NotifyProperty("IsAOEVisible", IsAOEVisible);
        }
    }

    /// <summary>
    /// Holds a free-form statistic shown as text. Compare mode fills both StatOther and
    /// NewStatOther, while the other modes fill only StatOther.
    /// </summary>
    private string statOther;

    public string StatOther
    {
        get { return statOther; }
        set
        {
            statOther = value;
            NotifyProperty("StatOther", StatOther);
        }
    }

    private string newStatOther;

    public string NewStatOther
    {
        get { return newStatOther; }
        set
        {
            newStatOther = value;
            NotifyProperty("NewStatOther", NewStatOther);
        }
    }

    private bool isOtherVisible;

    public bool IsOtherVisible
    {
        get { return isOtherVisible; }
        set
        {
            isOtherVisible = value;
            NotifyProperty("IsOtherVisible", IsOtherVisible);
        }
    }

    /// <summary>
    /// Shown only in Compare mode; ShowInfo and RefreshEvolve both set it to false.
    /// </summary>
    private bool isNewOtherVisible;

    public bool IsNewOtherVisible
    {
        get { return isNewOtherVisible; }
        set
        {
            isNewOtherVisible = value;
            NotifyProperty("IsNewOtherVisible", IsNewOtherVisible);
        }
    }

    /// <summary>
    /// The description is filled in Info and Evolve modes only; ShowCompare switches it off.
    /// </summary>
    private string statDescription;

    public string StatDescription
    {
        get { return statDescription; }
        set
        {
            statDescription = value;
            NotifyProperty("StatDescription", StatDescription);
        }
    }

    private string statLongDescriptionWithSkill;

    public string StatLongDescriptionWithSkill
    {
        get { return statLongDescriptionWithSkill; }
        set
        {
            statLongDescriptionWithSkill = value;
            NotifyProperty("StatLongDescriptionWithSkill", StatLongDescriptionWithSkill);
        }
    }

    private bool isDescriptionVisible;

    public bool IsDescriptionVisible
    {
        get { return isDescriptionVisible; }
        set
        {
            isDescriptionVisible = value;
            NotifyProperty("IsDescriptionVisible", IsDescriptionVisible);
        }
    }

    private string statHealingRate;

    public string StatHealingRate
    {
        get { return statHealingRate; }
        set
        {
            statHealingRate = value;
            NotifyProperty("StatHealingRate", StatHealingRate);
        }
    }

    private bool isHealingRateVisible;

    public bool IsHealingRateVisible
    {
        get { return isHealingRateVisible; }
        set
        {
            isHealingRateVisible = value;
            NotifyProperty("IsHealingRateVisible", IsHealingRateVisible);
        }
    }

    private string statDamagePerSecond;

    public string StatDamagePerSecond
    {
        get { return statDamagePerSecond; }
        set
        {
            statDamagePerSecond = value;
            NotifyProperty("StatDamagePerSecond", StatDamagePerSecond);
        }
    }

    private bool isDamagePerSecondVisible;

    public bool IsDamagePerSecondVisible
    {
        get { return isDamagePerSecondVisible; }
        set
        {
            isDamagePerSecondVisible = value;
            NotifyProperty("IsDamagePerSecondVisible", IsDamagePerSecondVisible);
        }
    }

    private string statMovementSpeed;

    public string StatMovementSpeed
    {
        get { return statMovementSpeed; }
        set
        {
            statMovementSpeed = value;
            NotifyProperty("StatMovementSpeed", StatMovementSpeed);
        }
    }

    private bool isMovementSpeedVisible;

    public bool IsMovementSpeedVisible
    {
        get { return isMovementSpeedVisible; }
        set
        {
            isMovementSpeedVisible = value;
            NotifyProperty("IsMovementSpeedVisible", IsMovementSpeedVisible);
        }
    }

    private string statAttackSpeed;

    public string StatAttackSpeed
    {
        get { return statAttackSpeed; }
        set
        {
            statAttackSpeed = value;
            NotifyProperty("StatAttackSpeed", StatAttackSpeed);
        }
    }

    private bool isAttackSpeedVisible;

    public bool IsAttackSpeedVisible
    {
        get { return isAttackSpeedVisible; }
        set
        {
            isAttackSpeedVisible = value;
            NotifyProperty("IsAttackSpeedVisible", IsAttackSpeedVisible);
        }
    }

    /// <summary>
    /// The four bonus statistics are fractions that every formatter multiplies by 100, so 0.25
    /// displays as +25%.
    /// </summary>
    private string statHeroDMGPercBonus;

    public string StatHeroDMGPercBonus
    {
        get { return statHeroDMGPercBonus; }
        set
        {
            statHeroDMGPercBonus = value;
            NotifyProperty("StatHeroDMGPercBonus", StatHeroDMGPercBonus);
        }
    }

    private bool isHeroDMGPercBonusVisible;

    public bool IsHeroDMGPercBonusVisible
    {
        get { return isHeroDMGPercBonusVisible; }
        set
        {
            isHeroDMGPercBonusVisible = value;
            NotifyProperty("IsHeroDMGPercBonusVisible", IsHeroDMGPercBonusVisible);
        }
    }

    private string statHeroHPPercBonus;

    public string StatHeroHPPercBonus
    {
        get { return statHeroHPPercBonus; }
        set
        {
            statHeroHPPercBonus = value;
            NotifyProperty("StatHeroHPPercBonus", StatHeroHPPercBonus);
        }
    }

    private bool isHeroHPPercBonusVisible;

    public bool IsHeroHPPercBonusVisible
    {
        get { return isHeroHPPercBonusVisible; }
        set
        {
            isHeroHPPercBonusVisible = value;
            NotifyProperty("IsHeroHPPercBonusVisible", IsHeroHPPercBonusVisible);
        }
    }

    private string statUnitDMGPercBonus;

    public string StatUnitDMGPercBonus
    {
        get { return statUnitDMGPercBonus; }
        set
        {
            statUnitDMGPercBonus = value;
            NotifyProperty("StatUnitDMGPercBonus", StatUnitDMGPercBonus);
        }
    }

    private bool isUnitDMGPercBonusVisible;

    public bool IsUnitDMGPercBonusVisible
    {
        get { return isUnitDMGPercBonusVisible; }
        set
        {
            isUnitDMGPercBonusVisible = value;
            NotifyProperty("IsUnitDMGPercBonusVisible", IsUnitDMGPercBonusVisible);
        }
    }

    private string statUnitHPPercBonus;

    public string StatUnitHPPercBonus
    {
        get { return statUnitHPPercBonus; }
        set
        {
            statUnitHPPercBonus = value;
            NotifyProperty("StatUnitHPPercBonus", StatUnitHPPercBonus);
        }
    }

    private bool isUnitHPPercBonusVisible;

    public bool IsUnitHPPercBonusVisible
    {
        get { return isUnitHPPercBonusVisible; }
        set
        {
            isUnitHPPercBonusVisible = value;
            NotifyProperty("IsUnitHPPercBonusVisible", IsUnitHPPercBonusVisible);
        }
    }

    /// <summary>
    /// Info mode appends an s to the raw number, so 5 becomes 5s. Compare and Evolve modes use the
    /// float formatters without a unit.
    /// </summary>
    private string statSkillDuration;

    public string StatSkillDuration
    {
        get { return statSkillDuration; }
        set
        {
            statSkillDuration = value;
            NotifyProperty("StatSkillDuration", StatSkillDuration);
        }
    }

    private bool isSkillDuration;

    public bool IsSkillDuration
    {
        get { return isSkillDuration; }
        set
        {
            isSkillDuration = value;
            NotifyProperty("IsSkillDuration", IsSkillDuration);
        }
    }

    /// <summary>
    /// Starts true, so the change button is active until a Show method decides otherwise.
    /// </summary>
    private bool changeButtonEnabled = true;

    public bool ChangeButtonEnabled
    {
        get { return changeButtonEnabled; }
        set
        {
            changeButtonEnabled = value;
            NotifyProperty("ChangeButtonEnabled", ChangeButtonEnabled);
        }
    }

    /// <summary>
    /// In every shown assignment 1.0 goes with a disabled change button and 0 with an enabled one,
    /// so the two should be changed together.
    /// </summary>
    private float changeButtonGrayscaleProgress;

    public float ChangeButtonGrayscaleProgress
    {
        get { return changeButtonGrayscaleProgress; }
        set
        {
            changeButtonGrayscaleProgress = value;
            NotifyProperty("ChangeButtonGrayscaleProgress", ChangeButtonGrayscaleProgress);
        }
    }

    /// <summary>
    /// Every shown assignment writes opaque white, in both the enabled and the disabled branch.
    /// </summary>
    private Color changeButtonTextColor = new Color(1 ,1 , 1, 1);

    public Color ChangeButtonTextColor
    {
        get { return changeButtonTextColor; }
        set
        {
            changeButtonTextColor = value;
            NotifyProperty("ChangeButtonTextColor", ChangeButtonTextColor);
        }
    }

    /// <summary>
    /// True only in a deck-building comparison where the right card is already in the selected
    /// attack deck.
    /// </summary>
    private bool isUsedInDeckIconVisible;

    public bool IsUsedInDeckIconVisible
    {
        get { return isUsedInDeckIconVisible; }
        set
        {
            isUsedInDeckIconVisible = value;
            NotifyProperty("IsUsedInDeckIconVisible", IsUsedInDeckIconVisible);
        }
    }

    /// <summary>
    /// Only ShowCompareInDeckBuildingProcess sets this to true. SetWindowSpecificProperties forces
    /// it false in every non-Compare mode, and ShowCompareFromAlbum clears it explicitly.
    /// </summary>
    private bool isChangeButtonvisible;

    public bool IsChangeButtonvisible
    {
        get { return isChangeButtonvisible; }
        set
        {
            isChangeButtonvisible = value;
            NotifyProperty("IsChangeButtonvisible", IsChangeButtonvisible);
        }
    }

    /// <summary>
    /// RefreshEvolveButtonActivity keeps this in step with firstCard.CanUpgrade and isEvolving.
    /// StartEvolve also forces it false while a backend evolve request is pending.
    /// </summary>
    private bool isEvolveButtonEnabled;

    public bool IsEvolveButtonEnabled
    {
        get { return isEvolveButtonEnabled; }
        set
        {
            isEvolveButtonEnabled = value;
            NotifyProperty("IsEvolveButtonEnabled", IsEvolveButtonEnabled);
        }
    }

    /// <summary>
    /// True only when windowType is Evolve; it is recomputed every time Show runs.
    /// </summary>
    private bool isEvolveButtonVisible;

    public bool IsEvolveButtonVisible
    {
        get { return isEvolveButtonVisible; }
        set
        {
            isEvolveButtonVisible = value;
            NotifyProperty("IsEvolveButtonVisible", IsEvolveButtonVisible);
        }
    }

    /// <summary>
    /// Holds the gold cost followed by a TextMeshPro sprite tag for the gold icon, or the literal
    /// MAX when the card is at top rarity.
    /// </summary>
    private string upgradeCostText;

    public string UpgradeCostText
    {
        get { return upgradeCostText; }
        set
        {
            upgradeCostText = value;
            NotifyProperty("UpgradeCostText", UpgradeCostText);
        }
    }

    /// <summary>
    /// Starts as an empty string rather than null. It is filled with the localized rarity label, a
    /// colon and the localized rarity name, all upper-cased, in Info, shop and Evolve modes.
    /// </summary>
    private string cardRarity = string.Empty;

    public string CardRarity
    {
        get { return cardRarity; }
        set
        {
            cardRarity = value;
            NotifyProperty("CardRarity", CardRarity);
        }
    }

    /// <summary>
    /// Text of the form current / required, for example 40 / 100, or the localized MAX word when
    /// the card is at the last rarity. When current experience reaches GUIBuild.MaxCardExp, the
    /// left side is replaced by that MAX word.
    /// </summary>
    private string expProgressText;

    public string ExpProgressText
    {
        get { return expProgressText; }
        set
        {
            expProgressText = value;
            NotifyProperty("ExpProgressText", ExpProgressText);
        }
    }

    /// <summary>
    /// Shown in every mode except Compare.
    /// </summary>
    private bool isExpVisible;

    public bool IsExpVisible
    {
        get { return isExpVisible; }
        set
        {
            isExpVisible = value;
            NotifyProperty("IsExpVisible", IsExpVisible);
        }
    }

    /// <summary>
    /// These layout values are chosen by SetWindowSpecificProperties from the info or compare
    /// constants declared below. The misspelled name is also the NotifyProperty key, so it must
    /// stay in step with the string.
    /// </summary>
    private Vector3 firstCardPositon;

    public Vector3 FirstCardPositon
    {
        get { return firstCardPositon; }
        set
        {
            firstCardPositon = value;
            NotifyProperty("FirstCardPositon", FirstCardPositon);
        }
    }

    private Vector2 firstCardSize;

    public Vector2 FirstCardSize
    {
        get { return firstCardSize; }
        set
        {
            firstCardSize = value;
            NotifyProperty("FirstCardSize", FirstCardSize);
        }
    }

    private Vector3 statsPosition;

    public Vector3 StatsPosition
    {
        get { return statsPosition; }
        set
        {
            statsPosition = value;
            NotifyProperty("StatsPosition", StatsPosition);
        }
    }

    /// <summary>
    /// True only while windowType is Compare.
    /// </summary>
    private bool isInCompareMode;

    public bool IsInCompareMode
    {
        get { return isInCompareMode; }
        set
        {
            isInCompareMode = value;
            NotifyProperty("IsInCompareMode", IsInCompareMode);
        }
    }

    /// <summary>
    /// The hero skill fields describe the active skill stored at index 1 of the attacker's
    /// skillsCodeNames.
    /// </summary>
    private bool isHeroSkillVisible;

    public bool IsHeroSkillVisible
    {
        get { return isHeroSkillVisible; }
        set
        {
            isHeroSkillVisible = value;
            NotifyProperty("IsHeroSkillVisible", IsHeroSkillVisible);
        }
    }

    private Material heroSkillIconMaterial;

    public Material HeroSkillIconMaterial
    {
        get { return heroSkillIconMaterial; }
        set
        {
            heroSkillIconMaterial = value;
            NotifyProperty("HeroSkillIconMaterial", HeroSkillIconMaterial);
        }
    }

    private string heroSkillName;

    public string HeroSkillName
    {
        get { return heroSkillName; }
        set
        {
            heroSkillName = value;
            NotifyProperty("HeroSkillName", HeroSkillName);
        }
    }

    private string heroSkillDescription;

    public string HeroSkillDescription
    {
        get { return heroSkillDescription; }
        set
        {
            heroSkillDescription = value;
            NotifyProperty("HeroSkillDescription", HeroSkillDescription);
        }
    }

    /// <summary>
    /// The Second hero skill fields describe the right card and are written only by ShowCompare;
    /// Info and Evolve modes hide them.
    /// </summary>
    private bool isSecondHeroSkillVisible;

    public bool IsSecondHeroSkillVisible
    {
        get { return isSecondHeroSkillVisible; }
        set
        {
            isSecondHeroSkillVisible = value;
            NotifyProperty("IsSecondHeroSkillVisible", IsSecondHeroSkillVisible);
        }
    }

    private Material secondHeroSkillIconMaterial;

    public Material SecondHeroSkillIconMaterial
    {
        get { return secondHeroSkillIconMaterial; }
        set
        {
            secondHeroSkillIconMaterial = value;
            NotifyProperty("SecondHeroSkillIconMaterial", SecondHeroSkillIconMaterial);
        }
    }

    private string secondHeroSkillName;

    public string SecondHeroSkillName
    {
        get { return secondHeroSkillName; }
        set
        {
            secondHeroSkillName = value;
            NotifyProperty("SecondHeroSkillName", SecondHeroSkillName);
        }
    }

    private string secondHeroSkillDescription;

    public string SecondHeroSkillDescription
    {
        get { return secondHeroSkillDescription; }
        set
        {
            secondHeroSkillDescription = value;
            NotifyProperty("SecondHeroSkillDescription", SecondHeroSkillDescription);
        }
    }

    /// <summary>
    /// The passive skill fields use index 2 of skillsCodeNames.
    /// </summary>
    private bool isHeroPassiveSkillVisible;

    public bool IsHeroPassiveSkillVisible
    {
        get { return isHeroPassiveSkillVisible; }
        set
        {
            isHeroPassiveSkillVisible = value;
            NotifyProperty("IsHeroPassiveSkillVisible", IsHeroPassiveSkillVisible);
        }
    }

    private string heroPassiveSkillName;

    public string HeroPassiveSkillName
    {
        get { return heroPassiveSkillName; }
        set
        {
            heroPassiveSkillName = value;
            NotifyProperty("HeroPassiveSkillName", HeroPassiveSkillName);
        }
    }

    private string heroPassiveSkillDescription;

    public string HeroPassiveSkillDescription
    {
        get { return heroPassiveSkillDescription; }
        set
        {
            heroPassiveSkillDescription = value;
            NotifyProperty("HeroPassiveSkillDescription", HeroPassiveSkillDescription);
        }
    }

    private bool isSecondHeroPassiveSkillVisible;

    public bool IsSecondHeroPassiveSkillVisible
    {
        get { return isSecondHeroPassiveSkillVisible; }
        set
        {
            isSecondHeroPassiveSkillVisible = value;
            NotifyProperty("IsSecondHeroPassiveSkillVisible", IsSecondHeroPassiveSkillVisible);
        }
    }

    private string secondHeroPassiveSkillName;

    public string SecondHeroPassiveSkillName
    {
        get { return secondHeroPassiveSkillName; }
        set
        {
            secondHeroPassiveSkillName = value;
            NotifyProperty("SecondHeroPassiveSkillName", SecondHeroPassiveSkillName);
        }
    }

    private string secondHeroPassiveSkillDescription;

    public string SecondHeroPassiveSkillDescription
    {
        get { return secondHeroPassiveSkillDescription; }
        set
        {
            secondHeroPassiveSkillDescription = value;
            NotifyProperty("SecondHeroPassiveSkillDescription", SecondHeroPassiveSkillDescription);
        }
    }

    /// <summary>
    /// ShowShopConfirmation sets this, and Show then recomputes it from windowType each time it
    /// runs. As a result it is true only in ShopCardConfirmation mode.
    /// </summary>
    private bool isShownAsPaymentConfirmation;

    public bool IsShownAsPaymentConfirmation
    {
        get { return isShownAsPaymentConfirmation; }
        set
        {
            isShownAsPaymentConfirmation = value;
            NotifyProperty("IsShownAsPaymentConfirmation", IsShownAsPaymentConfirmation);
        }
    }

    /// <summary>
    /// The price strings are copied as given from the shop item.
    /// </summary>
    private string priceText;

    public string PriceText
    {
        get { return priceText; }
        set
        {
            priceText = value;
            NotifyProperty("PriceText", PriceText);
        }
    }

    private bool isDiscounted;

    public bool IsDiscounted
    {
        get { return isDiscounted; }
        set
        {
            isDiscounted = value;
            NotifyProperty("IsDiscounted", IsDiscounted);
        }
    }

    /// <summary>
    /// DiscountPercent and OldPrice are written only when IsDiscounted is true. An item without a
    /// discount therefore leaves the previous values in these fields.
    /// </summary>
    private string discountPercent;

    public string DiscountPercent
    {
        get { return discountPercent; }
        set
        {
            discountPercent = value;
            NotifyProperty("DiscountPercent", DiscountPercent);
        }
    }

    private string oldPrice;

    public string OldPrice
    {
        get { return oldPrice; }
        set
        {
            oldPrice = value;
            NotifyProperty("OldPrice", OldPrice);
        }
    }

    /// <summary>
    /// Unit skill descriptions appear only in Compare mode and only when the left card is a Unit.
    /// Info and Evolve modes switch both off.
    /// </summary>
    private bool isUnitSkillDescriptionVisible;

    public bool IsUnitSkillDescriptionVisible
    {
        get { return isUnitSkillDescriptionVisible; }
        set
        {
            isUnitSkillDescriptionVisible = value;
            NotifyProperty("IsUnitSkillDescriptionVisible", IsUnitSkillDescriptionVisible);
        }
    }

    private string unitSkillDescription;

    public string UnitSkillDescription
    {
        get { return unitSkillDescription; }
        set
        {
            unitSkillDescription = value;
            NotifyProperty("UnitSkillDescription", UnitSkillDescription);
        }
    }

    private bool isSecondUnitSkillDescriptionVisible;

    public bool IsSecondUnitSkillDescriptionVisible
    {
        get { return isSecondUnitSkillDescriptionVisible; }
        set
        {
            isSecondUnitSkillDescriptionVisible = value;
            NotifyProperty("IsSecondUnitSkillDescriptionVisible", IsSecondUnitSkillDescriptionVisible);
        }
    }

    private string secondUnitSkillDescription;

    public string SecondUnitSkillDescription
    {
        get { return secondUnitSkillDescription; }
        set
        {
            secondUnitSkillDescription = value;
            NotifyProperty("SecondUnitSkillDescription", SecondUnitSkillDescription);
        }
    }

    /// <summary>
    /// The unit type icon is IconLandUnit when the entity has the LandUnit category and IconAirUnit
    /// in every other case.
    /// </summary>
    private bool isUnitTypeIconVisible;

    public bool IsUnitTypeIconVisible
    {
        get { return isUnitTypeIconVisible; }
        set
        {
            isUnitTypeIconVisible = value;
            NotifyProperty("IsUnitTypeIconVisible", IsUnitTypeIconVisible);
        }
    }

    private Sprite unitTypeIconSprite;

    public Sprite UnitTypeIconSprite
    {
        get { return unitTypeIconSprite; }
        set
        {
            unitTypeIconSprite = value;
            NotifyProperty("UnitTypeIconSprite", UnitTypeIconSprite);
        }
    }

    private bool isSecondUnitTypeIconVisible;

    public bool IsSecondUnitTypeIconVisible
    {
        get { return isSecondUnitTypeIconVisible; }
        set
        {
            isSecondUnitTypeIconVisible = value;
            NotifyProperty("IsSecondUnitTypeIconVisible", IsSecondUnitTypeIconVisible);
        }
    }

    private Sprite secondUnitTypeIconSprite;

    public Sprite SecondUnitTypeIconSprite
    {
        get { return secondUnitTypeIconSprite; }
        set
        {
            secondUnitTypeIconSprite = value;
            NotifyProperty("SecondUnitTypeIconSprite", SecondUnitTypeIconSprite);
        }
    }

    /// <summary>
    /// The fraction skill fields come from the first entry of the unit's
    /// EntityFractionInfo.fractionSkillCodeNames. They are visible only when that list exists and
    /// is non-empty.
    /// </summary>
    private bool isUnitFractionSkillVisible;

    public bool IsUnitFractionSkillVisible
    {
        get { return isUnitFractionSkillVisible; }
        set
        {
            isUnitFractionSkillVisible = value;
            NotifyProperty("IsUnitFractionSkillVisible", IsUnitFractionSkillVisible);
        }
    }

    private string unitFractionSkillName;

    public string UnitFractionSkillName
    {
        get { return unitFractionSkillName; }
        set
        {
            unitFractionSkillName = value;
            NotifyProperty("UnitFractionSkillName", UnitFractionSkillName);
        }
    }

    private Sprite unitFractionSkillSprite;

    public Sprite UnitFractionSkillSprite
    {
        get { return unitFractionSkillSprite; }
        set
        {
            unitFractionSkillSprite = value;
            NotifyProperty("UnitFractionSkillSprite", UnitFractionSkillSprite);
        }
    }

    private bool isSecondUnitFractionSkillVisible;

    public bool IsSecondUnitFractionSkillVisible
    {
        get { return isSecondUnitFractionSkillVisible; }
        set
        {
            isSecondUnitFractionSkillVisible = value;
            NotifyProperty("IsSecondUnitFractionSkillVisible", IsSecondUnitFractionSkillVisible);
        }
    }

    private string secondUnitFractionSkillName;

    public string SecondUnitFractionSkillName
    {
        get { return secondUnitFractionSkillName; }
        set
        {
            secondUnitFractionSkillName = value;
            NotifyProperty("SecondUnitFractionSkillName", SecondUnitFractionSkillName);
        }
    }

    private Sprite secondUnitFractionSkillSprite;

    public Sprite SecondUnitFractionSkillSprite
    {
        get { return secondUnitFractionSkillSprite; }
        set
        {
            secondUnitFractionSkillSprite = value;
            NotifyProperty("SecondUnitFractionSkillSprite", SecondUnitFractionSkillSprite);
        }
    }

    #endregion

    /// <summary>
    /// The mode chosen by the last public Show method. Show, Hide and ResetViewType all branch on
    /// it, so it must be set before Show is called.
    /// </summary>
    private CardWindowType windowType;
    /// <summary>
    /// The card being shown or evolved, or the left card in Compare mode. Hide sets it to null in
    /// each handled mode, so handlers that read it are valid only while the window is open.
    /// </summary>
    private LinkedCard firstCard;
    /// <summary>
    /// The right card in Compare mode: the one AddToDeckOnClick swaps in and
    /// HandleChangeInactiveClick inspects.
    /// </summary>
    private LinkedCard secondCard;
    /// <summary>
    /// The gold price of the next evolve. RefreshEvolve recomputes it only while the card is below
    /// max rarity, and OnUpgradeClick reads it.
    /// </summary>
    private int upgradeCost;

    /// <summary>
    /// The info and compare layouts differ in the card's x position and the stats' x position; the
    /// card size is the same in both.
    /// </summary>
    private Vector3 infoCardPosition = new Vector3(-464f, 98f);
    private Vector3 compareCardPosition = new Vector3(-695f, 98f);
    private Vector2 infoCardSize = new Vector2(449f, 653f);
    private Vector2 compareCardSize = new Vector2(449f, 653f);
    private Vector3 infoStatsPosition = new Vector3(297f, -20f);
    private Vector3 compareStatsPosition = new Vector3(0f, -20f);
    /// <summary>
    /// These faction display positions are written to the RPS RectTransform.anchoredPosition: one
    /// position for Info and Evolve, and one per side for Compare.
    /// </summary>
    private Vector3 infoRPSPosition = new Vector3(-444f, -378f);
    private Vector3 compareRPS1Position = new Vector3(-685f, -378f);
    private Vector3 compareRPS2Position = new Vector3(704f, -378f);

    /// <summary>
    /// Hex RGBA strings inserted into TextMeshPro color tags. Green marks a better or increased
    /// value, and red a worse or missing one.
    /// </summary>
    private const string redColor = "B76D54FF";
    private const string greenColor = "3E9945FF";

    /// <summary>
    /// Card views that Initialize finds under the OldCard and NewCard objects.
    /// </summary>
    private GUICardBase firstCardBase;
    private GUICardBase secondCardBase;

    /// <summary>
    /// Faction displays; rpsRight is hidden outside Compare mode.
    /// </summary>
    private GUIRPS rpsLeft;
    private GUIRPS rpsRight;

    /// <summary>
    /// Records which window opened this popup in Info and Evolve modes. Hide uses it to choose
    /// which ESC action to restore.
    /// </summary>
    private ParentWindow parent;

    /// <summary>
    /// Parts of the evolve effect found in Initialize. The animator runs the sequence, and the
    /// event handler calls back into this class as each step ends.
    /// </summary>
    private EvolveEffectController evolveEffectController;
    private Animator evolveAnimator;
    private CardUpgradeAnimationEventHandler cardUpgradeAnimationEventHandler;

    /// <summary>
    /// True from sending the evolve request until either backend callback runs. StartEvolve and the
    /// throbber's condition both read it.
    /// </summary>
    private bool isWaitingForResponse;
    /// <summary>
    /// Becomes true once the throbber has been started for a slow reply. This tells the failure
    /// callback to leave closing the window to the throbber's completion callback.
    /// </summary>
    private bool throbberLoaded;

    /// <summary>
    /// True from the start of the evolve animation until the flash finishes. While it is set, Hide
    /// returns without closing and the evolve button stays disabled.
    /// </summary>
    private bool isEvolving;
    public bool IsEvolving { get { return isEvolving; } }

    /// <summary>
    /// The shop item and completion callback, kept so that OnConfirmationClicked can pass them on.
    /// </summary>
    private GUIBuildShopItem shopItem;
    private System.Action onPurchaseCompletedCallback;

    /// <summary>
    /// Counts successful evolves since the last Show. Hide checks it to decide whether to run
    /// achievement checks.
    /// </summary>
    private int cardsEveolved;

    #region VIEW_CONTROL

    /// <summary>
    /// Must run before any Show method, because every mode uses the card views and RPS displays
    /// cached here. Card views are matched by their parent's name and RPS displays by their own
    /// name; Enumerable.First throws InvalidOperationException if a match is missing. The RPS
    /// search includes inactive children, but the card view search does not. Finally, the two
    /// evolve animation callbacks are handed to CardUpgradeAnimationEventHandler.
    /// </summary>
    public void Initialize()
    {
        GUICardBase[] cardBases = gameObject.GetComponentsInChildren<GUICardBase>();
        firstCardBase = cardBases.First(obj => obj.transform.parent.name == "OldCard");
        secondCardBase = cardBases.First(obj => obj.transform.parent.name == "NewCard");
        GUIRPS[] rpsDisplays = gameObject.GetComponentsInChildren<GUIRPS>(true);
        rpsLeft = rpsDisplays.First(obj => obj.name == "RPSLeft");
        rpsRight = rpsDisplays.First(obj => obj.name == "RPSRight");
        evolveEffectController = gameObject.GetComponentInChildren<EvolveEffectController>();
        evolveAnimator = gameObject.GetComponent<Animator>();
        cardUpgradeAnimationEventHandler = gameObject.GetComponent<CardUpgradeAnimationEventHandler>();
        cardUpgradeAnimationEventHandler.Init(OnEvolveEffectFinished, OnEvolveEffectScaleFinished);
    }

    /// <summary>
    /// Album comparison: the change button is hidden and greyed out, so the user can only view the
    /// two cards. The change-button state is set before ShowCompare, whose Show call keeps it
    /// because windowType is already Compare.
    /// </summary>
    public void ShowCompareFromAlbum(LinkedCard firstCard, LinkedCard secondCard)
    {
        windowType = CardWindowType.Compare;
        IsChangeButtonvisible = false;
        IsUsedInDeckIconVisible = false;
        ChangeButtonGrayscaleProgress = 1.0f;
        ChangeButtonEnabled = false;
        ChangeButtonTextColor = new Color(1, 1, 1, 1);
        ShowCompare(firstCard, secondCard);
    }

    /// <summary>
    /// Deck-building comparison: shows the change button and stores the deck type and index that
    /// AddToDeckOnClick later passes to ChangeCard.
    /// </summary>
    public void ShowCompareInDeckBuildingProcess(LinkedCard firstCard, LinkedCard secondCard, GUIBuildDeckBuilderMenu.DeckType deckType, int deckIndex)
    {
        windowType = CardWindowType.Compare;
        IsChangeButtonvisible = true;
        editedDeckType = deckType;
        editedDeckIndex = deckIndex;

        // The swap is blocked when the right card is already in the selected attack deck or is not
        // owned, and only the first reason shows the used-in-deck icon. For example, an owned card
        // already in that deck gets the icon and a greyed, disabled button, while an unowned card
        // gets the greyed button without the icon.
        if (secondCard.IsUsedInDeck(GUIBuildDeckBuilderMenu.selectedAttackDeck) || !secondCard.IsOwned)
        {
            IsUsedInDeckIconVisible = secondCard.IsUsedInDeck(GUIBuildDeckBuilderMenu.selectedAttackDeck);
            ChangeButtonGrayscaleProgress = 1.0f;
            ChangeButtonEnabled = false;
            ChangeButtonTextColor = new Color(1, 1, 1, 1);
        }
        else
        {
            IsUsedInDeckIconVisible = false;
            ChangeButtonGrayscaleProgress = 0;
            ChangeButtonEnabled = true;
            ChangeButtonTextColor = new Color(1, 1, 1, 1);
        }
        ShowCompare(firstCard, secondCard);
    }

    /// <summary>
    /// Fills every Compare-mode field from the two cards' statistics. Most rows appear when either
    /// card has the statistic. Their text comes from GetComparedFloatString or its percentage and
    /// range variants, which colour the right card's value against the left's. Show runs first so
    /// the layout switches to compare positions before the text is written, and ESC is registered
    /// last so that it closes this window.
    /// </summary>
    private void ShowCompare(LinkedCard firstCard, LinkedCard secondCard)
    {
        Show();
        this.firstCard = firstCard;
        GameCard oldGameCard = this.firstCard.GetGameCard();

        this.secondCard = secondCard;
        GameCard newGameCard = this.secondCard.GetGameCard();

        string cardPackageName = oldGameCard.PackageName;
        string newCardPackageName = newGameCard.PackageName;

        CardName = LocalizationService.Instance.Get(Card.AnyToLocalizationKey(oldGameCard.codeName));
        NewCardName = LocalizationService.Instance.Get(Card.AnyToLocalizationKey(newGameCard.codeName));

        // Mismatched categories are only logged; the comparison still goes on with whatever rows
        // the two cards have.
        if (oldGameCard.category != newGameCard.category)
        {
            Debug.LogError("Selected cards' categories don't match!");
        }

        GUIStatistic stat1 = oldGameCard.GetStatistic(CardStatisticType.Health);
        GUIStatistic stat2 = newGameCard.GetStatistic(CardStatisticType.Health);

        bool visibility = stat1.available || stat2.available;
        IsHPVisible = visibility;
        if (visibility)
        {
            StatHP = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Mana);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Mana);
        // Both card views are refreshed from their game cards before the remaining rows are
        // written.
        firstCardBase.UpdateWithGameCard(oldGameCard);
        secondCardBase.UpdateWithGameCard(newGameCard);

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Count);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Count);

        visibility = stat1.available || stat2.available;
        IsCountVisible = visibility;

        if (visibility)
        {
            StatCount = GetComparedFloatString(stat1.available, stat1.GetValue<int>(), stat2.available, stat2.GetValue<int>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Range);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Range);
        // Unlike most rows, Range visibility depends only on the left card.
        visibility = stat1.available;
        IsRangeVisible = visibility;
		if (visibility) {
			StatRange = GetComparedRangeString (stat1.available, stat1.GetValue<string> (), stat2.available, stat2.GetValue<string> ());
		}

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Damage);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Damage);

        visibility = stat1.available || stat2.available;
        IsDamageVisible = visibility;

        if (visibility)
        {
            StatDamage = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.PreferredTarget);
        stat2 = newGameCard.GetStatistic(CardStatisticType.PreferredTarget);

        visibility = stat1.available || stat2.available;
        IsPrefferedTargetVisible = visibility;

        if (visibility)
        {
            // Preferred target is text, so each side is written separately instead of through a
            // formatter, and a null value becomes a dash.
            StatPrefferedTarget = stat1.GetValue<string>() == null ? "-" : stat1.GetValue<string>();
            NewStatPrefferedTarget = stat2.GetValue<string>() == null ? "-" : stat2.GetValue<string>();
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.AreaOfEffect);
        stat2 = newGameCard.GetStatistic(CardStatisticType.AreaOfEffect);

        visibility = stat1.available || stat2.available;
        IsAOEVisible = visibility;

        if (visibility)
        {
            StatAOE = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.HealingRate);
        stat2 = newGameCard.GetStatistic(CardStatisticType.HealingRate);

        visibility = stat1.available || stat2.available;
        IsHealingRateVisible = visibility;

        if (visibility)
        {
            StatHealingRate = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.AttackSpeed);
        stat2 = newGameCard.GetStatistic(CardStatisticType.AttackSpeed);

        visibility = stat1.available || stat2.available;
        IsAttackSpeedVisible = visibility;

        if (visibility)
        {
            StatAttackSpeed = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.DamagePerSecond);
        stat2 = newGameCard.GetStatistic(CardStatisticType.DamagePerSecond);

        visibility = stat1.available || stat2.available;
        IsDamagePerSecondVisible = visibility;

        if (visibility)
        {
            StatDamagePerSecond = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.MovementSpeed);
        stat2 = newGameCard.GetStatistic(CardStatisticType.MovementSpeed);

        visibility = stat1.available || stat2.available;
        IsMovementSpeedVisible = visibility;

        if (visibility)
        {
            StatMovementSpeed = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.HeroDMGPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.HeroDMGPercBonus);

        visibility = stat1.available || stat2.available;
        IsHeroDMGPercBonusVisible = visibility;

        if (visibility)
        {
            // Bonus rows use the percentage formatter. For example, 0.25 and 0.5 become +25%, the
            // arrow sprite, and a green +50%.
            StatHeroDMGPercBonus = GetComparedFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.HeroHPPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.HeroHPPercBonus);

        visibility = stat1.available || stat2.available;
        IsHeroHPPercBonusVisible = visibility;

        if (visibility)
        {
            StatHeroHPPercBonus = GetComparedFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.UnitsDMGPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.UnitsDMGPercBonus);

        visibility = stat1.available || stat2.available;
        IsUnitDMGPercBonusVisible = visibility;

        if (visibility)
        {
            StatUnitDMGPercBonus = GetComparedFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.UnitsHPPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.UnitsHPPercBonus);

        visibility = stat1.available || stat2.available;
        IsUnitHPPercBonusVisible = visibility;

        if (visibility)
        {
            StatUnitHPPercBonus = GetComparedFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.SkillDuration);
        stat2 = newGameCard.GetStatistic(CardStatisticType.SkillDuration);

        visibility = stat1.available || stat2.available;
        IsSkillDuration = visibility;
        if (visibility)
        {
            StatSkillDuration = GetComparedFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Other);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Other);

		visibility = stat1.available || stat2.available;
		// Other is a text row shown for both cards, so its two visibility flags always match here.
		IsNewOtherVisible = visibility;
		IsOtherVisible = visibility;

		if (visibility) {
			StatOther = stat1.GetValue<string>() == null ? "-" : stat1.GetValue<string>();
			NewStatOther = stat2.GetValue<string>() == null ? "-" : stat2.GetValue<string>();
		}

        IsSecondHeroSkillVisible = false;
        // Hero skill rows appear if either card has a hero skill, but each side then reads
        // skillsCodeNames[1] from its own card's AttackerInitData. Both cards are therefore
        // expected to be heroes with that entry.
        visibility = oldGameCard.HasHeroSkill() || newGameCard.HasHeroSkill();
        IsSecondHeroSkillVisible = visibility;
        IsHeroSkillVisible = visibility;

        if (IsHeroSkillVisible)
        {
            var skillBaseCodeName = Card.SkillToBaseCodeName((oldGameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[1]);
            HeroSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_SKILL_{0}_NAME", skillBaseCodeName)));
            HeroSkillDescription = GetHeroSkillDescription(oldGameCard);
            // The icon material is looked up by the skill's base code name in MaterialsManager's
            // grayscale-off collection.
            HeroSkillIconMaterial = MaterialsManager.instance.cardsMaterialsGrayScaleOff[skillBaseCodeName];

            var skillBaseCodeName2 = Card.SkillToBaseCodeName((newGameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[1]);
            SecondHeroSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_SKILL_{0}_NAME", skillBaseCodeName2)));
            SecondHeroSkillDescription = GetHeroSkillDescription(newGameCard);
            SecondHeroSkillIconMaterial = MaterialsManager.instance.cardsMaterialsGrayScaleOff[skillBaseCodeName2];
        }

        visibility = oldGameCard.HasHeroPassiveSkill() || newGameCard.HasHeroPassiveSkill();
        IsSecondHeroPassiveSkillVisible = visibility;
        IsHeroPassiveSkillVisible = visibility;

        if (IsHeroPassiveSkillVisible)
        {
            var skillBaseCodeName = Card.SkillToBaseCodeName((oldGameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[2]);
            HeroPassiveSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_PASSIVE_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_PASSIVE_SKILL_{0}_NAME", skillBaseCodeName)));
            HeroPassiveSkillDescription = GetHeroPassiveSkillDescription(oldGameCard);

            var skillBaseCodeName2 = Card.SkillToBaseCodeName((newGameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[2]);
            SecondHeroPassiveSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_PASSIVE_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_PASSIVE_SKILL_{0}_NAME", skillBaseCodeName2)));
            SecondHeroPassiveSkillDescription = GetHeroPassiveSkillDescription(newGameCard);
        }

        IsDescriptionVisible = false;
        // Unit skill descriptions and unit type icons depend only on the left card being a Unit,
        // and both sides are filled together.
        visibility = oldGameCard.category == CardCategory.Unit;
        IsSecondUnitSkillDescriptionVisible = visibility;
        IsUnitSkillDescriptionVisible = visibility;

        if (IsUnitSkillDescriptionVisible)
        {
            // The localization key is built by turning the package name into a card code name,
            // reducing it to its simple and then its base form, and wrapping that as
            // CARD_{name}_SKILL.
            UnitSkillDescription = LocalizationService.Instance.Get(string.Format("CARD_{0}_SKILL", Card.CardToBaseCodeName(Card.CardToSimpleCodeName(Card.SkillToCardCodeName(cardPackageName)))));
            SecondUnitSkillDescription = LocalizationService.Instance.Get(string.Format("CARD_{0}_SKILL", Card.CardToBaseCodeName(Card.CardToSimpleCodeName(Card.SkillToCardCodeName(newCardPackageName)))));
        }

        EntityFractionInfo barrack = null;

        // Each side looks up its own fraction info by its entity's fraction, so the left and right
        // fraction skills are decided independently.
        if (oldGameCard.category == CardCategory.Unit)
        {
            barrack = InitDataManager.instance.FractionInfos.Find(fractionInfo => fractionInfo.source == oldGameCard.EntityInitData.fraction);
            IsUnitFractionSkillVisible = barrack.fractionSkillCodeNames != null && barrack.fractionSkillCodeNames.Count > 0;
            if (IsUnitFractionSkillVisible)
            {
                var fractionSkill = Card.SkillToBaseCodeName(barrack.fractionSkillCodeNames[0]);
                UnitFractionSkillName = LocalizationService.Instance.Get("CARD_STAT_FRACTION_SKILL_" + fractionSkill);
                UnitFractionSkillSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("UnitFractionSkill_" + fractionSkill);
            }
        }
        else { IsUnitFractionSkillVisible = false; }

        if (newGameCard.category == CardCategory.Unit)
        {
            barrack = InitDataManager.instance.FractionInfos.Find(fractionInfo => fractionInfo.source == newGameCard.EntityInitData.fraction);
            IsSecondUnitFractionSkillVisible = barrack.fractionSkillCodeNames != null && barrack.fractionSkillCodeNames.Count > 0;
            if (IsSecondUnitFractionSkillVisible)
            {
                var fractionSkill = Card.SkillToBaseCodeName(barrack.fractionSkillCodeNames[0]);
                SecondUnitFractionSkillName = LocalizationService.Instance.Get("CARD_STAT_FRACTION_SKILL_" + fractionSkill);
                SecondUnitFractionSkillSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("UnitFractionSkill_" + fractionSkill);
            }
        }
        else { IsSecondUnitFractionSkillVisible = false; }

        visibility = oldGameCard.category == CardCategory.Unit;
        IsSecondUnitTypeIconVisible = visibility;
        IsUnitTypeIconVisible = visibility;

        if (IsUnitTypeIconVisible)
        {
            UnitTypeIconSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(oldGameCard.EntityInitData.entityCategories.Contains(EntityCategory.LandUnit) ? "IconLandUnit" : "IconAirUnit");
            SecondUnitTypeIconSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(newGameCard.EntityInitData.entityCategories.Contains(EntityCategory.LandUnit) ? "IconLandUnit" : "IconAirUnit");
        }

        // A faction display is shown for anything that has entity data and is not a Building. The
        // left and right displays are placed at the compare positions.
        if (oldGameCard.EntityInitData != null && oldGameCard.category != CardCategory.Building)
        {
            rpsLeft.RectTransform.anchoredPosition = compareRPS1Position;
            rpsLeft.ShowFaction(oldGameCard.EntityInitData.fraction);
        }
        else
            rpsLeft.Hide();
        if (newGameCard.EntityInitData != null && newGameCard.category != CardCategory.Building)
        {
            rpsRight.RectTransform.anchoredPosition = compareRPS2Position;
            rpsRight.ShowFaction(newGameCard.EntityInitData.fraction);
        }
        else
            rpsRight.Hide();

        // ESC is registered after the view is filled; Hide later replaces it with the parent
        // window's ESC action.
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }
    #endregion

    #region EVOLVE
    /// <summary>
    /// Evolve mode keeps only firstCard, and RefreshEvolve compares it with its next-rarity card.
    /// The parent decides which ESC action Hide restores.
    /// </summary>
    public void ShowEvolve(LinkedCard card, ParentWindow parent = ParentWindow.None)
    {
        windowType = CardWindowType.Evolve;
        Show();
        this.parent = parent;
        firstCard = card;
        RefreshEvolve();
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }
    #endregion

    #region SHOP
    /// <summary>
    /// Shows the card being sold in the single-card Info layout, with the price fields copied from
    /// the shop item. Because windowType is set before ShowInfo calls Show, the layout marks the
    /// window as a payment confirmation.
    /// </summary>
    public void ShowShopConfirmation(GUIBuildShopItem shopItem, System.Action onPurchaseCompleted = null)
    {
        windowType = CardWindowType.ShopCardConfirmation;
        IsShownAsPaymentConfirmation = true;
        this.shopItem = shopItem;
        onPurchaseCompletedCallback = onPurchaseCompleted;

        PriceText = shopItem.PriceText;
        IsDiscounted = shopItem.IsDiscounted;
        if (IsDiscounted)
        {
            DiscountPercent = shopItem.DiscountPercent;
            OldPrice = shopItem.OldPrice;
        }

        // ShopItemData is cast directly to ShopItemCard, so any other item type throws
        // InvalidCastException here. The card is looked up by the item's codeName and wrapped in a
        // new LinkedCard.
        LinkedCard card = new LinkedCard(InitDataManager.instance.FindGameCard(((ShopItemCard)shopItem.ShopItemData).codeName));

        ShowInfo(card);
    }

    /// <summary>
    /// Hands the purchase to ShopManager, passing the stored shop item, this window and the stored
    /// callback.
    /// </summary>
    public void OnConfirmationClicked()
    {
        PersistentSingleton<ShopManager>.instance.OnShopItemConfirmationClicked(shopItem, this, onPurchaseCompletedCallback);
    }
    #endregion

    #region INFO
    /// <summary>
    /// Shows plain card details. The parent is stored for Hide, and ESC is registered after the
    /// view is filled.
    /// </summary>
    public void ShowCardInfo(LinkedCard card, ParentWindow parent = ParentWindow.None)
    {
        windowType = CardWindowType.Info;
        this.parent = parent;

        ShowInfo(card);
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }

    /// <summary>
    /// Fills the single-card layout. Each statistic row is shown exactly when the card has that
    /// statistic, and its text is the raw value. The exceptions are the bonus rows, written as +N%
    /// after multiplying by 100, and skill duration, written with an s suffix. All second-card rows
    /// are switched off and the right faction display is hidden.
    /// </summary>
    private void ShowInfo(LinkedCard card)
    {
        Show();
        firstCard = card;
        GameCard gameCard = firstCard.GetGameCard();
        if (gameCard.category == CardCategory.InventoryItem)
        {
            IsHPVisible = false;
            IsCountVisible = false;
            IsRangeVisible = false;
            IsDamageVisible = false;
            IsPrefferedTargetVisible = false;
            IsAOEVisible = false;
            IsHealingRateVisible = false;
            IsAttackSpeedVisible = false;
            IsDamagePerSecondVisible = false;
            IsMovementSpeedVisible = false;
            IsOtherVisible = false;
            IsDescriptionVisible = false;
        }

        if (gameCard.category != CardCategory.InventoryItem)
        {
            IsHPVisible = false;
            IsDamageVisible = false;
        }

        if (gameCard != null)
        {
            GUIStatistic gameCardStatistic;
            string cardPackageName = gameCard.PackageName;
            CardName = LocalizationService.Instance.Get(Card.AnyToLocalizationKey(gameCard.codeName));

            // An empty name is only logged; the rest of the view is still filled.
            if (CardName.IsNullOrEmpty())
            {
                Debug.LogError("Get CardName by LocalizationService failed , gameCard.codeName = " + gameCard.codeName);
            }

            CardRarity = LocalizationService.Instance.Get("CARD_STAT_RARITY").ToUpper() + ": " + LocalizationService.Instance.Get("RARITY_" + gameCard.rarity.ToString().ToUpper()).ToUpper();
            // A next rarity exists when the rarity's integer value is below the number of Rarity
            // names minus one. With five names, rarity 3 reads XpCardCosts[4] and rarity 4 shows
            // MAX. This relies on the enum's values running 0, 1, 2 and so on.
            if ((int)card.Card.rarity < System.Enum.GetNames(typeof(Rarity)).Length - 1)
            {
                var nextRarityCost = InitDataManager.instance.XpCardCosts[(int)card.Card.rarity + 1].xpEvolveCost;

                var currentXpForCardStat = card.UserCard == null ? 0 : card.UserCard.Experience;
                var currentCardExpStr = currentXpForCardStat.ToString();
                // The custom numeric format "#" prints no digits for zero, so a required cost of 0
                // leaves the right side of the text empty.
                var nextRarityCostStr = nextRarityCost.ToString("#");

                // With 40 experience and a cost of 100 the text is 40 / 100. Experience at or
                // above GUIBuild.MaxCardExp shows the MAX word on the left instead.
                ExpProgressText = (currentXpForCardStat >= GUIBuild.MaxCardExp ? LocalizationService.Instance.Get("OTHER_MAX").ToUpper() : currentCardExpStr) + " / " + nextRarityCostStr;
            }
            else
            {
                ExpProgressText = LocalizationService.Instance.Get("OTHER_MAX").ToUpper();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Health);
            bool visibility = gameCardStatistic.available;
            IsHPVisible = visibility;
            if (visibility)
            {
                StatHP = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Mana);
            firstCardBase.UpdateWithGameCard(gameCard);

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Count);
            visibility = gameCardStatistic.available;
            IsCountVisible = visibility;
            if (visibility)
            {
                StatCount = gameCardStatistic.GetValue<int>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Range);
            visibility = gameCardStatistic.available;
            IsRangeVisible = visibility;
            if (visibility)
            {
                StatRange = gameCardStatistic.GetValue<string>();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Damage);
            visibility = gameCardStatistic.available;
            IsDamageVisible = visibility;
            if (visibility)
            {
                StatDamage = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.PreferredTarget);
            visibility = gameCardStatistic.available;
            IsPrefferedTargetVisible = visibility;
            if (visibility)
            {
                StatPrefferedTarget = gameCardStatistic.GetValue<string>();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.AreaOfEffect);
            visibility = gameCardStatistic.available;
            IsAOEVisible = visibility;
            if (visibility)
            {
                StatAOE = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.HealingRate);
            visibility = gameCardStatistic.available;
            IsHealingRateVisible = visibility;
            if (visibility)
            {
                StatHealingRate = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.AttackSpeed);
            visibility = gameCardStatistic.available;
            IsAttackSpeedVisible = visibility;
            if (visibility)
            {
                StatAttackSpeed = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.DamagePerSecond);
            visibility = gameCardStatistic.available;
            IsDamagePerSecondVisible = visibility;
            if (visibility)
            {
                StatDamagePerSecond = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.MovementSpeed);
            visibility = gameCardStatistic.available;
            IsMovementSpeedVisible = visibility;
            if (visibility)
            {
                StatMovementSpeed = gameCardStatistic.GetValue<float>().ToString();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Other);
            visibility = gameCardStatistic.available;
            IsOtherVisible = visibility;
            if (visibility)
            {
                StatOther = gameCardStatistic.GetValue<string>();
            }

            IsNewOtherVisible = false;

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.Description);
            visibility = gameCardStatistic.available;
            IsDescriptionVisible = visibility;
            if (visibility)
            {
                StatDescription = gameCardStatistic.GetValue<string>();
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.HeroDMGPercBonus);
            visibility = gameCardStatistic.available;
            IsHeroDMGPercBonusVisible = visibility;
            if (visibility)
            {
                // Percentages are the fraction times 100, so 0.25 gives +25%.
                StatHeroDMGPercBonus = string.Format("+{0}%", gameCardStatistic.GetValue<float>() * 100);
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.HeroHPPercBonus);
            visibility = gameCardStatistic.available;
            IsHeroHPPercBonusVisible = visibility;
            if (visibility)
            {
                StatHeroHPPercBonus = string.Format("+{0}%", gameCardStatistic.GetValue<float>() * 100);
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.UnitsDMGPercBonus);
            visibility = gameCardStatistic.available;
            IsUnitDMGPercBonusVisible = visibility;
            if (visibility)
            {
                StatUnitDMGPercBonus = string.Format("+{0}%", gameCardStatistic.GetValue<float>() * 100);
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.UnitsHPPercBonus);
            visibility = gameCardStatistic.available;
            IsUnitHPPercBonusVisible = visibility;
            if (visibility)
            {
                StatUnitHPPercBonus = string.Format("+{0}%", gameCardStatistic.GetValue<float>() * 100);
            }

            gameCardStatistic = gameCard.GetStatistic(CardStatisticType.SkillDuration);
            visibility = gameCardStatistic.available;
            IsSkillDuration = visibility;
            if (visibility)
            {
                // A duration of 5 gives 5s.
                StatSkillDuration = string.Format("{0}s", gameCardStatistic.GetValue<float>());
            }

            IsSecondHeroSkillVisible = false;

            IsHeroSkillVisible = gameCard.HasHeroSkill();
            if (IsHeroSkillVisible)
            {
                var skillBaseCodeName = Card.SkillToBaseCodeName((gameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[1]);
                HeroSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_SKILL_{0}_NAME", skillBaseCodeName)));
                HeroSkillDescription = GetHeroSkillDescription(gameCard);
                HeroSkillIconMaterial = MaterialsManager.instance.cardsMaterialsGrayScaleOff[skillBaseCodeName];
            }

            IsSecondHeroPassiveSkillVisible = false;
            IsHeroPassiveSkillVisible = gameCard.HasHeroPassiveSkill();
            if (IsHeroPassiveSkillVisible)
            {
                var skillBaseCodeName = Card.SkillToBaseCodeName((gameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[2]);
                HeroPassiveSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_PASSIVE_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_PASSIVE_SKILL_{0}_NAME", skillBaseCodeName)));
                HeroPassiveSkillDescription = GetHeroPassiveSkillDescription(gameCard);
            }

            IsUnitSkillDescriptionVisible = false;
            IsSecondUnitSkillDescriptionVisible = false;

            EntityFractionInfo barrack = null;
            if (gameCard.category == CardCategory.Unit)
            {
                // When no fraction info matches, the error message lists every known fraction, and
                // the fraction-skill fields are not written.
                barrack = InitDataManager.instance.FractionInfos.Find(fractionInfo => fractionInfo.source == gameCard.EntityInitData.fraction);
                if (barrack == null)
                {
                    var allSources = InitDataManager.instance.FractionInfos;
                    var sb = new StringBuilder();
                    for (int i = 0; i < allSources.Count; i++)
                    {
                        sb.Append(allSources[i] + " ");
                    }
                    Debug.LogError(string.Format("EntityFraction is null! Fraction in entity: {0}, FractionInfos from InitData: {1}", gameCard.EntityInitData.fraction, sb));
                }
                else
                {
                    IsUnitFractionSkillVisible = barrack.fractionSkillCodeNames != null && barrack.fractionSkillCodeNames.Count > 0;
                    if (IsUnitFractionSkillVisible)
                    {
                        var fractionSkill = Card.SkillToBaseCodeName(barrack.fractionSkillCodeNames[0]);
                        UnitFractionSkillName = LocalizationService.Instance.Get("CARD_STAT_FRACTION_SKILL_" + fractionSkill);
                        UnitFractionSkillSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("UnitFractionSkill_" + fractionSkill);
                    }
                }
            }
            else { IsUnitFractionSkillVisible = false; }


            IsSecondUnitFractionSkillVisible = false;

            IsSecondUnitTypeIconVisible = false;
            IsUnitTypeIconVisible = gameCard.category == Core.Enums.CardCategory.Unit;
            if (IsUnitTypeIconVisible)
            {
                UnitTypeIconSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(gameCard.EntityInitData.entityCategories.Contains(Core.Enums.EntityCategory.LandUnit) ? "IconLandUnit" : "IconAirUnit");
            }

            // Info mode uses the single RPS position on the left.
            if (gameCard.EntityInitData != null && gameCard.category != CardCategory.Building)
            {
                rpsLeft.RectTransform.anchoredPosition = infoRPSPosition;
                rpsLeft.ShowFaction(gameCard.EntityInitData.fraction);
            }
            else
                rpsLeft.Hide();

            // The right faction display belongs to Compare mode only.
            rpsRight.Hide();

            PersistentSingleton<GlobalAudioContainer>.instance.PlayHideWindow();
        }
    }
    #endregion

    #region UPDATE_GUI
    /// <summary>
    /// Builds the Evolve preview by pairing the current card with the card that FindGameCard
    /// returns for NextLevelCardName. Each row is written as the current value followed by a green
    /// difference. It runs when the window opens and again from OnEvolveEffectFinished after the
    /// backend has evolved the card, so the preview then moves on to the next step. At max rarity
    /// the card is compared with itself, so every difference is zero and only current values
    /// appear.
    /// </summary>
    private void RefreshEvolve()
    {
        GameCard oldGameCard = firstCard.GetGameCard();

        if (!firstCard.IsMaxRarity())
        {
            // The gold price comes from the XpCardCosts entry at rarity + 1. At max rarity
            // upgradeCost keeps its old value, and the text shows MAX.
            upgradeCost = InitDataManager.instance.XpCardCosts[(int)firstCard.GetGameCard().rarity + 1].evolveGoldCost;
        }
        // A cost of 500 gives 500 followed by the gold sprite tag.
        UpgradeCostText = !firstCard.IsMaxRarity() ? string.Concat(upgradeCost, string.Format("<sprite name={0}>", TMProSprites.Gold)) : "MAX";
        // The button state is set before the rest of the view, so it follows CanUpgrade even if
        // the next card is missing below.
        RefreshEvolveButtonActivity();
        CardRarity = LocalizationService.Instance.Get("CARD_STAT_RARITY").ToUpper() + ": " + LocalizationService.Instance.Get("RARITY_" + oldGameCard.rarity.ToString().ToUpper()).ToUpper();
        if ((int)oldGameCard.rarity < System.Enum.GetNames(typeof(Rarity)).Length - 1)
        {
            var nextRarityCost = InitDataManager.instance.XpCardCosts[(int)firstCard.Card.rarity + 1].xpEvolveCost;

            var currentXpForCardStat = firstCard.UserCard == null ? 0 : firstCard.UserCard.Experience;
            var currentCardExpStr = currentXpForCardStat.ToString();
            var nextRarityCostStr = nextRarityCost.ToString("#");
            ExpProgressText = (currentXpForCardStat >= GUIBuild.MaxCardExp ? LocalizationService.Instance.Get("OTHER_MAX").ToUpper() : currentCardExpStr) + " / " + nextRarityCostStr;
        }
        else
        {
            ExpProgressText = LocalizationService.Instance.Get("OTHER_MAX").ToUpper();
        }

        // A null NextLevelCardName is turned into an empty string for the lookup.
        GameCard newGameCard = !firstCard.IsMaxRarity() ? InitDataManager.instance.FindGameCard(firstCard.GetGameCard().NextLevelCardName() ?? string.Empty) : oldGameCard;

        // Without a next card the method logs and stops. The cost, rarity and experience texts
        // written above stay in place, while the stat rows keep their earlier values.
        if (newGameCard == null) 
        {
            Debug.LogError("There is no next level gameCard for: " + firstCard.GetGameCard().targetCodeName + ", can't show CardUpgradeWindow!!");
            return;
        }

        string cardPackageName = oldGameCard.PackageName;
        CardName = LocalizationService.Instance.Get(Card.AnyToLocalizationKey(oldGameCard.codeName));

        GUIStatistic stat1 = oldGameCard.GetStatistic(CardStatisticType.Health);
        GUIStatistic stat2 = newGameCard.GetStatistic(CardStatisticType.Health);

        bool visibility = stat1.available || stat2.available;
        IsHPVisible = visibility;
        if (visibility)
        {
            // HP going from 100 to 120 gives 100, two spaces, and a green +20.
            StatHP = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Mana);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Mana);
        firstCardBase.UpdateWithGameCard(oldGameCard);

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Count);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Count);

        visibility = stat1.available || stat2.available;
        IsCountVisible = visibility;

        if (visibility)
        {
            StatCount = GetUpgradeFloatString(stat1.available, stat1.GetValue<int>(), stat2.available, stat2.GetValue<int>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Range);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Range);

        // As in Compare mode, Range visibility follows only the old card.
        visibility = stat1.available;
        IsRangeVisible = visibility;

        if (visibility)
        {
            StatRange = GetUpgradeRangeString(stat1.available, stat1.GetValue<string>(), stat2.available, stat2.GetValue<string>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Damage);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Damage);

        visibility = stat1.available || stat2.available;
        IsDamageVisible = visibility;

        if (visibility)
        {
            StatDamage = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.PreferredTarget);
        stat2 = newGameCard.GetStatistic(CardStatisticType.PreferredTarget);

        // The preferred target row shows only the old card's value.
        visibility = stat1.available;
        IsPrefferedTargetVisible = visibility;

        if (visibility)
        {
            StatPrefferedTarget = stat1.GetValue<string>() == null ? "-" : stat1.GetValue<string>();
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.AreaOfEffect);
        stat2 = newGameCard.GetStatistic(CardStatisticType.AreaOfEffect);

        visibility = stat1.available || stat2.available;
        IsAOEVisible = visibility;

        if (visibility)
        {
            StatAOE = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.HealingRate);
        stat2 = newGameCard.GetStatistic(CardStatisticType.HealingRate);

        visibility = stat1.available || stat2.available;
        IsHealingRateVisible = visibility;

        if (visibility)
        {
            StatHealingRate = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.AttackSpeed);
        stat2 = newGameCard.GetStatistic(CardStatisticType.AttackSpeed);

        visibility = stat1.available || stat2.available;
        IsAttackSpeedVisible = visibility;

        if (visibility)
        {
            StatAttackSpeed = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.DamagePerSecond);
        stat2 = newGameCard.GetStatistic(CardStatisticType.DamagePerSecond);

        visibility = stat1.available || stat2.available;
        IsDamagePerSecondVisible = visibility;

        if (visibility)
        {
            StatDamagePerSecond = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.MovementSpeed);
        stat2 = newGameCard.GetStatistic(CardStatisticType.MovementSpeed);

        visibility = stat1.available || stat2.available;
        IsMovementSpeedVisible = visibility;

        if (visibility)
        {
            StatMovementSpeed = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Other);
        stat2 = newGameCard.GetStatistic(CardStatisticType.Other);

        visibility = stat1.available;
        IsOtherVisible = visibility;

        if (visibility)
        {
            StatOther = stat1.GetValue<string>() == null ? "-" : stat1.GetValue<string>();
        }

        // Evolve mode never shows the second Other value.
        IsNewOtherVisible = false;

        stat1 = oldGameCard.GetStatistic(CardStatisticType.Description);
        visibility = stat1.available;
        IsDescriptionVisible = visibility;
        if (visibility)
        {
            StatDescription = stat1.GetValue<string>();
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.HeroDMGPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.HeroDMGPercBonus);

        visibility = stat1.available || stat2.available;
        IsHeroDMGPercBonusVisible = visibility;

        if (visibility)
        {
            // Bonus rows show the old percentage and the green increase, so 0.25 to 0.5 gives +25%
            // followed by a green +25%.
            StatHeroDMGPercBonus = GetUpgradeFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.HeroHPPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.HeroHPPercBonus);

        visibility = stat1.available || stat2.available;
        IsHeroHPPercBonusVisible = visibility;

        if (visibility)
        {
            StatHeroHPPercBonus = GetUpgradeFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.UnitsDMGPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.UnitsDMGPercBonus);

        visibility = stat1.available || stat2.available;
        IsUnitDMGPercBonusVisible = visibility;

        if (visibility)
        {
            StatUnitDMGPercBonus = GetUpgradeFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.UnitsHPPercBonus);
        stat2 = newGameCard.GetStatistic(CardStatisticType.UnitsHPPercBonus);

        visibility = stat1.available || stat2.available;
        IsUnitHPPercBonusVisible = visibility;

        if (visibility)
        {
            StatUnitHPPercBonus = GetUpgradeFloatPercentageString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        stat1 = oldGameCard.GetStatistic(CardStatisticType.SkillDuration);
        stat2 = newGameCard.GetStatistic(CardStatisticType.SkillDuration);

        visibility = stat1.available || stat2.available;
        IsSkillDuration = visibility;
        if (visibility)
        {
            StatSkillDuration = GetUpgradeFloatString(stat1.available, stat1.GetValue<float>(), stat2.available, stat2.GetValue<float>());
        }

        IsSecondHeroSkillVisible = false;
        // Hero skill rows take their names from the old card. The description merges both cards'
        // values through GetUpgradeHeroSkillDescription.
        IsHeroSkillVisible = oldGameCard.HasHeroSkill() || newGameCard.HasHeroSkill();
        if (IsHeroSkillVisible)
        {
            var skillBaseCodeName = Card.SkillToBaseCodeName((oldGameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[1]);
            HeroSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_SKILL_{0}_NAME", skillBaseCodeName)));
            HeroSkillDescription = GetUpgradeHeroSkillDescription(oldGameCard, newGameCard);
            HeroSkillIconMaterial = MaterialsManager.instance.cardsMaterialsGrayScaleOff[skillBaseCodeName];
        }

        IsSecondHeroPassiveSkillVisible = false;
        IsHeroPassiveSkillVisible = oldGameCard.HasHeroPassiveSkill() || newGameCard.HasHeroPassiveSkill();
        if (IsHeroPassiveSkillVisible)
        {
            var skillBaseCodeName = Card.SkillToBaseCodeName((oldGameCard.EntityInitData as Core.InitData.AttackerInitData).skillsCodeNames[2]);
            HeroPassiveSkillName = string.Format(LocalizationService.Instance.Get("CARD_STAT_PASSIVE_SKILL"), LocalizationService.Instance.Get(string.Format("CARD_PASSIVE_SKILL_{0}_NAME", skillBaseCodeName)));
            HeroPassiveSkillDescription = GetUpgradeHeroPassiveSkillDescription(oldGameCard, newGameCard);
        }

        // Evolve mode never shows unit skill descriptions.
        IsSecondUnitSkillDescriptionVisible = false;
        IsUnitSkillDescriptionVisible = false;

        EntityFractionInfo barrack = null;
        if (oldGameCard.category == CardCategory.Unit)
        {
            barrack = InitDataManager.instance.FractionInfos.Find(fractionInfo => fractionInfo.source == oldGameCard.EntityInitData.fraction);
            IsUnitFractionSkillVisible = barrack.fractionSkillCodeNames != null && barrack.fractionSkillCodeNames.Count > 0;
            if (IsUnitFractionSkillVisible)
            {
                var fractionSkill = Card.SkillToBaseCodeName(barrack.fractionSkillCodeNames[0]);
                UnitFractionSkillName = LocalizationService.Instance.Get("CARD_STAT_FRACTION_SKILL_" + fractionSkill);
                UnitFractionSkillSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("UnitFractionSkill_" + fractionSkill);
            }
        }
        else { IsUnitFractionSkillVisible = false; }

        IsSecondUnitFractionSkillVisible = false;

        IsSecondUnitTypeIconVisible = false;
        IsUnitTypeIconVisible = oldGameCard.category == Core.Enums.CardCategory.Unit;
        if (IsUnitTypeIconVisible)
        {
            UnitTypeIconSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(oldGameCard.EntityInitData.entityCategories.Contains(Core.Enums.EntityCategory.LandUnit) ? "IconLandUnit" : "IconAirUnit");
        }

        // The faction display uses the info position, since Evolve shares the single-card layout.
        if (oldGameCard.EntityInitData != null && oldGameCard.category != CardCategory.Building)
        {
            rpsLeft.RectTransform.anchoredPosition = infoRPSPosition;
            rpsLeft.ShowFaction(oldGameCard.EntityInitData.fraction);
        }
        else
            rpsLeft.Hide();

        rpsRight.Hide();
    }
    #endregion

    #region SHOW_HIDE
    /// <summary>
    /// Calls base Show first, then hides the experience progress on both card views.
    /// SetWindowSpecificProperties then applies the layout for the current windowType, which is why
    /// callers set windowType first. cardsEveolved is reset so that Hide's achievement checks count
    /// only evolves made since this opening.
    /// </summary>
    public override void Show()
    {
        base.Show();
        firstCardBase.SetExpProgressVisibility(false);
        secondCardBase.SetExpProgressVisibility(false);
        SetWindowSpecificProperties();
        cardsEveolved = 0;
    }

    /// <summary>
    /// Refuses to close while an evolve animation is running. Otherwise it clears the card
    /// references and card images for the current mode and registers the ESC action for the window
    /// underneath. With no parent, ESC cancels editing of the current build view if there is one;
    /// from the cards collection or deck builder, ESC goes back to GUIBuild.HandleEsc. Compare mode
    /// always returns ESC to GUIBuild.HandleEsc.
    /// </summary>
    public override void Hide()
    {
        if (isEvolving) { return; }

        base.Hide();
        switch (windowType)
        {
            case CardWindowType.ShopCardConfirmation:
            case CardWindowType.Info:
                {
                    firstCardBase.SetCardImageVisiblity(false);
                    firstCard = null;

                    switch (parent)
                    {
                        case ParentWindow.None:
                            PersistentSingleton<InputManager>.instance.RegisterEscAction(() =>
                            {
                                if (DestroyableSingleton<BuildManager>.instance != null)
                                {
                                    if (DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView != null)
                                    {
                                        DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.CancelEditing(false);
                                    }
                                }
                            });
                            break;
                        case ParentWindow.CardsCollection:
                        case ParentWindow.DeckBuilder:
                            // Returning to the collection or the deck builder resets the stored
                            // deck index to -1.
                            editedDeckIndex = -1;
                            PersistentSingleton<GlobalAudioContainer>.instance.PlayHideWindow();
                            PersistentSingleton<InputManager>.instance.RegisterEscAction(Singleton<GUIBuild>.instance.HandleEsc);
                            break;
                    }
                }
                break;
            case CardWindowType.Evolve:
                {
                    if (isEvolving) { return; }

                    // Resets the evolve effect so that the next evolve starts from its initial
                    // state.
                    evolveEffectController.Reset();
                    firstCardBase.SetCardImageVisiblity(false);
                    firstCard = null;
                    PersistentSingleton<GlobalAudioContainer>.instance.PlayHideWindow();
                    switch (parent)
                    {
                        case ParentWindow.None:
                            {
                                PersistentSingleton<InputManager>.instance.RegisterEscAction(() =>
                                {
                                    if (DestroyableSingleton<BuildManager>.instance != null)
                                    {
                                        if (DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView != null)
                                        {
                                            DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.CancelEditing(false);
                                        }
                                    }
                                });
                                break;
                            }
                        case ParentWindow.DeckBuilder:
                        case ParentWindow.CardsCollection:
                            {
                                PersistentSingleton<InputManager>.instance.RegisterEscAction(Singleton<GUIBuild>.instance.HandleEsc);
                                break;
                            }
                    }
                }
                break;
            case CardWindowType.Compare:
                {
                    firstCardBase.SetCardImageVisiblity(false);
                    secondCardBase.SetCardImageVisiblity(false);
                    firstCard = null;
                    secondCard = null;
                    PersistentSingleton<GlobalAudioContainer>.instance.PlayHideWindow();
                    PersistentSingleton<InputManager>.instance.RegisterEscAction(Singleton<GUIBuild>.instance.HandleEsc);
                }
                break;
            default:
                Debug.LogError("Not implemented case in  Hide in GUIBuildInfoEvolveCompare");
                break;
        }

        // Achievement checks run once per closing when at least one evolve has succeeded since the
        // last Show, not once per evolve.
        if (cardsEveolved > 0)
        {
            PersistentSingleton<AchievementManager>.instance.CheckAchievement(AchievementType.EvolveNumberOfCards);
            PersistentSingleton<AchievementManager>.instance.CheckAchievement(AchievementType.SpecifiedCardOnSpecifiedLevel);
        }
    }
    #endregion
		
    #region USER_INPUT
    /// <summary>
    /// The deck target set by ShowCompareInDeckBuildingProcess and used by AddToDeckOnClick.
    /// </summary>
    GUIBuildDeckBuilderMenu.DeckType editedDeckType;
    int editedDeckIndex;

    /// <summary>
    /// Swaps firstCard for secondCard in the stored deck through the cards collection, then closes.
    /// Hide must come after ChangeCard, because Hide sets both card references to null.
    /// </summary>
    public void AddToDeckOnClick()
    {
        Singleton<GUIBuild>.instance.Cards.ChangeCard(firstCard, secondCard, editedDeckType, editedDeckIndex);
        Hide();
    }

    /// <summary>
    /// Checks rarity first, then gold. With 300 gold and a cost of 500, it opens the missing-gold
    /// window for 200 and passes this method as that window's callback.
    /// </summary>
    public void OnUpgradeClick()
    {
        if (firstCard.IsMaxRarity())
        {
            Debug.LogError("Card is at max rarity! Can't upgrade! Evolve button shouldn't be enabled");
            return;
        }
        if (User.LocalUser.Gold < upgradeCost)
        {
            Singleton<GUIBuild>.instance.paymentPopups.ShowMissingGoldWindow(upgradeCost - User.LocalUser.Gold, OnUpgradeClick);
            return;
        }
        // The coroutine is hosted on GUIBuild rather than on this window. Unity stops a
        // MonoBehaviour's coroutines when its GameObject is deactivated, so this keeps the wait
        // running if the popup hides.
        Singleton<GUIBuild>.instance.StartCoroutine(StartEvolve());
    }
    #endregion

    #region HELPER_FUNCTIONS

    /// <summary>
    /// Restores the GUIManager view after the popup, depending on the mode. Compare goes to the
    /// collection's compare view, and Evolve re-applies the collection's current filter. Info
    /// returns to the shop or the collection, whichever is visible, and shop confirmation returns
    /// to the shop.
    /// </summary>
    protected override void ResetViewType()
    {
        switch (windowType)
        {
            case CardWindowType.Compare:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.CARDS_COLLECTION_COMPARE;
                break;
            case CardWindowType.Evolve:
                {
                    Singleton<GUIBuild>.instance.Cards.SwitchViewType(Singleton<GUIBuild>.instance.Cards.CurrentFilter);
                }
                break;
            case CardWindowType.Info:
                {
                    if (Singleton<GUIBuild>.instance.Shop.IsVisible)
                    {
                        ResetViewTypeForShop();
                    }
                    else if (Singleton<GUIBuild>.instance.Cards.IsVisible)
                    {
                        Singleton<GUIBuild>.instance.Cards.SwitchViewType(Singleton<GUIBuild>.instance.Cards.CurrentFilter);
                    }
                }
                break;
            case CardWindowType.ShopCardConfirmation:
                {
                    ResetViewTypeForShop();
                }
                break;
        }
    }

    /// <summary>
    /// Maps the shop's current category to its view; any other category leaves the current view
    /// unchanged.
    /// </summary>
    private void ResetViewTypeForShop()
    {
        switch (Singleton<GUIBuild>.instance.Shop.currentCategory)
        {
            case Core.Enums.ShopCategoryType.Cards:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_CARDS;
                break;
            case Core.Enums.ShopCategoryType.Heroes:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_HEROES;
                break;
            case Core.Enums.ShopCategoryType.Chests:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_CHESTS;
                break;
            case Core.Enums.ShopCategoryType.Other:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_OTHER;
                break;
            case Core.Enums.ShopCategoryType.Resources:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_RESOURCES;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Formats the left value, the arrow sprite, then the right value. The right value is plain
    /// when exactly equal, and otherwise green if better or red if worse; isMoreBetter reverses the
    /// direction for stats where lower is better. For example, 100 and 120 give 100, the arrow, and
    /// a green 120. An unavailable side shows an uncoloured dash.
    /// </summary>
    private string GetComparedFloatString(bool hasCard1Stat, float card1Stat, bool hasCard2Stat, float card2Stat, bool isMoreBetter = true)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(hasCard1Stat ? card1Stat.ToString() : "-");
        stringBuilder.Append(string.Format(" <sprite name={0}> ", TMProSprites.ArrowCompare));
        if (!hasCard2Stat)
        {
            stringBuilder.Append("-");
        }
        else
        {
            bool isBetter = (card2Stat > card1Stat && isMoreBetter) || (card2Stat < card1Stat && !isMoreBetter);
            if (card1Stat == card2Stat)
            {
                stringBuilder.Append(card2Stat);
            }
            else
            {
                stringBuilder.Append(string.Format("<color=#{0}>{1}</color>", isBetter ? greenColor : redColor, card2Stat));
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Values are fractions shown times 100. Values within 0.001 of each other count as equal and
    /// are shown plain, and a missing right value is a red dash. For example, 0.25 and 0.5 give
    /// +25%, the arrow, and a green +50%.
    /// </summary>
    private string GetComparedFloatPercentageString(bool hasCard1Stat, float card1Stat, bool hasCard2Stat, float card2Stat, bool isMoreBetter = true)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(hasCard1Stat ? string.Format("+{0}%", card1Stat * 100) : "-");
        stringBuilder.Append(string.Format(" <sprite name={0}> ", TMProSprites.ArrowCompare));
        if (!hasCard2Stat)
        {
            stringBuilder.Append(string.Format("<color=#{0}>-</color>", redColor));
        }
        else
        {
            if (System.Math.Abs(card1Stat - card2Stat) < 0.001)
            {
                stringBuilder.Append(string.Format("+{0}%", card2Stat * 100));
            }
            else
            {
                bool isBetter = (card2Stat > card1Stat && isMoreBetter) || (card2Stat < card1Stat && !isMoreBetter);
                stringBuilder.Append(string.Format("<color=#{0}>+{1}%</color>", isBetter ? greenColor : redColor, card2Stat * 100));
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Does nothing while the GameObject is inactive. Otherwise it enables evolve only when
    /// CanUpgrade holds and no evolve animation is running.
    /// </summary>
    private void RefreshEvolveButtonActivity()
    {
        if (!gameObject.activeSelf) { return; }

        IsEvolveButtonEnabled = firstCard.CanUpgrade() && !isEvolving;
    }

    /// <summary>
    /// Sets isEvolving before firing the animator trigger, so the button locks and Hide refuses to
    /// close for the whole effect. StartCoroutine runs this body up to its first yield at once, so
    /// isEvolving is already true when OnEvolveUserGameCardSuccess returns.
    /// </summary>
    private IEnumerator EvolveEffectCoroutine()
    {
        isEvolving = true;
        RefreshEvolveButtonActivity();
        evolveAnimator.SetTrigger("start");
        yield break;
    }

    /// <summary>
    /// Called by CardUpgradeAnimationEventHandler when the scale step ends; it covers the card with
    /// the effect.
    /// </summary>
    public void OnEvolveEffectScaleFinished()
    {
        evolveEffectController.PlayCover();
    }

    /// <summary>
    /// Called when the main effect ends. It starts the flash and refreshes the preview from the
    /// now-evolved card while the flash plays.
    /// </summary>
    public void OnEvolveEffectFinished()
    {
        evolveEffectController.PlayFlash(OnFlashEffectFinished);
        RefreshEvolve();
    }

    /// <summary>
    /// The last step of the sequence: it emits particles matching the card category, ends evolving,
    /// and recomputes the button state.
    /// </summary>
    private void OnFlashEffectFinished()
    {
        evolveEffectController.EmitParticles(firstCard.GetGameCard().category);
        isEvolving = false;
        RefreshEvolveButtonActivity();
    }

    /// <summary>
    /// Sends the evolve request, then waits half a second. If there is still no reply, it starts
    /// the throbber with a condition on isWaitingForResponse and a callback that re-enables the
    /// button and hides the window. If that callback runs while isEvolving is already true, Hide
    /// returns without closing. A reply within half a second never shows the throbber.
    /// </summary>
    private IEnumerator StartEvolve()
    {
        isWaitingForResponse = true;
        IsEvolveButtonEnabled = false;
        PersistentSingleton<BackendServices>.instance.EvolveUserGameCard(firstCard.UserCard.CodeName, OnEvolveUserGameCardSuccess, OnEvolveUserGameCardFail);
        yield return new WaitForSeconds(0.5f);
        if (isWaitingForResponse)
        {
            throbberLoaded = true;
            LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse, () =>
            {
                IsEvolveButtonEnabled = true;
                Hide();
            }, true);
        }
    }

    /// <summary>
    /// Clears the pending flag, starts the animation chain, plays the success sound, and counts the
    /// evolve for Hide's achievement check.
    /// </summary>
    private void OnEvolveUserGameCardSuccess()
    {
        isWaitingForResponse = false;
        StartCoroutine(EvolveEffectCoroutine());
        PersistentSingleton<GlobalAudioContainer>.instance.PlayEvolveSuccess();
        cardsEveolved++;
    }

    /// <summary>
    /// Without a throbber, this re-enables the button and closes at once. With a throbber, the
    /// throbber's callback does that once the cleared flag satisfies its condition. The error is
    /// logged either way.
    /// </summary>
    private void OnEvolveUserGameCardFail()
    {
        isWaitingForResponse = false;
        if (!throbberLoaded)
        {
            IsEvolveButtonEnabled = true;
            Hide();
        }
        Debug.LogError("EvolveUserGameCard backend service returned null!!");
    }

    /// <summary>
    /// Formats the old value, two spaces, then the green signed difference after
    /// GameMath.RoundFloat with 2 places. A difference smaller than 0.001 in size adds nothing, so
    /// an unchanged stat shows only its old value. For example, 100 to 120 gives 100 and a green
    /// +20, and an unavailable new value gives a dash.
    /// </summary>
    private string GetUpgradeFloatString(bool hasCard1Stat, float card1Stat, bool hasCard2Stat, float card2Stat, bool isMoreBetter = true)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(hasCard1Stat ? card1Stat.ToString() : "-");
        stringBuilder.Append("  ");
        if (!hasCard2Stat)
        {
            stringBuilder.Append("-");
        }
        else
        {
            float difference = GameMath.RoundFloat(card2Stat - card1Stat, 2);
            if (System.Math.Abs(difference) >= 0.001)
            {
                stringBuilder.Append(string.Format("<color=#{0}>{1}</color>", greenColor, difference > 0f ? "+" + difference : difference.ToString()));
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns an empty string when the two values are within 0.0001 of each other. Otherwise it
    /// returns a green, bracketed, signed difference; when percentage is set, the difference is
    /// multiplied by 100 and followed by a percent sign. For example, 10 to 12 gives (+2), and 0.5
    /// to 0.75 with percentage gives (+25%).
    /// </summary>
    private string GetUpgradeHeroSkillStat(float card1Stat, float card2Stat, bool percentage = false, bool isMoreBetter = true)
    {
        if (System.Math.Abs(card1Stat - card2Stat) < 0.0001)
        {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        float difference = GameMath.RoundFloat(card2Stat - card1Stat, 2);
        string valueText = percentage ? difference * 100f + "%" : difference.ToString();
        string differenceText = difference > 0f ? "+" + valueText : valueText;
        stringBuilder.Append(string.Format("<color=#{0}> ({1})</color>", greenColor, differenceText));
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Formats the old fraction as +N%, two spaces, then the increase as a green +N% after
    /// GameMath.RoundFloat with 4 places. A difference below 1e-05 adds nothing. For example, 0.25
    /// to 0.5 gives +25% and a green +25%.
    /// </summary>
    private string GetUpgradeFloatPercentageString(bool hasCard1Stat, float card1Stat, bool hasCard2Stat, float card2Stat, bool isMoreBetter = true)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(hasCard1Stat ? string.Format("+{0}%", card1Stat * 100) : "-");
        stringBuilder.Append("  ");
        if (!hasCard2Stat)
        {
            stringBuilder.Append("-");
        }
        else
        {
            float difference = GameMath.RoundFloat(card2Stat - card1Stat, 4);
            if (System.Math.Abs(difference) >= 1e-05)
            {
                stringBuilder.Append(string.Format("<color=#{0}>+{1}%</color>", greenColor, (difference * 100f).ToString()));
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Formats the old range, two spaces, then a green signed difference when both ranges are
    /// numeric. If either side is Melee, only the old value is shown. For example, 5 to 6 gives 5
    /// and a green +1.
    /// </summary>
    private string GetUpgradeRangeString(bool hasCard1Stat, string card1Stat, bool hasCard2Stat, string card2Stat, bool isMoreBetter = true)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(hasCard1Stat ? card1Stat.ToString() : "-");
        stringBuilder.Append("  ");
        if (!hasCard2Stat)
        {
            stringBuilder.Append("-");
        }
        else if (card1Stat != "Melee" && card2Stat != "Melee")
        {
            float difference = GameMath.RoundFloat(float.Parse(card2Stat) - float.Parse(card1Stat), 2);
            if (difference != 0f)
            {
                stringBuilder.Append(string.Format("<color=#{0}>{1}</color>", greenColor, difference > 0f ? "+" + difference : difference.ToString()));
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Formats the left range, the arrow, then the right range. The right value is plain when both
    /// strings are equal or either is Melee; otherwise both are parsed with int.Parse and coloured
    /// green or red. For example, 5 and 6 give a green 6. A decimal string such as 5.5 makes
    /// int.Parse throw FormatException.
    /// </summary>
    private string GetComparedRangeString(bool hasCard1Stat, string card1Stat, bool hasCard2Stat, string card2Stat, bool isMoreBetter = true)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(hasCard1Stat ? card1Stat.ToString() : "-");
        stringBuilder.Append(string.Format(" <sprite name={0}> ", TMProSprites.ArrowCompare));
        if (!hasCard2Stat)
        {
            stringBuilder.Append("-");
        }
        else if (card1Stat == card2Stat || card1Stat == "Melee" || card2Stat == "Melee")
        {
            stringBuilder.Append(card2Stat);
        }
        else
        {
            bool isBetter = (int.Parse(card2Stat) > int.Parse(card1Stat) && isMoreBetter) || (int.Parse(card2Stat) < int.Parse(card1Stat) && !isMoreBetter);
            stringBuilder.Append(string.Format("<color=#{0}>{1}</color>", isBetter ? greenColor : redColor, card2Stat));
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns an empty string for anything except a hero with an active skill entry. Otherwise it
    /// formats the localized CARD_SKILL_name_DESC template with three arguments: the skill value,
    /// HeroSkillDuration and HeroSkillCooldown. The skill value is the boost strength as a
    /// percentage when present (0.25 gives 25%), otherwise the heal amount, otherwise empty.
    /// </summary>
    public string GetHeroSkillDescription(GameCard gameCard)
    {
        AttackerInitData attackerInitData = gameCard.category != CardCategory.Spell ? gameCard.EntityInitData as AttackerInitData : null;
        if (gameCard.category != CardCategory.Hero || attackerInitData == null || attackerInitData.skillsCodeNames == null || attackerInitData.skillsCodeNames.Count <= 0 || attackerInitData.skillsCodeNames[1] == null)
        {
            return string.Empty;
        }
        string skillBaseCodeName = Card.SkillToBaseCodeName(attackerInitData.skillsCodeNames[1]);
        string description = LocalizationService.Instance.Get(string.Format("CARD_SKILL_{0}_DESC", skillBaseCodeName));
        string skillValue;
        GUIStatistic statistic;
        if ((statistic = gameCard.GetStatistic(CardStatisticType.HeroSkillBoostStrength)).available)
        {
            skillValue = string.Format("{0}%", statistic.GetValue<float>() * 100f);
        }
        else if ((statistic = gameCard.GetStatistic(CardStatisticType.HeroSkillHeal)).available)
        {
            skillValue = statistic.GetValue<float>().ToString();
        }
        else
        {
            skillValue = string.Empty;
        }
        return string.Format(description, skillValue, gameCard.GetStatistic(CardStatisticType.HeroSkillDuration).GetValue<float>(), gameCard.GetStatistic(CardStatisticType.HeroSkillCooldown).GetValue<float>());
    }

    /// <summary>
    /// Applies the same guard to the passive skill at index 2. The value is the first available of
    /// four unit bonuses, multiplied by 100 and prefixed with +, so 0.25 gives +25. If none is
    /// available, the template receives a bare +.
    /// </summary>
    public string GetHeroPassiveSkillDescription(GameCard gameCard)
    {
        AttackerInitData attackerInitData = gameCard.category != CardCategory.Spell ? gameCard.EntityInitData as AttackerInitData : null;
        if (gameCard.category != CardCategory.Hero || attackerInitData == null || attackerInitData.skillsCodeNames == null || attackerInitData.skillsCodeNames.Count <= 0 || attackerInitData.skillsCodeNames[2] == null)
        {
            return string.Empty;
        }
        string skillBaseCodeName = Card.SkillToBaseCodeName(attackerInitData.skillsCodeNames[2]);
        string description = LocalizationService.Instance.Get(string.Format("CARD_PASSIVE_SKILL_{0}_DESC", skillBaseCodeName));
        string skillValue;
        GUIStatistic statistic;
        if ((statistic = gameCard.GetStatistic(CardStatisticType.HeroPassiveSkillDmgForUnits)).available)
        {
            skillValue = (statistic.GetValue<float>() * 100f).ToString();
        }
        else if ((statistic = gameCard.GetStatistic(CardStatisticType.HeroPassiveSkillASForUnits)).available)
        {
            skillValue = (statistic.GetValue<float>() * 100f).ToString();
        }
        else if ((statistic = gameCard.GetStatistic(CardStatisticType.HeroPassiveSkillHPForUnits)).available)
        {
            skillValue = (statistic.GetValue<float>() * 100f).ToString();
        }
        else if ((statistic = gameCard.GetStatistic(CardStatisticType.HeroPassiveSkillRangeForUnits)).available)
        {
            skillValue = (statistic.GetValue<float>() * 100f).ToString();
        }
        else
        {
            skillValue = string.Empty;
        }
        return string.Format(description, "+" + skillValue);
    }

    /// <summary>
    /// The Evolve version of GetHeroSkillDescription: each of the three template arguments is the
    /// current value followed by GetUpgradeHeroSkillStat's bracketed change. For example, a
    /// duration going from 5 to 6 gives 5 and a green (+1), while an unchanged cooldown shows only
    /// its number. The current card's statistics decide which value is used, and the next card is
    /// read for the same statistic.
    /// </summary>
    public string GetUpgradeHeroSkillDescription(GameCard currentLvlGameCard, GameCard nextLvlCard)
    {
        AttackerInitData attackerInitData = currentLvlGameCard.category != CardCategory.Spell ? currentLvlGameCard.EntityInitData as AttackerInitData : null;
        if (currentLvlGameCard.category != CardCategory.Hero || attackerInitData == null || attackerInitData.skillsCodeNames == null || attackerInitData.skillsCodeNames.Count <= 0 || attackerInitData.skillsCodeNames[1] == null)
        {
            return string.Empty;
        }
        string skillBaseCodeName = Card.SkillToBaseCodeName(attackerInitData.skillsCodeNames[1]);
        string description = LocalizationService.Instance.Get(string.Format("CARD_SKILL_{0}_DESC", skillBaseCodeName));
        string skillValue;
        if (currentLvlGameCard.GetStatistic(CardStatisticType.HeroSkillBoostStrength).available)
        {
            float currentStrength = currentLvlGameCard.GetStatistic(CardStatisticType.HeroSkillBoostStrength).GetValue<float>();
            float nextStrength = nextLvlCard.GetStatistic(CardStatisticType.HeroSkillBoostStrength).GetValue<float>();
            skillValue = string.Format("{0}%{1}", currentStrength * 100f, GetUpgradeHeroSkillStat(currentStrength, nextStrength, true));
        }
        else if (currentLvlGameCard.GetStatistic(CardStatisticType.HeroSkillHeal).available)
        {
            float currentHeal = currentLvlGameCard.GetStatistic(CardStatisticType.HeroSkillHeal).GetValue<float>();
            float nextHeal = nextLvlCard.GetStatistic(CardStatisticType.HeroSkillHeal).GetValue<float>();
            skillValue = string.Format("{0}{1}", currentHeal, GetUpgradeHeroSkillStat(currentHeal, nextHeal));
        }
        else
        {
            skillValue = string.Empty;
        }
        float currentDuration = currentLvlGameCard.GetStatistic(CardStatisticType.HeroSkillDuration).GetValue<float>();
        float nextDuration = nextLvlCard.GetStatistic(CardStatisticType.HeroSkillDuration).GetValue<float>();
        string durationText = string.Format("{0}{1}", currentDuration, GetUpgradeHeroSkillStat(currentDuration, nextDuration));
        float currentCooldown = currentLvlGameCard.GetStatistic(CardStatisticType.HeroSkillCooldown).GetValue<float>();
        float nextCooldown = nextLvlCard.GetStatistic(CardStatisticType.HeroSkillCooldown).GetValue<float>();
        string cooldownText = string.Format("{0}{1}", currentCooldown, GetUpgradeHeroSkillStat(currentCooldown, nextCooldown));
        return string.Format(description, skillValue, durationText, cooldownText);
    }

    /// <summary>
    /// The passive version picks the same statistic on both cards and formats +current followed by
    /// a green bracketed increase. Both are times 100, and the difference first goes through
    /// GameMath.RoundFloat with 3 places. For example, 0.25 to 0.5 gives +25 and a green (+25).
    /// With no matching statistic both values are 0.
    /// </summary>
    public string GetUpgradeHeroPassiveSkillDescription(GameCard currentLvlGameCard, GameCard nextLvlCard)
    {
        AttackerInitData attackerInitData = currentLvlGameCard.category != CardCategory.Spell ? currentLvlGameCard.EntityInitData as AttackerInitData : null;
        if (currentLvlGameCard.category != CardCategory.Hero || attackerInitData == null || attackerInitData.skillsCodeNames == null || attackerInitData.skillsCodeNames.Count <= 0 || attackerInitData.skillsCodeNames[2] == null)
        {
            return string.Empty;
        }
        string skillBaseCodeName = Card.SkillToBaseCodeName(attackerInitData.skillsCodeNames[2]);
        string description = LocalizationService.Instance.Get(string.Format("CARD_PASSIVE_SKILL_{0}_DESC", skillBaseCodeName));
        float currentValue;
        float nextValue;
        GUIStatistic statistic;
        if ((statistic = currentLvlGameCard.GetStatistic(CardStatisticType.HeroPassiveSkillDmgForUnits)).available)
        {
            currentValue = statistic.GetValue<float>();
            nextValue = nextLvlCard.GetStatistic(CardStatisticType.HeroPassiveSkillDmgForUnits).GetValue<float>();
        }
        else if ((statistic = currentLvlGameCard.GetStatistic(CardStatisticType.HeroPassiveSkillASForUnits)).available)
        {
            currentValue = statistic.GetValue<float>();
            nextValue = nextLvlCard.GetStatistic(CardStatisticType.HeroPassiveSkillASForUnits).GetValue<float>();
        }
        else if ((statistic = currentLvlGameCard.GetStatistic(CardStatisticType.HeroPassiveSkillHPForUnits)).available)
        {
            currentValue = statistic.GetValue<float>();
            nextValue = nextLvlCard.GetStatistic(CardStatisticType.HeroPassiveSkillHPForUnits).GetValue<float>();
        }
        else if ((statistic = currentLvlGameCard.GetStatistic(CardStatisticType.HeroPassiveSkillRangeForUnits)).available)
        {
            currentValue = statistic.GetValue<float>();
            nextValue = nextLvlCard.GetStatistic(CardStatisticType.HeroPassiveSkillRangeForUnits).GetValue<float>();
        }
        else
        {
            currentValue = 0f;
            nextValue = 0f;
        }
        return string.Format(description, string.Format("+{0}<color=#{1}>(+{2})</color>", currentValue * 100f, greenColor, GameMath.RoundFloat(nextValue - currentValue, 3) * 100f));
    }

    /// <summary>
    /// Applies the layout and visibility that depend on the mode, reading the windowType set just
    /// before Show. Only Compare uses the compare positions, only Evolve shows the evolve button,
    /// and experience is hidden in Compare. Outside Compare the change button is forced off; in
    /// Compare it is left as the caller set it.
    /// </summary>
    private void SetWindowSpecificProperties()
    {
        IsEvolveButtonVisible = windowType == CardWindowType.Evolve;
        if (windowType != CardWindowType.Compare)
        {
            IsChangeButtonvisible = false;
        }
        IsExpVisible = windowType != CardWindowType.Compare;
        IsInCompareMode = windowType == CardWindowType.Compare;
        FirstCardPositon = windowType == CardWindowType.Compare ? compareCardPosition : infoCardPosition;
        FirstCardSize = windowType == CardWindowType.Compare ? compareCardSize : infoCardSize;
        StatsPosition = windowType == CardWindowType.Compare ? compareStatsPosition : infoStatsPosition;
        IsShownAsPaymentConfirmation = windowType == CardWindowType.ShopCardConfirmation;
    }

    /// <summary>
    /// Adds generators that return a localization key explaining why a button is inactive when the
    /// user clicks it, on top of whatever the base class registers.
    /// </summary>
    public override void SetupKeyGenerators()
    {
        base.SetupKeyGenerators();

        keyGenerators.Add("FT_GUIBuildCardInfoEvolveCompareCardPurchase_EvolveButton", HandleEvolveInactiveClick);
        keyGenerators.Add("FT_GUIBuildCardInfoEvolveCompareCardPurchase_ChangeButton", HandleChangeInactiveClick);
    }

    /// <summary>
    /// Chooses the message for a disabled change button from the cards collection's album
    /// parameters. Deck modes report that the card is already in the edited deck or not owned. Hero
    /// mode reports already in deck only when the hero is in both the attack and the defence deck
    /// at that index. Item mode checks slot type, then use by any hero or being the chosen card,
    /// then ownership; anything else gets genericInactiveClickKey.
    /// </summary>
    private string HandleChangeInactiveClick() {
        GUIBuildCardsCollectionMenu cardMenu = Singleton<GUIBuild>.instance.Cards;
        GUIBuildCardsCollectionMenu.AlbumWindowModeParameters albumParameters = cardMenu.windowModeParameters as GUIBuildCardsCollectionMenu.AlbumWindowModeParameters;
        if (albumParameters != null) {
            if (albumParameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingCardToDeck
			    || albumParameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ComparingCardsFromDeck) {
				if (albumParameters.editedDeckType == GUIBuildDeckBuilderMenu.DeckType.Defence && secondCard.IsUsedInDefenceDeck (albumParameters.selectedDeckIndex)) {
					return "FT_CARD_ALREADY_IN_DECK";
				} else if (albumParameters.editedDeckType == GUIBuildDeckBuilderMenu.DeckType.Attack && secondCard.IsUsedInAttackDeck (albumParameters.selectedDeckIndex)) {
                    return "FT_CARD_ALREADY_IN_DECK";
                } else if (!secondCard.IsOwned) {
                    return "FT_CARD_NOT_OWNED";
                }
            } else if (albumParameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingHeroToDeck) {
				if (secondCard.IsUsedInAttackDeck (albumParameters.selectedDeckIndex) && secondCard.IsUsedInDefenceDeck (albumParameters.selectedDeckIndex)) {
                    return "FT_CARD_ALREADY_IN_DECK";
                } else if (!secondCard.IsOwned) {
                    return "FT_CARD_NOT_OWNED";
                }
            } else if (albumParameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingItemToDeck) {
                if (secondCard.GetGameCard().InventoryItemInitData.slotType != albumParameters.inventoryItemSlotType) {
                    return "FT_CHOOSE_CARD_INVALID_ITEM_TYPE";
                } else if (secondCard.IsAttachedToAnyHero() || albumParameters.chosenCard == secondCard) {
                    return "FT_CHOOSE_CARD_ITEM_IN_USE";
                } else if (!secondCard.IsOwned) {
                    return "FT_CARD_NOT_OWNED";
                }
            }
            return genericInactiveClickKey;
        } else {
            return genericInactiveClickKey;
        }
    }

    /// <summary>
    /// Chooses the message for a disabled evolve button in priority order: max rarity, then not
    /// enough experience, then not owned. Progress is experience divided by the next rarity's
    /// xpEvolveCost, so 40 of 100 gives 0.4, which is below 1 and reports not enough experience. At
    /// max rarity the divisor is 1, which avoids reading past the end of the cost table.
    /// </summary>
    private string HandleEvolveInactiveClick() {
        double upgradeCost = !firstCard.IsMaxRarity() ? InitDataManager.instance.XpCardCosts[(int)firstCard.Card.rarity + 1].xpEvolveCost : 1;
        double currentXp = firstCard != null && firstCard.UserCard != null ? firstCard.UserCard.Experience : 0;
        float progress = (float)(currentXp / upgradeCost);
        if ((int)firstCard.Card.rarity >= System.Enum.GetNames(typeof(Rarity)).Length - 1) {
            return "FT_CARD_EVOLVE_MAX_LEVEL_REACHED";
        } else if (progress < 1f) {
            return "FT_CARD_EVOLVE_NOT_ENOUGH_EXP";
        } else if (!firstCard.IsOwned) {
            return "FT_CARD_NOT_OWNED";
        } else {
            return genericInactiveClickKey;
        }
    }
    #endregion
}
