/*
 * Holds the bindable state of the labels over a chest dais: hint text, chest name and its font
 * material, and the unlock and shield timers, each with a visibility flag, plus one alpha for the
 * texts and one for the timers. Every setter raises a property notification so bound views
 * refresh. The texts alpha is either set at once or faded over fadeDuration by a single coroutine,
 * and either way any running fade is stopped first. The timers alpha only changes at once.
 */
using System.Collections;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// The labels floating over one chest dais: a hint text, the chest's name (in its rarity's font
/// material), and the unlock and shield timers. The texts (hint and name) fade in and out together;
/// the timers have their own alpha.
/// </summary>
public class GUIBuildChestSlotSimpleGroup : ObservableBehaviour
{
	public FollowTransformOnCanvas followComponent;

	/// <summary>
	/// Seconds a fade takes.
	/// </summary>
	public float fadeDuration = 0.3f;

	private string text;
	private bool textVisible;
	private string chestName;
	private bool chestNameVisible;
	private Material nameFontMaterial;
	private string unlockTime;
	private bool unlockTimeVisible;
	private string shieldTime;
	private bool shieldTimeVisible;
	/// <summary>
	/// Both alphas start at 1, so labels are fully shown until something sets or fades them.
	/// </summary>
	private float textsAlpha = 1f;
	private float timersAlpha = 1f;
	/// <summary>
	/// The running texts fade, or null; StopFade clears it so only one fade drives TextsAlpha at a
	/// time.
	/// </summary>
	private Coroutine fadeCoroutine;

	public string Text
	{
		get { return text; }
		set
		{
			text = value;
			NotifyProperty("Text", Text);
		}
	}

	public bool TextVisible
	{
		get { return textVisible; }
		set
		{
			textVisible = value;
			NotifyProperty("TextVisible", TextVisible);
		}
	}

	public string ChestName
	{
		get { return chestName; }
		set
		{
			chestName = value;
			NotifyProperty("ChestName", ChestName);
		}
	}

	public bool ChestNameVisible
	{
		get { return chestNameVisible; }
		set
		{
			chestNameVisible = value;
			NotifyProperty("ChestNameVisible", ChestNameVisible);
		}
	}

	public Material NameFontMaterial
	{
		get { return nameFontMaterial; }
		private set
		{
			nameFontMaterial = value;
			NotifyProperty("NameFontMaterial", NameFontMaterial);
		}
	}

	public string UnlockTime
	{
		get { return unlockTime; }
		set
		{
			unlockTime = value;
			NotifyProperty("UnlockTime", UnlockTime);
		}
	}

	public bool UnlockTimeVisible
	{
		get { return unlockTimeVisible; }
		set
		{
			unlockTimeVisible = value;
			NotifyProperty("UnlockTimeVisible", UnlockTimeVisible);
		}
	}

	public string ShieldTime
	{
		get { return shieldTime; }
		set
		{
			shieldTime = value;
			NotifyProperty("ShieldTime", ShieldTime);
		}
	}

	public bool ShieldTimeVisible
	{
		get { return shieldTimeVisible; }
		set
		{
			shieldTimeVisible = value;
			NotifyProperty("ShieldTimeVisible", ShieldTimeVisible);
		}
	}

	public float TextsAlpha
	{
		get { return textsAlpha; }
		private set
		{
			textsAlpha = value;
			NotifyProperty("TextsAlpha", TextsAlpha);
		}
	}

	public float TimersAlpha
	{
		get { return timersAlpha; }
		private set
		{
			timersAlpha = value;
			NotifyProperty("TimersAlpha", TimersAlpha);
		}
	}

	public void SetNameFontMaterial(Material material)
	{
		NameFontMaterial = material;
	}

	/// <summary>
	/// Sets the texts' alpha at once, ending any fade.
	/// </summary>
	public void SetTextsAlpha(float alpha)
	{
		StopFade();
		// Clamp01 keeps the alpha in 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
		TextsAlpha = Mathf.Clamp01(alpha);
	}

	public void SetTimersAlpha(float alpha)
	{
		// No fade runs on the timers, so this leaves a running texts fade alone.
		TimersAlpha = Mathf.Clamp01(alpha);
	}

	public void TextsFadeIn()
	{
		FadeTextsTo(1f);
	}

	public void TextsFadeOut()
	{
		FadeTextsTo(0f);
	}

	private void FadeTextsTo(float target)
	{
		StopFade();
		// StartCoroutine needs an active, enabled behaviour, and a zero or negative duration would
		// divide by zero in Fade, so both cases jump straight to the target.
		if (!isActiveAndEnabled || fadeDuration <= 0f)
		{
			TextsAlpha = target;
			return;
		}
		fadeCoroutine = StartCoroutine(Fade(target));
	}

	private IEnumerator Fade(float target)
	{
		// The fade starts from the current alpha, so an interrupted fade-out at 0.6 followed by a
		// fade-in goes from 0.6 to 1 over the full fadeDuration.
		float start = textsAlpha;
		float elapsed = 0f;
		while (elapsed < fadeDuration)
		{
			elapsed += Time.deltaTime;
			// Lerp clamps its factor to 0..1, so overshooting elapsed cannot pass the target; with
			// duration 0.3 and elapsed 0.15, fading from 1 to 0 gives 0.5.
			TextsAlpha = Mathf.Lerp(start, target, elapsed / fadeDuration);
			yield return null;
		}
		TextsAlpha = target;
		fadeCoroutine = null;
	}

	private void StopFade()
	{
		if (fadeCoroutine != null)
		{
			StopCoroutine(fadeCoroutine);
			fadeCoroutine = null;
		}
	}
}
