/*
 * Groups hero inventories by hero package name. It gives lookups by package name or by hero code
 * name, and an item search across all heroes.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using UnityEngine;

[System.Serializable]
public class UserInventory
{
    public Dictionary<string, HeroInventory> heroPackageNameToInventory = new Dictionary<string, HeroInventory>();

    public UserInventory()
    {
    }

    public HeroInventory GetHeroInventoryByPackageName(string heroPackageName)
    {
        HeroInventory heroInventory = null;
        // A missing key gives a new HeroInventory that is not stored in the dictionary, so changes
        // to it are not kept.
        if (!heroPackageNameToInventory.TryGetValue(heroPackageName, out heroInventory))
        {
            heroInventory = new HeroInventory();
        }

        return heroInventory;
    }

    public HeroInventory GetHeroInventoryByCodeName(string heroCodeName)
    {
        if(heroCodeName.IsNullOrEmpty())
        {
            // A null or empty code name returns null instead of an inventory.
            return null;
        }

        // The package name is the text before the first underscore, so "HeroLich_l" looks up
        // "HeroLich".
        return GetHeroInventoryByPackageName(heroCodeName.Split('_')[0]);
    }

    public bool ContainsItem(string itemCodeName)
    {
        // Returns true as soon as any hero's inventory holds the item.
        foreach(HeroInventory heroInventory in heroPackageNameToInventory.Values)
        {
            if(heroInventory.ContainsItem(itemCodeName))
            {
                return true;
            }
        }

        return false;
    }
}
