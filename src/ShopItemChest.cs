/*
 * Shop entry for a chest. The constructor resolves the chest's code name into its init data
 * through InitDataManager and records the pack size.
 */
using Core.Enums;
using Core.InitData;
using Core;
using System;
using UnityEngine;
using Newtonsoft.Json;


[Serializable]
public class ShopItemChest : ShopItem
{
    public PackSize packSize;
    public ChestInitData chestInitData;

    public ShopItemChest() { }

    public ShopItemChest(ShopItemInitData itemInitData, ShopItemPriceData priceData) : base(itemInitData, priceData)
    {
        // When no chest matches the code name, chestInitData stays null and the constructor's null
        // check adds nothing further.
        this.chestInitData = InitDataManager.instance.FindChest(itemInitData.chestCodeName);
        this.packSize      = itemInitData.packSize;

        if (this.chestInitData == null)
        {
            return;
        }
    }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.Chest;
        }
    }

     public override string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}
