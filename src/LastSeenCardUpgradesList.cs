/*
 * Keeps one entry per base card for the last upgrade level the player has seen. The level is the
 * card's rarity, plus one when the card can be upgraded. The list is saved as JSON under a
 * PlayerPrefs key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


[Serializable]
public class LastSeenCardUpgradesList
{
	public List<LastSeenCardUpgrade> list = new List<LastSeenCardUpgrade>();
	
    public void SaveLastSeenCardUpgradesList()
    {
        PlayerPrefsManager.SetString("lastSeenCardUpgrades", JsonConvert.SerializeObject(this));
    }

    public void UpgradeCardsSeenUpgrades(List<LinkedCard> linkedCards)
    {
    	// Updates the entries on the CardsManager's LastSeenCardUpgrades instance, then saves this
    	// instance.
    	for(int i=0;i<linkedCards.Count;i++)
    		PersistentSingleton<CardsManager>.instance.LastSeenCardUpgrades.UpdateCardSeenUpgrade(linkedCards[i]);
    	
    	this.SaveLastSeenCardUpgradesList();
    }
    
    /// <summary>
    /// Does not save. Callers have to call SaveLastSeenCardUpgradesList themselves.
    /// </summary>
    public void UpdateCardSeenUpgrade(LinkedCard linkedCard, bool isInEvolveWindow = false)
    {
    	LastSeenCardUpgrade storedCardInfo = list.Find(obj => obj.baseCardCodeName == linkedCard.Card.BaseCodeName);
		if (storedCardInfo != null)
		{
			// For example, a card of rarity 2 that can be upgraded is stored as 3.
			storedCardInfo.lastSennUpgradeRarity = linkedCard.Card.rarity + (linkedCard.CanUpgrade() ? 1 : 0);
		}
		else
		{
			list.Add(new LastSeenCardUpgrade()
			{
				baseCardCodeName = linkedCard.Card.BaseCodeName, 
				lastSennUpgradeRarity = linkedCard.Card.rarity + (linkedCard.CanUpgrade() ? 1 : 0)
			});
		}
    }
}
