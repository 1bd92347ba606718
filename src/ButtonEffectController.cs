/*
 * Plays a shine sweep over a UI Image by scrolling the x offset of its material's "_MainTex2"
 * texture from 1 down to -3.3 at speed units per real second, then counting down a pause before
 * the next sweep. Awake gives the Image, and when useEndFlash is set another Image among its
 * children, their own material copies so offsets change per instance. Update switches between the
 * sweep and the countdown; during the countdown the flash image's offset is snapped to 0.1 for
 * 0.05 seconds. StartEffect or the WaitAndStart coroutine begins playback, and PlayOnce stops
 * updates at the first cycle's end step and runs its callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonEffectController : MonoBehaviour {
	public float delayInPlayWhenInitialized = 0.1f;
	public float speed = 1;
	public float delay = 3f;
	public Vector2 randomDelay = Vector2.zero;
	public bool playWhenInitialized;
	public bool randomizeDelay;
	public bool useEndFlash = true;
	public float coverImageDelay;

	private Material material;
	private Vector2 currentOffset = Vector2.zero;
	private Image flashImage;
	private Vector2 flashImageCurrentOffset = Vector2.zero;
	private Material flashImageMaterial;

	private bool doUpdate;
	private bool showCover;
	private bool wasCoverDisplayed;
	/// <summary>
	/// Zero while sweeping; positive while counting down the pause between sweeps.
	/// </summary>
	private float timer = 0;

	private bool isWaitingForStart;

	private float currentDelay;

	private bool playOnce;
	private bool wasPlayedOnce;
	private Action onFinishedAction;

	private const float startOffset = 1;
	private const float endOffset = -3.3f;

	private const float flashImageStartOffset = 1;
	private const float flashImageEndOffset = 0.1f;

	/// <summary>
	/// Counts the 0.05-second flash down; once it reaches zero the flash image returns to its start
	/// offset.
	/// </summary>
	private float fullFlashTimer = fullFlashAnimTime;

	private const float fullFlashAnimTime = 0.05f;


	public void PlayOnce(Action onFinishedAction = null) {
		this.onFinishedAction = onFinishedAction;
		playOnce = true;
		StartEffect();
	}
	
	public void StartEffect() {
		doUpdate = true;
		showCover = false;
		wasCoverDisplayed = false;
		timer = 0;

		currentOffset.x = startOffset;
		material.SetTextureOffset("_MainTex2", currentOffset);

		UpdateCurrentDelay();

		if (useEndFlash) {
			flashImageCurrentOffset.x = flashImageStartOffset;
			flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
			fullFlashTimer = 0;
		}
	}

	public void StopEffect() {
		doUpdate = false;
		isWaitingForStart = false;

		currentOffset.x = startOffset;
		material.SetTextureOffset("_MainTex2", currentOffset);

		if (useEndFlash) {
			flashImageCurrentOffset.x = flashImageStartOffset;
			flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
			fullFlashTimer = 0;
		}
	}

	private void Awake() {
		Image image = GetComponent<Image>();
		
		if (!image) {
			Debug.LogError("Image not found.");
			enabled = false;
			return;
		}

		material = image.material;
		
		if (!material) {
			Debug.LogError("Material not found.");
			enabled = false;
			return;
		}

		material = new Material(material);
		image.material = material;
		currentOffset = material.GetTextureOffset("_MainTex2");

		if (useEndFlash) {
			// GetComponentsInChildren includes this object's own Image first, so index 1 takes the
			// next Image found as the flash image.
			flashImage = GetComponentsInChildren<Image>()[1];

			if (!flashImage) {
				Debug.LogError("Cover image not found.");
				enabled = false;
				return;
			}

			flashImageMaterial = new Material(flashImage.material);
			flashImage.material = flashImageMaterial;
			flashImageCurrentOffset = flashImageMaterial.GetTextureOffset("_MainTex2");
			flashImageCurrentOffset.x = flashImageStartOffset;
			flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
		}

		currentOffset.x = startOffset;
		material.SetTextureOffset("_MainTex2", currentOffset);
	}

	private void Start() {
		if (playWhenInitialized) {
			StartCoroutine(WaitAndStart());
		}
	}

	private void Update() {
		if (!doUpdate) return;

		if (timer > 0) {
			// Unscaled delta time is real time, so the effect keeps running while the game is
			// slowed down or paused.
			timer -= Time.unscaledDeltaTime;

			// Countdown over: the next sweep restarts from offset 1, and clearing
			// wasCoverDisplayed lets the next cycle flash again.
			if (timer <= 0) {
				currentOffset.x = startOffset;
				timer = 0;
				wasCoverDisplayed = false;
				return;
			}


			if (useEndFlash && showCover) {
				if (fullFlashTimer <= 0) {
					showCover = false;
					wasCoverDisplayed = true;
					flashImageCurrentOffset.x = flashImageStartOffset;
					fullFlashTimer = 0;

					if (playOnce) {
						playOnce = false;
						wasPlayedOnce = true;
						doUpdate = false;

						if (onFinishedAction != null) {
							onFinishedAction();
							onFinishedAction = null;
						}
					}

					UpdateCurrentDelay();
				}

				flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
				fullFlashTimer -= Time.unscaledDeltaTime;
			}

			// Fires once per countdown, coverImageDelay seconds into it: with currentDelay 3 and
			// coverImageDelay 0.5 it runs when timer falls to 2.5.
			if (!showCover && !wasCoverDisplayed && timer <= currentDelay - coverImageDelay) {
				if (useEndFlash) {
					showCover = true;
					flashImageCurrentOffset.x = flashImageEndOffset;
					fullFlashTimer = fullFlashAnimTime;
					flashImageMaterial.SetTextureOffset("_MainTex2", flashImageCurrentOffset);
				}
				else {
					showCover = false;
					wasCoverDisplayed = true;

					if (playOnce) {
						playOnce = false;
						wasPlayedOnce = true;
						doUpdate = false;

						if (onFinishedAction != null) {
							onFinishedAction();
							onFinishedAction = null;
						}
					}

					UpdateCurrentDelay();
				}
			}
		}
		else {
			// At speed 1 the 4.3-unit run from 1 to -3.3 takes 4.3 real seconds; on passing the
			// end the offset is clamped and the pause begins.
			currentOffset.x -= Time.unscaledDeltaTime * speed;
			if (currentOffset.x < endOffset) {
				currentOffset.x = endOffset;
				timer += currentDelay;
			}

			material.SetTextureOffset("_MainTex2", currentOffset);
		}
	}

	private IEnumerator WaitAndStart() {
		isWaitingForStart = true;
		yield return new WaitForSecondsRealtime(delayInPlayWhenInitialized);
		isWaitingForStart = false;
		StartEffect();
	}

	/// <summary>
	/// For randomDelay (5, 2) the minimum is 2 and the span 3, giving a delay from 2 to 5. A new
	/// value is drawn at each cycle's end step, so it applies to the following pause.
	/// </summary>
	private void UpdateCurrentDelay() {
		if (randomizeDelay) {
			float min = randomDelay.x < randomDelay.y ? randomDelay.x : randomDelay.y;
			currentDelay = min + Mathf.Abs(randomDelay.x - randomDelay.y) * UnityEngine.Random.value;
		}
		else
			currentDelay = delay;
	}

	private void OnEnable() {
		if (doUpdate) return;

		if (!isWaitingForStart) {
			if (!playOnce || (playOnce && !wasPlayedOnce)) {
				if (playWhenInitialized) {
					StartCoroutine(WaitAndStart());
				}
			}
		}
	}

	private void OnDisable() {
		// Only a pending start is cancelled, and clearing isWaitingForStart lets a later OnEnable
		// schedule a new one.
		if (isWaitingForStart) {
			StopEffect();
		}
	}
}
