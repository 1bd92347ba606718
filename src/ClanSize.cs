/*
 * Says whether a clan has free places (0) or is full (1); JSON goes through SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<ClanSize>))]
public enum ClanSize
{
	WithEmptySpaces = 0,
	Full
}
