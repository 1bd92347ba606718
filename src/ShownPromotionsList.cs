/*
 * Keeps the ids of promotions already shown, without duplicates, and stores the whole object as
 * JSON in player prefs under "shownPromotionsList".
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ShownPromotionsList
{
    public List<string> shownPromotions = new List<string>();

    public ShownPromotionsList() { }

    public void AddShownPromotion(string promotionId)
    {
        if (!shownPromotions.Contains(promotionId))
        {
            shownPromotions.Add(promotionId);
        }

        // Saving runs on each call, even when the id was already listed.
        SaveToPlayerPrefs();
    }

    public void SaveToPlayerPrefs()
    {
        PlayerPrefsManager.SetString("shownPromotionsList", JsonConvert.SerializeObject(this));
        PlayerPrefsManager.Save();
    }

    public bool Contains(string promotionId)
    {
        return shownPromotions.Contains(promotionId);
    }
}
