/*
 * Shop entry for a timed shield, with ItemType PVPShield. The constructor copies the work time
 * into timeInSeconds and records the pack size.
 */
using Core.Enums;
using Core.InitData;
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ShopItemChestsShield : ShopItem
{
	public float timeInSeconds;
	public PackSize packSize;

    public ShopItemChestsShield(){}

    public ShopItemChestsShield (ShopItemInitData itemInitData, ShopItemPriceData priceData) : base (itemInitData, priceData)
    {
        // The init data's workTime is stored unchanged as a number of seconds.
        timeInSeconds = itemInitData.workTime;
        packSize      = itemInitData.packSize;
    }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.PVPShield;
        }
    }

    public override string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}
