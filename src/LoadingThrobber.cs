using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loading spinner shown while the game waits for something (mostly a server answer). Each
/// WaitFor adds a wait with its condition; the spinner is visible while any wait is open. A wait
/// closes on the first frame its condition holds, and then its callback runs. Waits can ask for a
/// shadow behind the spinner and for the rest of the GUI to take no input meanwhile.
/// </summary>
public class LoadingThrobber : SingletonObservableBehaviour<LoadingThrobber>
{
	private class Wait
	{
		public Func<bool> condition;
		public Action onFinished;
		public bool blockInteraction;
		public bool shadow;
		public GameObject hUDButton;
		public bool deactivateTime;
	}

	private readonly List<Wait> waits = new List<Wait>();

	private bool isVisible;
	private bool isShadowVisible;
	private bool isInteractionBlocked;
	private bool areRenderersCulled;
	private GameObject hUDButton;
	private float waitingTime;
	private bool isTimeVisible;

	public bool IsVisible
	{
		get { return isVisible; }
		private set
		{
			isVisible = value;
			NotifyProperty("IsVisible", IsVisible);
		}
	}

	public bool IsShadowVisible
	{
		get { return isShadowVisible; }
		private set
		{
			isShadowVisible = value;
			NotifyProperty("IsShadowVisible", IsShadowVisible);
		}
	}

	/// <summary>
	/// While true, the throbber's blocker takes every GUI input.
	/// </summary>
	public bool IsInteractionBlocked
	{
		get { return isInteractionBlocked; }
		private set
		{
			isInteractionBlocked = value;
			NotifyProperty("IsInteractionBlocked", IsInteractionBlocked);
		}
	}

	public bool AreRenderersCulled
	{
		get { return areRenderersCulled; }
		private set
		{
			areRenderersCulled = value;
			NotifyProperty("AreRenderersCulled", AreRenderersCulled);
		}
	}

	/// <summary>
	/// The HUD button the spinner is shown on, when a wait named one; null for the screen centre.
	/// </summary>
	public GameObject HUDButton
	{
		get { return hUDButton; }
		private set
		{
			hUDButton = value;
			NotifyProperty("HUDButton", HUDButton);
		}
	}

	/// <summary>
	/// Seconds (unscaled) since the spinner appeared.
	/// </summary>
	public float WaitingTime
	{
		get { return waitingTime; }
		private set
		{
			waitingTime = value;
			NotifyProperty("WaitingTime", WaitingTime);
		}
	}

	/// <summary>
	/// Whether the spinner shows how long it has been waiting; a wait started with
	/// deactivateTime hides it.
	/// </summary>
	public bool IsTimeVisible
	{
		get { return isTimeVisible; }
		private set
		{
			isTimeVisible = value;
			NotifyProperty("IsTimeVisible", IsTimeVisible);
		}
	}

	/// <summary>
	/// Shows the spinner until the condition holds, then calls onFinished.
	/// </summary>
	public void WaitFor(Func<bool> condition, Action onFinished = null, bool blockInteraction = false, GameObject hUDButton = null, bool shaddow = false, bool deactivateTime = false)
	{
		if (waits.Count == 0)
		{
			WaitingTime = 0f;
		}
		waits.Add(new Wait
		{
			condition = condition,
			onFinished = onFinished,
			blockInteraction = blockInteraction,
			shadow = shaddow,
			hUDButton = hUDButton,
			deactivateTime = deactivateTime
		});
		UpdateState();
	}

	/// <summary>
	/// Drops every open wait without calling its callback, and hides the spinner.
	/// </summary>
	public void HideThrobber()
	{
		waits.Clear();
		UpdateState();
	}

	/// <summary>
	/// Culls the spinner's graphics (while a full screen such as the loading screen covers it).
	/// </summary>
	public void SetRenderersCull(bool cull)
	{
		AreRenderersCulled = cull;
	}

	private void Update()
	{
		if (waits.Count == 0)
		{
			return;
		}

		WaitingTime += Time.unscaledDeltaTime;

		// Callbacks may add new waits, so the finished ones are collected first.
		List<Wait> finished = null;
		foreach (var wait in waits.ToArray())
		{
			if (wait.condition == null || wait.condition())
			{
				waits.Remove(wait);
				if (finished == null)
				{
					finished = new List<Wait>();
				}
				finished.Add(wait);
			}
		}

		if (finished == null)
		{
			return;
		}

		UpdateState();

		foreach (var wait in finished)
		{
			if (wait.onFinished != null)
			{
				wait.onFinished();
			}
		}
	}

	private void UpdateState()
	{
		bool shadow = false;
		bool block = false;
		bool timeDeactivated = false;
		GameObject button = null;
		foreach (var wait in waits)
		{
			shadow |= wait.shadow;
			block |= wait.blockInteraction;
			timeDeactivated |= wait.deactivateTime;
			if (wait.hUDButton != null)
			{
				button = wait.hUDButton;
			}
		}

		IsVisible = waits.Count > 0;
		IsShadowVisible = shadow;
		IsInteractionBlocked = block;
		IsTimeVisible = waits.Count > 0 && !timeDeactivated;
		HUDButton = button;
	}
}
