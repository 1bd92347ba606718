/*
 * Tracks which item code name sits in each slot and how many equipped items belong to each item
 * set. Item data is resolved through InitDataManager for each non-empty slot.
 * RefreshSetItemsEquipped rebuilds the set counts from scratch; until it runs after a slot change,
 * HasFullSetEquiped reads stale counts.
 */
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;

[System.Serializable]
public class HeroInventory
{
    public Dictionary<InventoryItemSlotType, string> slotTypeToItemCodeName;
    public Dictionary<string, int> setItemsEquipped;

    public HeroInventory()
    {
        slotTypeToItemCodeName = new Dictionary<InventoryItemSlotType, string>();
        setItemsEquipped = new Dictionary<string, int>();
    }

    public void RefreshSetItemsEquipped()
    {
        // Clearing first matters, since recounting without it would add onto the old totals.
        ClearSetItemsEquipped();
        InitSetItemsEquipped();
    }

    public List<InventoryItemInitData> GetInventoryItemsList()
    {
        List<InventoryItemInitData> inventoryItemsInitDatas = new List<InventoryItemInitData>();

        foreach (KeyValuePair<InventoryItemSlotType, string> slotTypeCodeNamePair in slotTypeToItemCodeName)
        {
            // Slots holding a null or empty code name are skipped.
            if (slotTypeCodeNamePair.Value.IsNotNullOrEmpty())
            {
                inventoryItemsInitDatas.Add(PersistentSingleton<InitDataManager>.instance.FindInventoryItem(slotTypeCodeNamePair.Value));
            }
        }

        return inventoryItemsInitDatas;
    }

    /// <summary>
    /// Lazy form of GetInventoryItemsList: lookups run as the caller enumerates, and changing
    /// slotTypeToItemCodeName mid-enumeration throws InvalidOperationException.
    /// </summary>
    public IEnumerable<InventoryItemInitData> GetInventoryItemsEnumerable()
    {
        foreach (KeyValuePair<InventoryItemSlotType, string> pair in slotTypeToItemCodeName)
        {
            if (pair.Value.IsNotNullOrEmpty())
            {
                yield return PersistentSingleton<InitDataManager>.instance.FindInventoryItem(pair.Value);
            }
        }
    }

    public bool ContainsItem(string itemCodeName)
    {
        // A linear search over slot values; the item counts as held if any slot contains it.
        var hasItem = slotTypeToItemCodeName.ContainsValue(itemCodeName);

        return hasItem;
    }

    /// <summary>
    /// Returns true if equipped item set is full.
    /// </summary>
    public bool HasFullSetEquiped(string setCodeName)
    {
        // Full means exactly 4 equipped items of the set; 3 gives false, and an absent set gives
        // false without a key lookup error.
        bool result = setItemsEquipped.ContainsKey(setCodeName) && setItemsEquipped[setCodeName] == 4;
        return result;
    }

    private void ClearSetItemsEquipped()
    {
        setItemsEquipped.Clear();
    }

    /// <summary>
    /// Fills the counts of this inventory from its equipped items.
    /// </summary>
    private void InitSetItemsEquipped()
    {
        HeroInventory selectedHeroInventory = this;
        foreach (InventoryItemInitData inventoryItemInitData in selectedHeroInventory.GetInventoryItemsEnumerable())
        {
            // Example: items from sets S, S and T give counts S=2 and T=1.
            if (!selectedHeroInventory.setItemsEquipped.ContainsKey(inventoryItemInitData.setCodeName))
            {
                selectedHeroInventory.setItemsEquipped.Add(inventoryItemInitData.setCodeName, 0);
            }
            selectedHeroInventory.setItemsEquipped[inventoryItemInitData.setCodeName]++;
        }
    }
}
