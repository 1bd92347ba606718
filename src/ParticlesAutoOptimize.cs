/*
 * Scales particle emission rates with frame rate. Awake records each system's starting rate as its
 * upper limit, and Refresh moves each rate between `minEmissionRate` and that limit according to
 * the last frame's FPS. When enabled, Refresh either repeats every `refreshInterval` seconds or
 * runs once if the interval is not positive.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class ParticlesAutoOptimizeData
{
	public ParticleSystem particleSys;
	[HideInInspector]
	public float basicEmissionRate;
	public float minEmissionRate = 1f;
}

public class ParticlesAutoOptimize : MonoBehaviour
{
	public List<ParticlesAutoOptimizeData> particlesToOptimize;
	public const float minFPS = 20f;
	public const float fpsRange = 15f;
	public float refreshInterval = 1f;

	private IEnumerator RefreshCoroutine()
	{
		Refresh();
		yield return new WaitForSeconds(refreshInterval);
		// Each pass starts a new copy of itself after waiting, which makes the coroutine repeat.
		StartCoroutine(RefreshCoroutine());
	}

	private void Refresh()
	{
		// FPS is taken from the last frame only. For example, 30 fps gives (30 − 20) / 15 ≈ 0.67;
		// 20 fps or less gives 0, and 35 fps or more gives 1.
		float percentage = (1f / Time.deltaTime - minFPS) / fpsRange;
		if (percentage < 0f)
		{
			percentage = 0f;
		}
		else if (percentage > 1f)
		{
			percentage = 1f;
		}
		for (int i = 0; i < particlesToOptimize.Count; i++)
		{
			if (particlesToOptimize[i].particleSys == null)
				continue;

			float rate = Mathf.Lerp(particlesToOptimize[i].minEmissionRate, particlesToOptimize[i].basicEmissionRate, percentage);
			var emission = particlesToOptimize[i].particleSys.emission;
			// With percentage 0.67, a minimum of 1 and a base of 31, the rate becomes 1 + 0.67 ×
			// 30 ≈ 21.
			emission.rate = rate;
		}
	}

	void Awake()
	{
		foreach (ParticlesAutoOptimizeData data in particlesToOptimize)
		{
			if (data == null)
			{
				Debug.LogError("Null data particles to optimize in " + name);
				continue;
			}

			// constantMax is taken as the full-quality rate, and Refresh never goes above it.
			data.basicEmissionRate = data.particleSys.emission.rate.constantMax;
		}
	}

	private void OnEnable()
	{
		if (refreshInterval > 0f)
		{
			StartCoroutine(RefreshCoroutine());
		}
		else
		{
			Refresh();
		}
	}
}
