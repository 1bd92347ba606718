/*
 * Groups of localization text, numbered from zero, with SecuredEnumConverter used for JSON.
 */
using Newtonsoft.Json;

using UnityEngine;


[MongoEnum, JsonConverter(typeof(SecuredEnumConverter<LocalizationType>))]
public enum LocalizationType
{
	Cards = 0,
	GUI,
	Tutorial,
	FloatingText,
	Notifications
}
