/*
 * Progress and error states of a shop transaction, with None as zero; serialisation goes through
 * SecuredEnumConverter.
 */
using Newtonsoft.Json;



[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<ShopTransactionStatus>))]
public enum ShopTransactionStatus
{
	None = 0,
	Started,
	PurchaseSuccess,
	PurchaseError,
	Pending,
	VeryficationError,
	Verified,
	GrantItemError,
	ReceivedConfirmation,
}
