/*
 * Scheduling kinds for shop promotions, numbered from zero and serialised through
 * SecuredEnumConverter.
 */
using Newtonsoft.Json;



[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<ShopPromotionType>))]
public enum ShopPromotionType
{
	Calendar = 0,
	Context,
	OneTime,
	FirstTime,
	Rotation,
}
