/*
 * Player statistics and ids that a trigger condition can test, with None as zero and serialisation
 * through SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<TriggerConditionParameterType>))]
public enum TriggerConditionParameterType
{
    None = 0,
    Level,
    Wins,
    Loses,
    Experience,
    Trophies,
    Gems,
    Gold,
    ConsecutiveLoses,
    ConsecutiveWins,
    ItemId,
    ArenaId
}
