/*
 * Daily spin kinds are free (0) or paid (1), with JSON handled by SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<DailySpinType>))]
public enum DailySpinType
{
	Free = 0,
	Paid
}
