/*
 * Places and shows a 3D tutor model, rendered by its own camera, in one of two screen corners.
 * Show starts or queues the animation first, then applies the corner's camera viewport, camera
 * pose and tutor pose, and only then activates the tutor and enables the camera. Hide undoes those
 * last two steps, and Start calls Hide, so nothing renders before the first Show.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	public class TutorialTutor3DObjectController : MonoBehaviour
	{
		//Objects
		public GameObject tutor;    //transform position and rotation helper object
		public Camera camera;
		public Tutor3DAnimController tutorAnimController;
		public Animator tutorAnimator;

		/// <summary>
		/// Each Vector4 is a Camera.rect given as x, y, width, height in 0..1 screen fractions. For
		/// example, (0, 0, 0.3, 0.4) draws into the bottom-left 30% by 40% of the screen. Rotations
		/// are Euler degrees applied as local rotations.
		/// </summary>
		[Header("Left position settings")]
		public Vector4 leftCameraViewportRect;
		public Vector3 leftCameraPosition;
		public Vector3 leftCameraRotation;
		public Vector3 leftTutorPosition;
		public Vector3 leftTutorRotation;

		[Header("Right position settings")]
		public Vector4 rightCameraViewportRect;
		public Vector3 rightCameraPosition;
		public Vector3 rightCameraRotation;
		public Vector3 rightTutorPosition;
		public Vector3 rightTutorRotation;


		public void Show(TutorPositionSet position, Tutor3DAnimation animationState)
		{
			PlayAnimation(animationState);
			SetPosition(position);
			this.tutor.SetActive(true);
			this.camera.enabled = true;
		}

		public void Hide()
		{
			this.camera.enabled = false;
			this.tutor.SetActive(false);
		}

		private void Start()
		{
			Hide();
		}

		private void SetPosition(TutorPositionSet position)
		{
			// Only BottomLeft and BottomRight are handled here. Any other value leaves camera and
			// tutor where the previous Show placed them.
			switch (position)
			{
				case TutorPositionSet.BottomLeft:
					this.camera.rect = new Rect(leftCameraViewportRect.x, leftCameraViewportRect.y, leftCameraViewportRect.z, leftCameraViewportRect.w);

					this.camera.transform.localPosition = leftCameraPosition;
					this.camera.transform.localRotation = Quaternion.Euler(leftCameraRotation);

					this.tutor.transform.localPosition = leftTutorPosition;
					this.tutor.transform.localRotation = Quaternion.Euler(leftTutorRotation);
					break;
				case TutorPositionSet.BottomRight:
					this.camera.rect = new Rect(rightCameraViewportRect.x, rightCameraViewportRect.y, rightCameraViewportRect.z, rightCameraViewportRect.w);

					this.camera.transform.localPosition = rightCameraPosition;
					this.camera.transform.localRotation = Quaternion.Euler(rightCameraRotation);

					this.tutor.transform.localPosition = rightTutorPosition;
					this.tutor.transform.localRotation = Quaternion.Euler(rightTutorRotation);
					break;
			}
		}

		private void PlayAnimation(Tutor3DAnimation animationState)
		{
			// While the controller's object is inactive, the state goes to SetAnimToPlayOnEnable
			// instead of the Animator. Otherwise layer 1 gets full weight and plays the state
			// named by the enum value's ToString text, so enum names must match state names on
			// that layer.
			if (!this.tutorAnimController.gameObject.activeInHierarchy)
			{
				this.tutorAnimController.SetAnimToPlayOnEnable(animationState);
			}
			else
			{
				this.tutorAnimController.animator.SetLayerWeight(1, 1);
				this.tutorAnimController.animator.Play(animationState.ToString(), 1);
			}
		}
	}
}
