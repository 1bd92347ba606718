// Stand-in for the weapon trail component of a trail-rendering asset (class WeaponTrail): a trail
// behind a swinging weapon that is started, faded and cleared by the animators. It keeps the
// trail's state and times and draws nothing.
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
	public float TrailTime { get; private set; }
	public bool IsEmitting { get; private set; }
	public float FadeOutTime { get; private set; }

	/// <summary>Sets how long the trail lasts, tweening from the time given to trailTime at speed.</summary>
	public void SetTime(float trailTime, float timeToTweenTo, float tweenSpeed)
	{
		TrailTime = trailTime;
	}

	public void StartTrail(float timeToTweenTo, float fadeInTime)
	{
		IsEmitting = true;
		FadeOutTime = 0f;
	}

	public void FadeOut(float fadeTime)
	{
		IsEmitting = false;
		FadeOutTime = fadeTime;
	}

	public void ClearTrail()
	{
		IsEmitting = false;
		FadeOutTime = 0f;
	}
}
