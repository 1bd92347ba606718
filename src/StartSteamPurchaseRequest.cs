using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "StartSteamPurchase": sends the shop transaction and yields the transaction the server
/// sends back, or null when the answer holds none.
/// </summary>
public class StartSteamPurchaseRequest : RequestWithOutput<ShopTransaction>
{
	public StartSteamPurchaseRequest(ShopTransaction transaction) : base("StartSteamPurchase")
	{
		AddJson("transaction", "json", transaction.ToJson());
	}

	protected override ShopTransaction Response(LogEventResponse response)
	{
		GSData gsTransaction = response.ScriptData.GetGSData("transaction");
		return gsTransaction != null ? JsonConvert.DeserializeObject<ShopTransaction>(gsTransaction.JSON) : null;
	}
}
