/*
 * Records one store purchase with its ids, receipt, signature, price and grant flags; ToJson
 * serializes every public field, and ToStringShort gives a one-line summary.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ShopTransaction
{
    public Store store;
    public ShopTransactionStatus status;
    public string transactionId;
    public string productId;
    public string itemId;
    public string receipt;
    public string signature;
    public string currency;
    public float price;
    public string displayPrice;
    public string steamId;
    public string localizedItemName;
    public string promotionId;
    public bool testPurchase;
    public bool fakePurchase;
    public bool itemGranted;

    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Leaves out receipt, signature and price, keeping only the store, the status and the three
    /// ids.
    /// </summary>
    public string ToStringShort()
    {
        return string.Format("Store: {0}, ShopTransactionStatus: {1}, TransactionId: {2}, ProductId: {3}, ItemId: {4}",
            store, status, transactionId, productId, itemId);
    }
}
