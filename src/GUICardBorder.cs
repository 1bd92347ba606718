/*
 * Bindable model for a card's frame: it exposes a mana cost, nine rarity-specific border sprites
 * and a grayscale amount, and every property setter raises a change notification under the
 * property's own name. ChangeCardBorderElements fills all sprites at once from AssetPool, and
 * ToggleGrayscale sets GrayscaleProgress to 1 or 0. A new instance starts grayscale.
 */
using Core.Enums;
using Foundation.Databinding;
using UnityEngine;

public class GUICardBorder : ObservableObject
{
    /// <summary>
    /// Tracks the last toggle state so ToggleGrayscale can skip repeated requests; starts false.
    /// </summary>
    private bool isGrayscaleOn;

    public GUICardBorder()
    {
        // Because isGrayscaleOn starts false, this call always passes the change check and sets
        // GrayscaleProgress to 1 with a notification.
        ToggleGrayscale(true);
    }

    /// <summary>
    /// Each sprite name is a fixed prefix joined with the rarity's enum name, so a rarity member R
    /// loads "BorderTopR" and so on from the BorderPartImage pool. The mana cost is set first, then
    /// the nine sprites, giving ten separate notifications.
    /// </summary>
    public void ChangeCardBorderElements(Rarity rarity, int manaCost)
    {
        ManaCost = manaCost;
        ManaSlotSprite = AssetPool.Load<Sprite>("BorderManaSlot" + rarity, AssetType.BorderPartImage);
        TopLeftBorderSprite = AssetPool.Load<Sprite>("BorderTopLeft" + rarity, AssetType.BorderPartImage);
        TopRightBorderSprite = AssetPool.Load<Sprite>("BorderTopRight" + rarity, AssetType.BorderPartImage);
        BottomRightBorderSprite = AssetPool.Load<Sprite>("BorderBottomRight" + rarity, AssetType.BorderPartImage);
        BottomLeftBorderSprite = AssetPool.Load<Sprite>("BorderBottomLeft" + rarity, AssetType.BorderPartImage);
        LeftBorderSprite = AssetPool.Load<Sprite>("BorderLeft" + rarity, AssetType.BorderPartImage);
        TopBorderSprite = AssetPool.Load<Sprite>("BorderTop" + rarity, AssetType.BorderPartImage);
        RightBorderSprite = AssetPool.Load<Sprite>("BorderRight" + rarity, AssetType.BorderPartImage);
        BottomBorderSprite = AssetPool.Load<Sprite>("BorderBottom" + rarity, AssetType.BorderPartImage);
    }

    /// <summary>
    /// Only a change of state writes GrayscaleProgress: calling with true twice notifies once, and
    /// a value set from here is exactly 1 or 0.
    /// </summary>
    public void ToggleGrayscale(bool isOn)
    {
        if (isOn != isGrayscaleOn)
        {
            isGrayscaleOn = isOn;
            GrayscaleProgress = isGrayscaleOn ? 1f : 0f;
        }
    }

    private int manaCost;
    public int ManaCost
    {
        get { return manaCost; }
        set
        {
            // Setters notify without comparing old and new values, so assigning the same value
            // again still raises an event.
            manaCost = value;
            NotifyProperty("ManaCost", ManaCost);
        }
    }

    private Sprite manaSlotSprite;
    public Sprite ManaSlotSprite
    {
        get { return manaSlotSprite; }
        set
        {
            manaSlotSprite = value;
            NotifyProperty("ManaSlotSprite", ManaSlotSprite);
        }
    }

    private Sprite topLeftBorderSprite;
    public Sprite TopLeftBorderSprite
    {
        get { return topLeftBorderSprite; }
        set
        {
            topLeftBorderSprite = value;
            NotifyProperty("TopLeftBorderSprite", TopLeftBorderSprite);
        }
    }

    private Sprite topRightBorderSprite;
    public Sprite TopRightBorderSprite
    {
        get { return topRightBorderSprite; }
        set
        {
            topRightBorderSprite = value;
            NotifyProperty("TopRightBorderSprite", TopRightBorderSprite);
        }
    }

    private Sprite bottomRightBorderSprite;
    public Sprite BottomRightBorderSprite
    {
        get { return bottomRightBorderSprite; }
        set
        {
            bottomRightBorderSprite = value;
            NotifyProperty("BottomRightBorderSprite", BottomRightBorderSprite);
        }
    }

    private Sprite bottomLeftBorderSprite;
    public Sprite BottomLeftBorderSprite
    {
        get { return bottomLeftBorderSprite; }
        set
        {
            bottomLeftBorderSprite = value;
            NotifyProperty("BottomLeftBorderSprite", BottomLeftBorderSprite);
        }
    }

    private Sprite leftBorderSprite;
    public Sprite LeftBorderSprite
    {
        get { return leftBorderSprite; }
        set
        {
            leftBorderSprite = value;
            NotifyProperty("LeftBorderSprite", LeftBorderSprite);
        }
    }

    private Sprite topBorderSprite;
    public Sprite TopBorderSprite
    {
        get { return topBorderSprite; }
        set
        {
            topBorderSprite = value;
            NotifyProperty("TopBorderSprite", TopBorderSprite);
        }
    }

    private Sprite rightBorderSprite;
    public Sprite RightBorderSprite
    {
        get { return rightBorderSprite; }
        set
        {
            rightBorderSprite = value;
            NotifyProperty("RightBorderSprite", RightBorderSprite);
        }
    }

    private Sprite bottomBorderSprite;
    public Sprite BottomBorderSprite
    {
        get { return bottomBorderSprite; }
        set
        {
            bottomBorderSprite = value;
            NotifyProperty("BottomBorderSprite", BottomBorderSprite);
        }
    }

    private float grayscaleProgress;
    public float GrayscaleProgress
    {
        get { return grayscaleProgress; }
        // GrayscaleProgress can also be set directly to any float; ToggleGrayscale still compares
        // against its own stored flag, not this value.
        set
        {
            grayscaleProgress = value;
            NotifyProperty("GrayscaleProgress", GrayscaleProgress);
        }
    }
}
