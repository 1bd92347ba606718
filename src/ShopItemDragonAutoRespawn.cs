/*
 * Shop entry for a timed dragon auto-respawn. The constructor copies the init data's work time
 * into timeInSeconds.
 */
using Core.Enums;
using Core.InitData;
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ShopItemDragonAutoRespawn : ShopItem
{
	public float timeInSeconds;

    public ShopItemDragonAutoRespawn() {}

    public ShopItemDragonAutoRespawn (ShopItemInitData itemInitData, ShopItemPriceData priceData) : base (itemInitData, priceData)
    {
        timeInSeconds = itemInitData.workTime;
    }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.DragonAutoRespawn;
        }
    }

    public override string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}
