using System;
using UnityEngine;

/// <summary>
/// Sounds of an entity skin.
/// </summary>
[Serializable]
public class EntityAudioSettings
{
	public AudioEvent attack;
	public AudioEvent summon;
	public AudioEvent handleHit;
	public AudioEvent death;
}
