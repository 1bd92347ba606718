/*
 * Store identifiers, with Unknown as the zero default; JSON goes through SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<Store>))]
public enum Store
{
	Unknown = 0,
	AppStore,
	GooglePlay,
	Steam
}
