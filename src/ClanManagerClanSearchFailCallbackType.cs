/*
 * Reasons a clan search can report failure to its callback, numbered from zero.
 */
using UnityEngine;

public enum ClanManagerClanSearchFailCallbackType
{
	DBFail, 
	LocalFail,
	LongRequestDelay
}
