using System;
using UnityEngine;

/// <summary>
/// Deactivates its object activeTime seconds after the component was enabled, then calls
/// onDeactivateCallback once and forgets it, so each enabling needs its own subscription.
/// </summary>
public class AutoDeactivate : MonoBehaviour
{
	public float activeTime = 1f;

	public Action onDeactivateCallback;

	private float enableTime;

	private void OnEnable()
	{
		enableTime = Time.time;
	}

	private void Update()
	{
		if (Time.time - enableTime < activeTime)
		{
			return;
		}

		gameObject.SetActive(false);

		Action callback = onDeactivateCallback;
		onDeactivateCallback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
