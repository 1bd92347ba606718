using System;
using UnityEngine;

/// <summary>
/// A pooled effect that releases itself lifeTime seconds after it was shown (or reused). KeepAlive
/// stops the countdown, so the effect stays until Release is called; lifeTime of zero or less also
/// keeps it. onAutoDestroy tells listeners that the effect goes back to the pool.
/// </summary>
public class Autodestroy : PoolableEffect
{
	public float lifeTime = 2f;

	public event Action<GameObject, Autodestroy> onAutoDestroy;

	private float startTime;
	private bool keepAlive;

	public void KeepAlive()
	{
		keepAlive = true;
	}

	public override void Initialize()
	{
		base.Initialize();
		StartCountdown();
	}

	public override void Release()
	{
		if (isInPool)
		{
			return;
		}

		if (onAutoDestroy != null)
		{
			onAutoDestroy(gameObject, this);
		}

		base.Release();
	}

	protected virtual void OnEnable()
	{
		StartCountdown();
	}

	protected virtual void Update()
	{
		if (keepAlive || isInPool || lifeTime <= 0f)
		{
			return;
		}

		if (Time.time - startTime >= lifeTime)
		{
			Release();
		}
	}

	private void StartCountdown()
	{
		startTime = Time.time;
		keepAlive = false;
	}
}
