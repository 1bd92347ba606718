/*
 * Presents a single card for sale in the build shop. The constructor looks up the card's game data
 * by code name and fills bindable experience values. The card visual is found and configured
 * lazily, either on the first read of CardBase or by an explicit Init call. Each property setter
 * pushes its change to bound views through NotifyProperty. Init needs a GUICardBase somewhere
 * among the object's children.
 */
using System;
using Core.Delegates;
using Core.Enums;
using Core.InitData;
using Foundation;
using UnityEngine;

/// <summary>
/// GUI build card shop item.
/// </summary>
public class GUIBuildCardShopItem : GUIBuildShopItem
{
    #region Private Fields

    private float nextLevelReq;
    private float currentExp;
    private string expProgressText;
    private GameCard gameCard;
    private GUICardBase cardBase;

    #endregion

    #region Public Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="category">Category.</param>
    /// <param name="isShownInBundle">True if item is shown in bundle, false otherwise.</param>
    public GUIBuildCardShopItem(ShopItemCard data, ShopCategoryViewModel category, bool isShownInBundle = false)
        : base(data, category, isShownInBundle)
    {
        gameCard = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(data.codeName);

        // When no card matches, the error is logged and the rest of the constructor is skipped, so
        // the layout height and experience values keep their defaults and a later Init passes a
        // null card on to the card view.
        if (gameCard == null)
        {
            Debug.LogError("There is no gameCard wiht name " + Card.SimpleToCardCodeName(data.codeName));
            return;
        }

        LayoutElementHeight = isShownInBundle ? GUIBuildShopItem.chestsAndCardsBundleItemHeight : GUIBuildShopItem.chestsAndCardsShopItemHeight;
        NextLevelReq = 5000;
        // The integer overload of Random.Range excludes the upper bound, giving 0 to 4499; with
        // 1234 drawn, the text below reads "1234/5000".
        CurrentExp = UnityEngine.Random.Range(0, 4500);
        ExpProgressText = CurrentExp + "/" + NextLevelReq;
    }

    #endregion

    #region Public Properties

    public float NextLevelReq
    {
        get
        {
            return nextLevelReq;
        }

        set
        {
            nextLevelReq = value;
            NotifyProperty("NextLevelReq", NextLevelReq);
        }
    }

    public float CurrentExp
    {
        get
        {
            return currentExp;
        }

        set
        {
            currentExp = value;
            NotifyProperty("CurrentExp", CurrentExp);
        }
    }

    public string ExpProgressText
    {
        get
        {
            return expProgressText;
        }

        set
        {
            expProgressText = value;
            NotifyProperty("ExpProgressText", ExpProgressText);
        }
    }

    public GUICardBase CardBase
    {
        get
        {
            // The first read runs Init, which finds and sets up the child card view, and later
            // reads reuse the stored reference.
            if(cardBase != null)
            {
                return cardBase;
            }

            Init();
            return cardBase;
        }
    }

    public GameCard GameCard
    {
        get
        {
            return gameCard;
        }
    }

    #endregion

    #region Overriden methods

    public override void Init()
    {
        cardBase = gameObject.GetComponentInChildren<GUICardBase>();
        // The card view is filled from the looked-up game card, then its image and border
        // materials get their keywords and its experience progress is turned off.
        cardBase.UpdateWithGameCard(gameCard, false);
        cardBase.EnableCardImageMaterialKeyword("UNITY_UI_ALPHACLIP");
        cardBase.EnableCardImageMaterialKeyword("IGNORE_ALPHA");
        cardBase.EnableCardBorderMaterialKeyword("_USE_CLIPRECT");
		cardBase.SetExpProgressVisibility(false);
    }
    #endregion
}
