/*
 * Reward kinds, numbered from zero, with JSON handled by SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<RewardCategory>))]
public enum RewardCategory
{
	CardPack = 0,
	Chest,
	Gold,
	Gems,
	Tickets,
}
