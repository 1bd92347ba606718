/*
 * Keeps a per-card "new" flag keyed by base card code name and writes the whole list as JSON to
 * the "cardsStatuses" preference after every change. SetCardNew and SetCardOld look the card up by
 * linear search, add an entry when it is absent, and then save. IsCardNew treats an unknown card
 * as new and records it that way, so even a query can write to preferences.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenleRix;

[Serializable]
public class CardsStatusesList
{
    public List<CardStatus> list = new List<CardStatus>();

    public void SaveCardsStatusesListToPrefs()
    {
        // Serializes this whole object, so the stored JSON wraps the entries in a "list" field.
        PlayerPrefsManager.SetString("cardsStatuses",
            Newtonsoft.Json.JsonConvert.SerializeObject(this));
        PlayerPrefsManager.Save();
    }

    public void SetCardNew(string cardBaseCodeName)
    {
        CardStatus cardData =
            list.Find((CardStatus obj) => 
            {
                return obj.baseCardCodeName == cardBaseCodeName;
            });
        // Find returns the first matching entry, so only that entry is changed.
        if (cardData == null)
        {
            list.Add(new CardStatus()
            {
                baseCardCodeName = cardBaseCodeName,
                isNew = true
            });
        }
        else
        {
            cardData.isNew = true;
        }
        SaveCardsStatusesListToPrefs();
    }

    public void SetCardOld(string cardBaseCodeName)
    {
        CardStatus cardData =
            list.Find((CardStatus obj) => 
            {
                return obj.baseCardCodeName == cardBaseCodeName;
            });
        if (cardData == null)
        {
            list.Add(new CardStatus()
            {
                baseCardCodeName = cardBaseCodeName,
                isNew = false
            });
        }
        else
        {
            cardData.isNew = false;
        }
        SaveCardsStatusesListToPrefs();
    }

    public bool IsCardNew(string baseCodeName)
    {
        CardStatus cardData =
            list.Find((CardStatus obj) => 
            {
                return obj.baseCardCodeName == baseCodeName;
            });
        if (cardData != null)
        {
            return cardData.isNew;
        }
        else
        {
            // An unseen card is recorded as new and saved before answering, so the next call finds
            // an entry.
            SetCardNew(baseCodeName);
            return true;
        }
    }
}
