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
	private MonoBehaviour animationRunner;

	/// <summary>
	/// The card this object shows.
	/// </summary>
	public GUIGameplayHUDSkill Skill { get; set; }

	/// <summary>
	/// Runs the wait for the end of an animation while this object is switched off.
	/// </summary>
	public MonoBehaviour CoroutineRunner { get; set; }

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

		StopPendingEnd();

		if (animator != null && animator.isActiveAndEnabled)
		{
			animator.Play(animationName);
		}

		if (animationName.StartsWith("Draw") || animationName.StartsWith("FirstDraw"))
		{
			// The end comes a frame later at the earliest, after the card has marked its draw as
			// running.
			MonoBehaviour runner = isActiveAndEnabled ? this : CoroutineRunner;
			if (runner != null && runner.isActiveAndEnabled)
			{
				animationEndCoroutine = runner.StartCoroutine(EndAfterClip(runner));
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

	private IEnumerator EndAfterClip(MonoBehaviour runner)
	{
		animationRunner = runner;
		// One frame for the animator to enter the state, then the length of its clip.
		yield return null;
		if (animator != null && animator.isActiveAndEnabled)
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
			if (animationRunner != null)
			{
				animationRunner.StopCoroutine(animationEndCoroutine);
			}
			animationEndCoroutine = null;
		}
	}
}
