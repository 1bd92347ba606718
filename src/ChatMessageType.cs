/*
 * Chat channel types are numbered from zero, and JSON goes through SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<ChatMessageType>))]
public enum ChatMessageType
{
	Region = 0,
	Clan,
	User
}
