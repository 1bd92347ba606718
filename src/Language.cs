/*
 * Supported languages, with English as zero; serialisation goes through SecuredEnumConverter.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<Language>))]
public enum Language
{
	English = 0,
	Polish,
	French,
	German
}
