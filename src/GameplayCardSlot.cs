using System.Collections;
using UnityEngine;

/// <summary>
/// The card that comes out of the chest at the end of a battle: ShowUp puts a card image in the
/// slot and shows it; ToDeck flies it away and frees the slot when the animation is over.
/// </summary>
public class GameplayCardSlot : MonoBehaviour
{
	public Renderer cardRenderer;

	private Animator animator;
	private Coroutine toDeckCoroutine;

	/// <summary>
	/// True from ShowUp until the card has gone to the deck.
	/// </summary>
	public bool InUse { get; private set; }

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void ShowUp(Texture cardTexture)
	{
		if (toDeckCoroutine != null)
		{
			StopCoroutine(toDeckCoroutine);
			toDeckCoroutine = null;
		}

		InUse = true;

		if (cardRenderer != null)
		{
			cardRenderer.material.mainTexture = cardTexture;
			cardRenderer.enabled = true;
		}
		if (animator != null)
		{
			animator.Play("ShowUp");
		}
	}

	public void ToDeck()
	{
		if (!InUse)
		{
			return;
		}

		if (PersistentSingleton<GlobalAudioContainer>.instance != null)
		{
			PersistentSingleton<GlobalAudioContainer>.instance.PlaySlingCard();
		}
		if (animator != null)
		{
			animator.Play("ToDeck");
		}
		toDeckCoroutine = StartCoroutine(FreeAfterToDeck());
	}

	private IEnumerator FreeAfterToDeck()
	{
		// One frame for the animator to enter the state, then the length of its clip.
		yield return null;
		if (animator != null)
		{
			yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
		}

		if (cardRenderer != null)
		{
			cardRenderer.enabled = false;
		}
		InUse = false;
		toDeckCoroutine = null;
	}
}
