/*
 * Notification kinds for guardians, chests, attacks and daily claims, numbered from zero and
 * serialised through SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<NotificationType>))]
public enum NotificationType
{
	GuardianHatch = 0,
	PlayerAttacked,
	ChestUnlocked,
	ChestNotOpened,
	ChestSpawnSpecial,
	ChestSpawnFree,
	ClaimDaily,
	GuardianBallReady,
	GuardianDummyReady,
	GuardianFeedReady
}
