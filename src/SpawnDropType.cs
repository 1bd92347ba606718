/*
 * Kinds of spawned drop: Orb (0) or Chest (1).
 */
using UnityEngine;

public enum SpawnDropType
{
	Orb, 
	Chest,
}
