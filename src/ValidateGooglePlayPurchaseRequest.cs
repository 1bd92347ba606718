/*
 * Sends a purchase transaction, serialized to JSON, for server validation and returns the
 * transaction the server sends back. On success it records an analytics event before calling the
 * base callback. Response deserializes the script data's transaction object with Newtonsoft.Json,
 * or returns null when none is present.
 */
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using GameSparks.Core;
using ZenleRix;

public class ValidateGooglePlayPurchaseRequest : RequestWithOutput<ShopTransaction>
{
    public ValidateGooglePlayPurchaseRequest(ShopTransaction transaction)
        : base("ValidateGooglePlayPurchase")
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
        if (response.ScriptData.GetObject("transaction") != null)
        {
            ShopTransaction transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<ShopTransaction>(response.ScriptData.GetObject("transaction").JSON);
            return transaction;
        }
        else
        {
            return null;
        }
    }
}
