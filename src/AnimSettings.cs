using System;
using System.Collections.Generic;
using Animations;
using UnityEngine;

/// <summary>
/// Animation set-up of an entity skin: its animator, the attack animations with their timing,
/// and the durations the logic scales to the entity's speeds.
/// </summary>
[Serializable]
public class AnimSettings
{
	public GenericAnimator animator;
	public Animator weaponAttackVFXAnimator;

	/// <summary>
	/// Run animation speed at the base move speed.
	/// </summary>
	public float runAnimSpeedScale = 1f;
	public bool hasRotationAnimations;

	/// <summary>
	/// Length of the cast animation, and the time into it at which the skill takes effect.
	/// </summary>
	public float castDuration;
	public float castTimeDelay;
	public float deathDuration;

	public List<AttackViewInfo> attackViews = new List<AttackViewInfo>();
}
