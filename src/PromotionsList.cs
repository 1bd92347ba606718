/*
 * Holds promotions twice: as one flat list and as per-type lists in promotionsByType, and
 * AddPromotion and RemovePromotion keep both in step. Lookups by type return the live per-type
 * list, and PickBestPromotion chooses one promotion of a type from it. The constructor copies
 * entries from the given list and treats null as empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PromotionsList {

    public List<PromotionData> promotions;
    public Dictionary<ShopPromotionType, List<PromotionData>> promotionsByType;

    public PromotionsList(List<PromotionData> list)
    {
        if (list == null)
        {
            list = new List<PromotionData>();
        }

        // The caller's list is copied through AddPromotion, so outside changes to it do not reach this object.
        promotions = new List<PromotionData>();
        promotionsByType = new Dictionary<ShopPromotionType, List<PromotionData>>();

        foreach (var p in list)
        {
            AddPromotion(p);
        }
    }

    public bool Contains(PromotionData promotion)
    {
        return promotions.Contains(promotion);
    }

    /// <summary>
    /// Adds to both the flat list and the type index.
    /// </summary>
    public void AddPromotion(PromotionData promotion)
    {
        // There is no duplicate check, so adding the same promotion twice stores it twice in both
        // collections.
        List<PromotionData> foundPromotions = null;
        if (!promotionsByType.TryGetValue(promotion.promotionType, out foundPromotions))
        {
            promotionsByType[promotion.promotionType] = foundPromotions = new List<PromotionData>();
        }

        foundPromotions.Add(promotion);
        promotions.Add(promotion);
    }

    public void RemovePromotion(PromotionData promotion)
    {
        promotions.Remove(promotion);
        // The promotion's type must already be a key, or the dictionary indexer throws
        // KeyNotFoundException; List.Remove drops only the first matching reference.
        promotionsByType[promotion.promotionType].Remove(promotion);
    }

    public List<PromotionData> FindPromotionsByType(ShopPromotionType promotionType)
    {
        List<PromotionData> promotions = null;

        if (!promotionsByType.TryGetValue(promotionType, out promotions))
        {
            Debug.LogError("Couldn't find promotions for type: " + promotionType);
            return new List<PromotionData>();
        }

        // The stored list itself is returned, so changes the caller makes to it change the index;
        // a missing type gets a new empty list that is not stored.
        return promotions;
    }

    public PromotionData FindPromotionById(string promotionId)
    {
        return promotions.Find(p => p.promotionId == promotionId);
    }

    public PromotionData PickBestPromotion(ShopPromotionType promotionType)
    {
        PromotionData result = null;

        // The first promotion of the type is the default pick. A later one replaces it only if it
        // has the same targetType, the same targets list instance and a strictly larger discount.
        // An empty list yields null, and a type never added makes the indexer throw.
        foreach (PromotionData promotion in promotionsByType[promotionType])
        {
            if (result == null)
            {
                result = promotion;
                continue;
            }

            if (promotion.targetType == result.targetType && promotion.targets == result.targets && promotion.discount > result.discount)
            {
                result = promotion;
            }
        }

        return result;
    }

    public void CheckContextPromotionsAvailability()
    {
        foreach (var p in promotions)
        {
            // Only Context promotions are checked, against User.LocalUser; those without a trigger
            // are logged and skipped.
            if (p.promotionType == ShopPromotionType.Context)
            {
                if (p.triggerCondition == null)
                {
                    Debug.LogError("TriggerCondition in ContextPromotion is null! PromotionID: " + p.promotionId);
                    continue;
                }

                p.CheckContextPromotionAvailability(p.triggerCondition, User.LocalUser);
            }
        }
    }
}
