using System;
using Core.Enums;
using UnityEngine;

/// <summary>
/// How one attack type of a skin looks and is timed: the animation length, the times into it at
/// which hits land, the points shots leave from, and the stage during which the attacker may not
/// turn. The logic scales these times so an attack fits its attack speed.
/// </summary>
[Serializable]
public class AttackViewInfo
{
	public AttackType type;

	/// <summary>
	/// Length of the attack animation at normal speed.
	/// </summary>
	public float duration = 1f;

	/// <summary>
	/// Seconds from the start of the animation to each hit; one entry per hit.
	/// </summary>
	public float[] hitDelayTimes = { 0.5f };

	/// <summary>
	/// Longest the scaled animation may last, however slow the attack speed.
	/// </summary>
	public float maxDurationAfterScale = 1f;

	/// <summary>
	/// Shot origin of each hit.
	/// </summary>
	public Transform[] origins = new Transform[0];

	/// <summary>
	/// NoAttack means the attacker may turn at any stage.
	/// </summary>
	public AttackStage lockRotationDuringPhase = AttackStage.NoAttack;

	public bool hasAttackVFX;
	public float vfxDurationTime;
}
