/*
 * Logical and comparison operators for trigger conditions, with None as zero; JSON goes through
 * SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<TriggerConditionOperatorType>))]
public enum TriggerConditionOperatorType
{
	None = 0,
	And,
	Or,
	Equal,
	LesserThan,
	LesserThanOrEqual,
	GreaterThan,
	GreaterThanOrEqual
}
