using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the animated object of one battle card. It plays the card's animations, moves the card
/// in front of or behind the other cards, and passes the end of the draw and use animations
/// (animation events, or the end of the clip) back to the card.
/// </summary>
public class GUIGameplayHUDSkillAnimHelper : MonoBehaviour
{
	private Animator animator;
	private Coroutine animationEndCoroutine;

	/// <summary>
	/// The card this object shows.
	/// </summary>
	public GUIGameplayHUDSkill Skill { get; set; }

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void SetCardAsLastSibling()
	{
		transform.SetAsLastSibling();
	}

	public void SetCardAsFirstSibling()
	{
		transform.SetAsFirstSibling();
	}

	/// <summary>
	/// Plays the animation; a draw animation tells the card when it is over.
	/// </summary>
	public void Play(string animationName)
	{
		if (string.IsNullOrEmpty(animationName))
		{
			return;
		}

		if (animationEndCoroutine != null)
		{
			StopCoroutine(animationEndCoroutine);
			animationEndCoroutine = null;
		}

		if (animator != null)
		{
			animator.Play(animationName);
		}

		if (animationName.StartsWith("Draw") || animationName.StartsWith("FirstDraw"))
		{
			if (isActiveAndEnabled)
			{
				animationEndCoroutine = StartCoroutine(EndAfterClip());
			}
			else
			{
				DrawCardAnimationEnd();
			}
		}
	}

	/// <summary>
	/// Animation event at the end of the draw animations.
	/// </summary>
	public void DrawCardAnimationEnd()
	{
		StopPendingEnd();
		if (Skill != null)
		{
			Skill.DrawCardAnimationEnd();
		}
	}

	/// <summary>
	/// Animation event at the end of the use animations.
	/// </summary>
	public void UseCardAnimationEnd()
	{
		StopPendingEnd();
		if (Skill != null)
		{
			Skill.UseCardAnimationEnd();
		}
	}

	private IEnumerator EndAfterClip()
	{
		// One frame for the animator to enter the state, then the length of its clip.
		yield return null;
		if (animator != null)
		{
			yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
		}
		animationEndCoroutine = null;
		DrawCardAnimationEnd();
	}

	private void StopPendingEnd()
	{
		if (animationEndCoroutine != null)
		{
			StopCoroutine(animationEndCoroutine);
			animationEndCoroutine = null;
		}
	}
}
