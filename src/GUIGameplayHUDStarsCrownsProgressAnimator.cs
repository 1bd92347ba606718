/*
 * Each Animate call queues a flight. When no flight is running, it starts the Fly coroutine, or,
 * if the object is inactive or flightDuration is not positive, lands everything at once. Fly takes
 * the flights one at a time from the queue's front. For each, it sets the bound icon properties
 * and moves the icon from the position and size captured in Awake to the flight's target. It then
 * hides the icon, removes the flight and runs its callback. The queue and flightCoroutine are
 * shared by both paths.
 */
using System;
using System.Collections;
using Core.Enums;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// Flies a star (campaign) or a crown (PvP) from where it appears to its place in the battle HUD's
/// progress bar, growing or shrinking to the place's size; when it lands the callback shows the
/// earned icon there. Stars queue up, one flight at a time.
/// </summary>
public class GUIGameplayHUDStarsCrownsProgressAnimator : ObservableBehaviour
{
	public Sprite starSprite;
	public Sprite crownSprite;

	/// <summary>
	/// Seconds a flight takes.
	/// </summary>
	public float flightDuration = 0.6f;

	private struct Flight
	{
		public EnemyMode enemyMode;
		public int starNumber;
		public Vector3 targetPosition;
		public Vector2 targetSize;
		public Action onFinished;
	}

	private readonly System.Collections.Generic.Queue<Flight> flights = new System.Collections.Generic.Queue<Flight>();
	private Coroutine flightCoroutine;
	private Vector3 startPosition;
	private Vector2 startSize;

	private Sprite iconSprite;
	public Sprite IconSprite
	{
		get { return iconSprite; }
		private set
		{
			iconSprite = value;
			NotifyProperty("IconSprite", IconSprite);
		}
	}

	private bool isIconVisible;
	public bool IsIconVisible
	{
		get { return isIconVisible; }
		private set
		{
			isIconVisible = value;
			NotifyProperty("IsIconVisible", IsIconVisible);
		}
	}

	private Vector3 iconPosition;
	public Vector3 IconPosition
	{
		get { return iconPosition; }
		private set
		{
			iconPosition = value;
			NotifyProperty("IconPosition", IconPosition);
		}
	}

	private Vector2 iconSize;
	public Vector2 IconSize
	{
		get { return iconSize; }
		private set
		{
			iconSize = value;
			NotifyProperty("IconSize", IconSize);
		}
	}

	private int starNumber;
	public int StarNumber
	{
		get { return starNumber; }
		private set
		{
			starNumber = value;
			NotifyProperty("StarNumber", StarNumber);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The flight starts where this object sits, at its own size.
		startPosition = transform.position;
		RectTransform rectTransform = GetComponent<RectTransform>();
		// Without a RectTransform the flight starts from a size of (1, 1).
		startSize = rectTransform != null ? rectTransform.sizeDelta : Vector2.one;
	}

	public void Animate(EnemyMode enemyMode, int starNumber, Vector3 targetPosition, Vector2 targetSize, Action onFinished)
	{
		flights.Enqueue(new Flight
		{
			enemyMode = enemyMode,
			starNumber = starNumber,
			targetPosition = targetPosition,
			targetSize = targetSize,
			onFinished = onFinished
		});

		// While Fly runs, a new flight is only queued; the running loop reaches it after the
		// earlier ones.
		if (flightCoroutine == null)
		{
			if (isActiveAndEnabled && flightDuration > 0f)
			{
				flightCoroutine = StartCoroutine(Fly());
			}
			else
			{
				// No icon is shown here; every queued callback runs right away, in queue order.
				LandAll();
			}
		}
	}

	private IEnumerator Fly()
	{
		while (flights.Count > 0)
		{
			Flight flight = flights.Peek();
			IconSprite = flight.enemyMode == EnemyMode.PvP ? crownSprite : starSprite;
			StarNumber = flight.starNumber;
			IconPosition = startPosition;
			IconSize = startSize;
			IsIconVisible = true;

			float elapsed = 0f;
			while (elapsed < flightDuration)
			{
				elapsed += Time.deltaTime;
				// With flightDuration 0.6 and a last frame reaching elapsed 0.65, t is clamped to
				// 1, so the icon ends exactly on the target.
				float t = Mathf.Clamp01(elapsed / flightDuration);
				IconPosition = Vector3.Lerp(startPosition, flight.targetPosition, t);
				IconSize = Vector2.Lerp(startSize, flight.targetSize, t);
				yield return null;
			}

			IsIconVisible = false;
			// The flight is removed before its callback, so a callback that calls Animate queues
			// behind the remaining flights and the same loop flies it.
			flights.Dequeue();
			if (flight.onFinished != null)
			{
				flight.onFinished();
			}
		}
		flightCoroutine = null;
	}

	private void LandAll()
	{
		while (flights.Count > 0)
		{
			Flight flight = flights.Dequeue();
			if (flight.onFinished != null)
			{
				flight.onFinished();
			}
		}
	}
}
