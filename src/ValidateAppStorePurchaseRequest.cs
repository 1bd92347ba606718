using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "ValidateAppStorePurchase": sends the shop transaction and yields the transaction the
/// server sends back, or null when the answer holds none.
/// </summary>
public class ValidateAppStorePurchaseRequest : RequestWithOutput<ShopTransaction>
{
	public ValidateAppStorePurchaseRequest(ShopTransaction transaction) : base("ValidateAppStorePurchase")
	{
		AddJson("transaction", "json", transaction.ToJson());
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}

	protected override ShopTransaction Response(LogEventResponse response)
	{
		GSData gsTransaction = response.ScriptData.GetGSData("transaction");
		return gsTransaction != null ? JsonConvert.DeserializeObject<ShopTransaction>(gsTransaction.JSON) : null;
	}
}
