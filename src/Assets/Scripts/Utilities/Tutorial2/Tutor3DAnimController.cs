using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Sits on the 3D tutor's model. An animation asked for while the model is inactive is kept
	/// and played when the model is enabled, on layer 1 as TutorialTutor3DObjectController plays
	/// it directly.
	/// </summary>
	public class Tutor3DAnimController : MonoBehaviour
	{
		public Animator animator;

		private bool hasAnimToPlay;
		private Tutor3DAnimation animToPlay;

		public void SetAnimToPlayOnEnable(Tutor3DAnimation animation)
		{
			animToPlay = animation;
			hasAnimToPlay = true;
		}

		private void OnEnable()
		{
			if (!hasAnimToPlay)
			{
				return;
			}

			hasAnimToPlay = false;
			animator.SetLayerWeight(1, 1);
			animator.Play(animToPlay.ToString(), 1);
		}
	}
}
