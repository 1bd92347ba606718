/*
 * What a shop promotion applies to: one item, one category, or everything.
 */
using Newtonsoft.Json;



[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<ShopPromotionTargetType>))]
public enum ShopPromotionTargetType
{
	Item = 0,
	Category,
	All,
}
