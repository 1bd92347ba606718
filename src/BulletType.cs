/*
 * There are two bullet kinds; Entity is zero and therefore the default, and Area is one.
 */
using UnityEngine;

public enum BulletType
{
	Entity,
	Area
}
