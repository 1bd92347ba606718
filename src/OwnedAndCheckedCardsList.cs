/*
 * Stores which owned cards, keyed by base code name, the player has checked. The list is saved as
 * JSON in PlayerPrefs, and each change is saved right away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class OwnedAndCheckedCardsList
{
	public List<OwnedAndCheckedCard> list = new List<OwnedAndCheckedCard>();
	
    public void SaveOwnedAndCheckedCardsList()
    {
        PlayerPrefsManager.SetString("ownedAndCheckedCards", JsonConvert.SerializeObject(this));
    }
    
    public void AddCardToList(string baseCodeName)
    {
    	// A duplicate name is logged and ignored, so each base name appears at most once.
    	if (list.Find(card => card.baseCardCodeName == baseCodeName) != null)
    	{
    		Debug.LogError("Card is currently in ownedAndCheckedCardsList. Shouldn't happen!");
    		return;
    	}
    	
    	list.Add(new OwnedAndCheckedCard(baseCodeName));
    	this.SaveOwnedAndCheckedCardsList();
    }
    
    public bool WasCardChecked(string baseCodeName)
    {
    	OwnedAndCheckedCard ownedAndCheckedCard = list.Find(cardF => cardF.baseCardCodeName == baseCodeName);
    	if (ownedAndCheckedCard == null)
    	{
    		// An unknown name counts as not checked.
    		Debug.LogError(String.Format("There is no card with name {0} in WasCardChecked in OwnedAndcheckedCardsList", baseCodeName));
    		return false;
    	}
    	
    	return ownedAndCheckedCard.wasChecked;
    }
    
    public void SetChecked(string baseCodeName)
    {
    	OwnedAndCheckedCard ownedAndCheckedCard = list.Find(cardF => cardF.baseCardCodeName == baseCodeName);
    	if (ownedAndCheckedCard == null)
    	{
    		// An unknown name is logged and nothing is saved. Only cards added through
    		// AddCardToList can be marked.
    		Debug.LogError(String.Format("There is no card with name {0} in SetChecked in OwnedAndcheckedCardsList", baseCodeName));
    		return;
    	}
    	
    	ownedAndCheckedCard.wasChecked = true;
    	this.SaveOwnedAndCheckedCardsList();
    }
}
