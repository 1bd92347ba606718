/*
 * Describes one shop promotion as read from JSON and works out its timing and targets at runtime.
 * Date strings are parsed again on each property read, and the activity checks compare them with
 * TimeManager.CurrentUTCTime, so results change as time passes even though no stored field
 * changes. Calendar and Rotation promotions are bounded by endDate, while Context promotions count
 * duration seconds from pendingStartDate, which is written through PendingStartDate once they
 * start. Target lookups read the ShopManager singleton's item list, so they return null until that
 * list exists.
 */
using ZenleRix;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using DefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;

[Serializable]
public class PromotionData
{
    public string promotionId;
    public string promotionGroup;
    [DefaultValue("")] public string itemsGroup;
    public ShopPromotionType promotionType;
    public int promotionArena;
    public ShopPromotionTargetType targetType;
    public List<string> targets;
    public float discount;
    [DefaultValue("")] public string startDate;
    [DefaultValue("")] public string endDate;
    [JsonIgnore] public string triggerConditionString;
    [HideInInspector] public TriggerCondition triggerCondition;
    public ShopPromotionContextType contextType;
    public int duration;
    public int priority;

    /// <summary>
    /// Backing string for PendingStartDate; in this class it is written only through that
    /// property's setter.
    /// </summary>
    [DefaultValue("")] [HideInInspector] public string pendingStartDate;
    [JsonIgnore]
    public DateTime StartDate
    {
        get { return DateTimeConverter.ToDate(startDate, "yyyy-MM-ddTHH:mm:ss.fffZ"); }
    }

    [JsonIgnore]
    public DateTime EndDate
    {
        get { return DateTimeConverter.ToDate(endDate, "yyyy-MM-ddTHH:mm:ss.fffZ"); }
    }

    [JsonIgnore]
    public DateTime PendingStartDate
    {
        get { return DateTimeConverter.ToDate(pendingStartDate, "yyyy-MM-ddTHH:mm:ss.fffZ"); }
        set { pendingStartDate = DateTimeConverter.ToString(value); }
    }

    [JsonIgnore]
    public bool IsPromotionStarted
    {
        // A DateTime whose year is 1, as with default(DateTime), marks a promotion that has no
        // recorded start.
        get { return PendingStartDate.Year > 1; }
    }

    [JsonIgnore]
    public bool IsPromotionActive
    {
        get
        {
            // Calendar and Rotation promotions live by their end date alone; every other type
            // counts as active once a pending start has been recorded.
            if (promotionType == ShopPromotionType.Calendar || promotionType == ShopPromotionType.Rotation)
            {
                return TimeInSecondsLeft > 0;
            }
            else
            {
                return IsPromotionStarted;
            }
        }
    }

    [JsonIgnore]
    public bool IsTimeDependant
    {
        get
        {
            // True for a Calendar promotion whose end is still ahead, or for a started Context
            // promotion with a positive duration; a Context promotion with duration 0 never
            // counts.
            return (promotionType == ShopPromotionType.Calendar && EndDate > TimeManager.CurrentUTCTime)
                || (promotionType == ShopPromotionType.Context && duration > 0 && IsPromotionStarted);
        }
    }

    [JsonIgnore]
    public int TimeInSecondsLeft
    {
        get
        {
            // A started Context promotion counts down from its own duration, so duration 600 and a
            // start 100 seconds ago give 500. Every other case, including an unstarted Context
            // promotion, uses the seconds until EndDate, which go negative once it passes.
            if (promotionType == ShopPromotionType.Context && IsPromotionStarted)
            {
                return duration - (int)(TimeManager.CurrentUTCTime - PendingStartDate).TotalSeconds;
            }
            else
            {
                return (int)(EndDate - TimeManager.CurrentUTCTime).TotalSeconds;
            }
        }
    }

    public ShopItem GetTargetItem()
    {
        // A missing shop list returns null without logging, unlike the empty-targets case below.
        if (PersistentSingleton<ShopManager>.instance.shopItemsList == null)
            return null;

        if (targets.IsEmptyOrNull())
        {
            Debug.LogError("'targets' list is empty or null!");
            return null;
        }

        // Targets are tried in list order, and the first id found in the shop list wins; later
        // matches are ignored.
        for (int i = 0; i < targets.Count; i++)
        {
            ShopItem foundShopItem = PersistentSingleton<ShopManager>.instance.shopItemsList.shopItems.Find(item => item.itemId == targets[i]);

            if (foundShopItem != null)
            {
                return foundShopItem;
            }
        }

        Debug.LogError("Couldn't find any item from targets in shopItemsList for promotion: " + promotionId);
        return null;
    }

    public ShopItem[] GetTargetItems()
    {
        if (PersistentSingleton<ShopManager>.instance.shopItemsList == null)
            return null;

        if (targets.IsEmptyOrNull())
        {
            Debug.LogError("'targets' list is empty or null!");
            return null;
        }

        List<ShopItem> tempTargets = new List<ShopItem>();
        foreach (var target in targets)
            tempTargets.Add(PersistentSingleton<ShopManager>.instance.shopItemsList.shopItemsById[target]);
        return tempTargets.ToArray();
    }

    public Core.Enums.ShopCategoryType GetTargetCategory()
    {
        if (targets.IsEmptyOrNull())
        {
            Debug.LogError("'targets' list is empty or null!");
            return Core.Enums.ShopCategoryType.Chests;
        }

        try
        {
            // Only the first target is used; if Enum.Parse cannot turn its text into a
            // ShopCategoryType it throws, and that case falls back to Chests just as an empty list
            // does.
            return (Core.Enums.ShopCategoryType)Enum.Parse(typeof(Core.Enums.ShopCategoryType), targets[0]);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Couldn't parse '{0}' to ShopCategoryType enum. This parse can be done only when 'targetType' is set to: ShopPromotionTargetType.Category.\nException: {1}", targets[0], e));
            return Core.Enums.ShopCategoryType.Chests;
        }
    }

    public bool CheckContextPromotionAvailability(TriggerCondition triggerCondition, User userData)
    {
        return triggerCondition.IsTriggerConditionValid(userData);
    }
}
