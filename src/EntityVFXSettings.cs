using System;
using Core.Enums;
using UnityEngine;

/// <summary>
/// Effects of an entity skin, with the points they spawn at and their timing.
/// </summary>
[Serializable]
public class EntityVFXSettings
{
	[Header("Attack")]
	/// <summary>
	/// Bullet the attack skills shoot instead of their own, when set.
	/// </summary>
	public Bullet forceAttackBullet;
	public Transform startAttackVFX;
	public Transform[] startAttackVFXSpawnPoints = new Transform[0];
	public Transform attackVFX;
	public Transform attackVFXSpawnPoint;
	public WeaponTrail[] weaponTrails = new WeaponTrail[0];
	public float weaponTrailTime = 0.3f;

	[Header("Cast and summon")]
	public Transform castVFX;
	public Transform castVFXSpawnPoint;
	public CastStage castVFXAtStage = CastStage.Cast;
	public Transform customSummonVFX;
	public Transform customSummonVFXSpawnPoint;

	[Header("Hit")]
	public Transform handleHitEffect;
	/// <summary>
	/// Shortest time between two hit effects.
	/// </summary>
	public float handleHitFXInterval = 0.2f;

	[Header("Death")]
	public Transform onDeathVFX;
	public Transform additionalOnDeathVFX;
	public float additionalOnDeathFXDelay;
	public Vector3 additionalOnDeathFXOffset;
	public Vector3 additionalOnDeathFXRotation;
	public float deadBodyFadeOutDelay = 1f;
	public float deadBodyFadeOutTime = 1f;
	public Transform onCompletelyDisappearVFX;

	[Header("States")]
	public Transform ghostStateChangeVFX;
	public Transform zzzVFX;
	/// <summary>
	/// Height of a jump over an off-mesh link along its progress (0 to 1), as a multiple of the
	/// base height, and the vertical scale of the body along it.
	/// </summary>
	public float onOffMeshLinksBaseHeigh = 1f;
	public AnimationCurve onOffMeshLinksHeighMultiplier;
	public AnimationCurve onOffMeshLinksScaleY;
}
