using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the shop merchant alive while the shop is open: every so often (a random time between the
/// two intervals) he plays one of his idle animations at random, unless a speech bubble, a popup
/// or a card window is up.
/// </summary>
public class ShopperCharacterAnimationRandomizer : MonoBehaviour
{
	public float minInterval = 8f;
	public float maxInterval = 15f;

	/// <summary>
	/// Animator triggers of the idle animations.
	/// </summary>
	public string[] animationTriggers = { "CheckItOut", "Contempt", "Info", "Facepalm", "MoneyTribute", "NosePicking" };

	private GUIBuildShopCharacterController shopper;
	private Coroutine randomizeCoroutine;

	public void Initialize(GUIBuildShopCharacterController shopper)
	{
		this.shopper = shopper;
		Restart();
	}

	private void OnEnable()
	{
		Restart();
	}

	private void OnDisable()
	{
		if (randomizeCoroutine != null)
		{
			StopCoroutine(randomizeCoroutine);
			randomizeCoroutine = null;
		}
	}

	private void Restart()
	{
		if (shopper == null || !isActiveAndEnabled)
		{
			return;
		}
		if (randomizeCoroutine != null)
		{
			StopCoroutine(randomizeCoroutine);
		}
		randomizeCoroutine = StartCoroutine(Randomize());
	}

	private IEnumerator Randomize()
	{
		while (shopper != null && animationTriggers.Length > 0)
		{
			yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));

			if (shopper != null && shopper.isActiveAndEnabled && shopper.CanShowSpeechBubble)
			{
				shopper.AnimationTrigger(animationTriggers[Random.Range(0, animationTriggers.Length)]);
			}
		}
		randomizeCoroutine = null;
	}
}
