using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetShopItemsList": the prices of the shop's items for this user.
/// </summary>
public class GetShopItemsListRequest : RequestWithOutput<List<ShopItemPriceData>>
{
	public GetShopItemsListRequest() : base("GetShopItemsList")
	{
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<ShopItemPriceData> Response(LogEventResponse response)
	{
		List<ShopItemPriceData> result = new List<ShopItemPriceData>();
		List<GSData> items = response.ScriptData.GetGSDataList("shopItems");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<ShopItemPriceData>(item.JSON));
			}
		}
		return result;
	}
}
